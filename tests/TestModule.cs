using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.MvcModules;
using GALREVAN.PortalModules.Base.Business;
using GALREVAN.PortalMVC.Business;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ModelBinding;
using Microsoft.AspNetCore.Mvc.Rendering;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using Weikio.PluginFramework.Abstractions;

namespace GALREVAN.PortalModules.Tests
{
    /// <summary>
    /// Plug-in of the tests: each config field with its value upper-cased
    /// </summary>
    public class UpperCaseModule : IModuleBase
    {
        public Task<List<MetaField>> DoLogic(List<MetaField> moduleConfig)
        {
            return Task.FromResult(moduleConfig
                .Select(x => new MetaField { FieldName = x.FieldName, FieldValues = x.FieldValues.ToUpperInvariant() })
                .ToList());
        }
    }

    public record PortalSetting(Guid ApplicationId) : IPortalSetting;

    public class PortalSettingService : IPortalSettingService
    {
        public Task<IPortalSetting> GetPortalSetting(Guid applicationId)
        {
            return Task.FromResult<IPortalSetting>(new PortalSetting(applicationId));
        }
    }

    /// <summary>
    /// A module as the portal builds it, its protected members made public
    /// </summary>
    public class TestModule : BaseViewComponent
    {
        private readonly string _moduleName;

        public TestModule(TenantSettings tenantSettings, string moduleName, string cookie, Claim[] claims)
            : base(new ServiceCollection().BuildServiceProvider(), new TypePluginCatalog(typeof(UpperCaseModule)),
                   new PortalSettingService(), tenantSettings)
        {
            _moduleName = moduleName;
            var httpContext = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity(claims)) };
            httpContext.Request.Headers.Cookie = cookie;
            ViewComponentContext = new ViewComponentContext
            {
                ViewContext = new ViewContext
                {
                    HttpContext = httpContext,
                    ViewData = new ViewDataDictionary(new EmptyModelMetadataProvider(), new ModelStateDictionary())
                }
            };
        }

        public static TestModule Create(TenantSettings tenantSettings = null, string moduleName = null,
                                        string cookie = null, params Claim[] claims)
        {
            return new TestModule(tenantSettings ?? new TenantSettings(), moduleName, cookie, claims);
        }

        public override string ModuleName => _moduleName;

        public new T GetModuleSetting<T>(List<MetaField> config, string prefixName) where T : new() => base.GetModuleSetting<T>(config, prefixName);
        public new T GetModuleSetting<T>(List<MetaField> config, T result, string prefixName) where T : new() => base.GetModuleSetting(config, result, prefixName);
        public new string GetMetaFieldValue(List<MetaField> config, string key, string defaultValue = "") => base.GetMetaFieldValue(config, key, defaultValue);
        public new string GetMetaFieldTexts(List<MetaField> config, string key, string defaultValue = "") => base.GetMetaFieldTexts(config, key, defaultValue);
        public new string GetMetaFieldValueTexts(List<MetaField> config, string key) => base.GetMetaFieldValueTexts(config, key);
        public new List<MetaKeyValue> GetMetaFieldSelectionValues(List<MetaField> config, string key) => base.GetMetaFieldSelectionValues(config, key);
        public new Task<T> GetViewData<T>(Func<Task<T>> func, string key) => base.GetViewData(func, key);
        public new Guid? GetUserId() => base.GetUserId();
        public new string GetUserFullName() => base.GetUserFullName();
        public new Guid? GetUserAvatar() => base.GetUserAvatar();
        public new bool? IsSuperUser() => base.IsSuperUser();
        public new Guid GetApplicationId() => base.GetApplicationId();
        public new string GetLanguage() => base.GetLanguage();
        public new Task<IPortalSetting> GetPortalSetting() => base.GetPortalSetting();
        public new Task<IPortalSetting> GetPortalSetting(Guid applicationId) => base.GetPortalSetting(applicationId);
    }
}
