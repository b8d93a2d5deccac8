/*
 * Renders configurable portal modules as MVC view components. Process deserializes a JSON module
 * view model and reads its ModulePath and ModuleCode metadata fields. When a code is present, it
 * resolves a plugin from the catalog and runs its DoLogic to fill PluginData before any view
 * renders. BaseViewComponent fixes the call order: Process first, then ProcessInvokeAsync, which
 * subclasses override to change how the view is chosen. Helper methods turn metadata fields into
 * typed settings objects through reflection, read the current user's claims, and pick the
 * application id from a cookie, the tenant settings or a constant.
 */
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using Newtonsoft.Json;
using GALREVAN.Framework.Cache;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.MvcModules;
using GALREVAN.PortalModules.Base.Helper;
using GALREVAN.PortalModules.Base.Models;
using GALREVAN.PortalMVC.Business;
using System.ComponentModel;
using System;
using Weikio.PluginFramework.Abstractions;
using System.Reflection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.Framework.Business;
using GALREVAN.Framework.Constants;
using static GALREVAN.Framework.Constants.Constants;

namespace GALREVAN.PortalModules.Base.Business
{
    public abstract class BaseModuleComponent : ViewComponent, IModuleComponent
    {
        private readonly IPluginCatalog _pluginCatalog;
        private readonly IServiceProvider _serviceProvider;
        private readonly IPortalSettingService _portalSettingService;
        private readonly TenantSettings _tenantSetting;
        private readonly ICacheService _cacheService;

        public BaseModuleComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog,
                                   IPortalSettingService portalSettingService, TenantSettings tenantSetting)
        {
            _serviceProvider = serviceProvider;
            _pluginCatalog = pluginCatalog;
            _portalSettingService = portalSettingService;
            _tenantSetting = tenantSetting;
            // GetService returns null when ICacheService is not registered, so this field can be
            // null.
            _cacheService = _serviceProvider.GetService<ICacheService>();
        }

        /// <summary>
        /// Thực thi đối với module
        /// </summary>
        public abstract Task<IViewComponentResult> InvokeAsync(string moduleViewModel);

        /// <summary>
        /// Fills a caller-supplied instance, or a new T when it is null. Each writable property is
        /// looked up as prefix plus property name, so prefix "Header" and property Title read the
        /// field "HeaderTitle". A missing or empty value leaves that property as it was.
        /// </summary>
        protected virtual T GetModuleSetting<T>(List<MetaField> config, T result, string prefixName = "") where T : new()
        {
            result = result ?? new T();

            var propertyInfos = typeof(T).GetProperties();
            foreach (var pInfo in propertyInfos)
            {
                if (!pInfo.CanWrite) continue; //Nếu là Read-Only thì không thể Write.  
                var value = GetMetaFieldValue(config, $"{prefixName}{pInfo.Name}");
                if (string.IsNullOrEmpty(value)) continue;
                // The converter comes from the property's declared type. For an int? property the
                // value "42" goes through the nullable converter and becomes 42.
                var converter = TypeDescriptor.GetConverter(pInfo.PropertyType);
                object convertValue = converter.ConvertFromString(value);
                // Convert.ChangeType cannot target Nullable<T>, so the underlying type is passed
                // instead. Conversion errors are not caught and reach the caller.
                pInfo.SetValue(result, Convert.ChangeType(convertValue, Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType));
            }
            return result;
        }

        /// <summary>
        /// Same mapping as the overload above, but it always starts from a fresh T. Properties with
        /// no matching field keep their defaults.
        /// </summary>
        protected virtual T GetModuleSetting<T>(List<MetaField> config, string prefixName = "") where T : new()
        {
            var result = new T();

            var propertyInfos = typeof(T).GetProperties();
            foreach (var pInfo in propertyInfos)
            {
                if (!pInfo.CanWrite) continue; //Nếu là Read-Only thì không thể Write.  
                var value = GetMetaFieldValue(config, $"{prefixName}{pInfo.Name}");
                if (string.IsNullOrEmpty(value)) continue;
                var converter = TypeDescriptor.GetConverter(pInfo.PropertyType);
                object convertValue = converter.ConvertFromString(value);
                pInfo.SetValue(result, Convert.ChangeType(convertValue, Nullable.GetUnderlyingType(pInfo.PropertyType) ?? pInfo.PropertyType));
            }
            return result;
        }

        /// <summary>
        /// Lấy nội dung Texts của trường Metadata, cung cấp theo Key
        /// </summary>
        protected virtual string GetMetaFieldTexts(List<MetaField> config, string key, string defaultValue = "")
        {
            // A null config makes FirstOrDefault throw, and that case ends in the catch, which
            // returns defaultValue.
            try
            {
                // Only the first field with a matching name counts; later duplicates are ignored.
                var metaField = config.FirstOrDefault(x => x.FieldName == key);
                return metaField != null ? metaField.FieldValueTexts : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Returns FieldValues, not FieldValueTexts. This is the lookup used by GetModuleSetting
        /// and Process, and it falls back to defaultValue when the field is missing or config is
        /// null.
        /// </summary>
        protected virtual string GetMetaFieldValue(List<MetaField> config, string key, string defaultValue = "")
        {
            try
            {
                var metaField = config.FirstOrDefault(x => x.FieldName == key);
                return metaField != null ? metaField.FieldValues : defaultValue;
            }
            catch (Exception)
            {
                return defaultValue;
            }
        }

        /// <summary>
        /// Lấy Nội dung FieldValueTExts của trường Metadata, cung cấp theo Key
        /// </summary>
        protected virtual string GetMetaFieldValueTexts(List<MetaField> config, string key)
        {
            try
            {
                var metaField = config.FirstOrDefault(x => x.FieldName == key);
                // A missing field gives an empty string here, but any exception, such as a null
                // config, gives null in the catch below.
                return metaField != null ? metaField.FieldValueTexts : "";
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected virtual List<MetaKeyValue> GetMetaFieldSelectionValues(List<MetaField> config, string key)
        {
            try
            {
                var metaField = config.FirstOrDefault(x => x.FieldName == key);
                // Callers get null both when the field is absent and when config is null.
                if (metaField == null) return null;
                return metaField.FieldSelectionValues;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected virtual async Task<T> GetViewData<T>(Func<Task<T>> func, string key)
        {
            // Passes the component's own ViewData to PortalHelper together with the key and the
            // factory delegate.
            return await PortalHelper.GetViewData<T>(func, key, ViewData);
        }

        protected virtual Guid? GetUserId()
        {
            try
            {
                // With no HttpContext the null-conditional hands a null claim sequence to
                // GetGuidClaim. Any exception while reading the claim gives null.
                return (HttpContext?.User.Claims).GetGuidClaim(ClaimConstants.USER_ID);
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected virtual string GetUserFullName()
        {
            try
            {
                // Null when there is no context or no full-name claim.
                return HttpContext?.User.FindFirst(ClaimConstants.FULL_NAME)?.Value;
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected virtual Guid? GetUserAvatar()
        {
            try
            {
                return (HttpContext?.User.Claims).GetGuidClaim(ClaimConstants.AVATAR);
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected virtual bool? IsSuperUser()
        {
            try
            {
                // The result is nullable, so null means the claim could not be read, which is
                // distinct from false.
                return (HttpContext?.User.Claims).GetBoolClaim(ClaimConstants.IsSuperUser);
            }
            catch (Exception)
            {
                return null;
            }
        }

        protected virtual Guid GetApplicationId()
        {
            // Order of precedence: a non-empty X-ApplicationId cookie, then a non-empty tenant
            // RootAppId, then AppConstants.RootAppId. A cookie that is not in Guid format makes
            // new Guid throw FormatException, which this method does not catch.
            if (Request.Cookies.TryGetValue("X-ApplicationId", out string applicationId)
                && !string.IsNullOrEmpty(applicationId))
            {
                return new Guid(applicationId);
            }
            var rootAppId = _tenantSetting.RootAppId;
            if (rootAppId != Guid.Empty) return rootAppId;
            return AppConstants.RootAppId;
        }

        protected virtual string GetLanguage()
        {
            // Only a null LanguageDefault falls back to "vi-VN"; an empty string is returned as
            // is.
            return _tenantSetting.LanguageDefault ?? "vi-VN";
        }

        protected virtual Task<IPortalSetting> GetPortalSetting()
        {
            // Uses the same cookie-then-tenant resolution as GetApplicationId, so the settings
            // follow the cookie's application.
            return _portalSettingService.GetPortalSetting(GetApplicationId());
        }

        protected virtual Task<IPortalSetting> GetPortalSetting(Guid applicationId)
        {
            return _portalSettingService.GetPortalSetting(applicationId);
        }

        protected virtual async Task<ModuleViewModel> Process(string moduleViewModel)
        {
            // GetApplicationId runs here, before the try in the overload below, so an exception
            // from it reaches the caller instead of ErrorMessage.
            return await Process(GetApplicationId(), moduleViewModel);
        }

        protected virtual async Task<ModuleViewModel> Process(Guid applicationId, string moduleViewModel)
        {
            var viewModel = new ModuleViewModel();
            try
            {
                // A JSON literal null deserializes to null, so the empty model is kept. A null
                // input string throws and is recorded in ErrorMessage.
                viewModel = JsonConvert.DeserializeObject<ModuleViewModel>(moduleViewModel) ?? viewModel;
                var moduleConfig = viewModel.ModuleConfig;
                if (moduleConfig != null)
                {
                    var modulePath = GetMetaFieldValue(moduleConfig, "ModulePath");
                    var moduleCode = GetMetaFieldValue(moduleConfig, "ModuleCode");
                    if (!string.IsNullOrEmpty(modulePath))
                    {
                        viewModel.ModulePath = modulePath;
                        // The suffix is added only when ".cshtml" appears nowhere in the path, so
                        // "Modules/News/List" becomes "Modules/News/List.cshtml".
                        if (!viewModel.ModulePath.Contains(".cshtml"))
                        {
                            viewModel.ModulePath += ".cshtml";
                        }
                    }

                    if (!string.IsNullOrEmpty(moduleCode))
                    {
                        viewModel.ModuleName = moduleCode;
                        var plugin = _pluginCatalog.Get(moduleCode, Version.Parse("1.0.0.0"));
                        // Builds an instance of the plugin's type through the service provider,
                        // typed as IModuleBase, so DoLogic can run against the module's config.
                        var module = _serviceProvider.Create<IModuleBase>(plugin);
                        // The plugin's returned metadata list becomes PluginData, which the view
                        // can read alongside ModuleConfig.
                        viewModel.PluginData = await module.DoLogic(moduleConfig);
                    }
                }
            }
            catch (Exception ex)
            {
                // Only the message is kept. Values already set before the failure, such as
                // ModulePath or ModuleName, stay on the returned model.
                viewModel.ErrorMessage = ex.Message;
            }
            return viewModel;
        }

    }

    /// <summary>
    /// Base class component
    /// </summary>
    public class BaseViewComponent : BaseModuleComponent, IModuleComponent
    {

        public BaseViewComponent(IServiceProvider serviceProvider, IPluginCatalog pluginCatalog,
            IPortalSettingService portalSettingService, TenantSettings tenantSetting) : 
            base(serviceProvider, pluginCatalog, portalSettingService, tenantSetting)
        {

        }

        /// <summary>
        /// Khai báo tên module tĩnh
        /// </summary>
        public virtual string ModuleName { get; }

        /// <summary>
        /// Khai báo view mặc định
        /// </summary>
        public virtual string DefaultView { get; }

        /// <summary>
        /// Thực hiện hiển thị Module (Để tăng tính tái sử dụng, các bạn có thể kế thừa Class này và override lại phương thức ProcessInvokeAsync)
        /// </summary>
        public override async Task<IViewComponentResult> InvokeAsync(string moduleViewModelJson)
        {
            // Process never throws for bad JSON or plugin errors, so ProcessInvokeAsync always
            // receives a model, possibly with ErrorMessage set.
            var moduleViewModel = await Process(moduleViewModelJson);
            return await ProcessInvokeAsync(moduleViewModel);
        }

        /// <summary>
        /// Kế thừa phương thức này để tái sử dụng
        /// </summary>
        public virtual Task<IViewComponentResult> ProcessInvokeAsync(ModuleViewModel moduleViewModel)
        {
            // The static ModuleName and DefaultView are passed alongside the model so GetViewPath
            // can choose which view to render.
            var viewPath = this.GetViewPath(moduleViewModel, ModuleName, DefaultView);
            // Wraps the synchronous View result in a completed task so that overrides can still be
            // asynchronous.
            return Task.FromResult<IViewComponentResult>(View(viewPath, moduleViewModel));
        }
    }

    /// <summary>
    /// Module chạy custom, Load từ plugin vào
    /// Logic này được thực hiện trước khi View render ra
    /// Giúp cho có một lớp Logic can thiệp trước khi View được render
    /// </summary>
    public interface IModuleBase
    {
        /// <summary>
        /// Thực hiện Logic 
        /// </summary>
        Task<List<MetaField>> DoLogic(List<MetaField> moduleConfig);
    }
}
