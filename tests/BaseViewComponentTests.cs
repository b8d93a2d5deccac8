/*
 * Tests BaseViewComponent through TestModule, a subclass built over an empty service provider, a
 * catalog holding only this file's UpperCaseModule, a PortalSettingService that echoes the id it
 * is asked for, and given or empty TenantSettings. TestModule also puts the test's claims and
 * cookie header on a fresh HttpContext. Some tests drive InvokeAsync with ModuleViewModel JSON and
 * check the view name and model. The others call the base helpers, which TestModule re-exposes as
 * public, on config lists, claims, the cookie and ViewData.
 */
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.MvcModules;
using GALREVAN.PortalMVC.Business;
using GALREVAN.PortalModules.Base.Business;
using GALREVAN.PortalModules.Base.Models;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc.ViewComponents;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;
using System.Threading.Tasks;
using System;
using Weikio.PluginFramework.Abstractions;
using Xunit;
using static GALREVAN.Framework.Constants.Constants;

namespace GALREVAN.PortalModules.Tests
{
    /// <summary>Plug-in of the tests: each config field with its value upper-cased</summary>
    public class UpperCaseModule : IModuleBase
    {
        public Task<List<MetaField>> DoLogic(List<MetaField> moduleConfig)
        {
            // Builds new MetaField objects, so the config passed in keeps its values;
            // InvokeAsync_RunsThePluginNamedByModuleCode looks for "HANOI" made from "hanoi".
            return Task.FromResult(moduleConfig
                .Select(x => new MetaField { FieldName = x.FieldName, FieldValues = x.FieldValues.ToUpperInvariant() })
                .ToList());
        }
    }

    /// <summary>
    /// A record compares by ApplicationId, so Assert.Equal on two PortalSetting values checks the
    /// id, not the reference.
    /// </summary>
    public record PortalSetting(Guid ApplicationId) : IPortalSetting;

    public class PortalSettingService : IPortalSettingService
    {
        /// <summary>
        /// Echoes the requested id back, so a test can see which application id the base class
        /// asked for.
        /// </summary>
        public Task<IPortalSetting> GetPortalSetting(Guid applicationId)
        {
            return Task.FromResult<IPortalSetting>(new PortalSetting(applicationId));
        }
    }

    /// <summary>A module as the portal builds it, its protected members made public</summary>
    public class TestModule : BaseViewComponent
    {
        private readonly string _moduleName;

        /// <summary>
        /// A null tenantSettings becomes an empty TenantSettings, with RootAppId Guid.Empty and
        /// LanguageDefault null, for which the tests expect the built-in defaults; no claims gives
        /// a user without claims.
        /// </summary>
        public TestModule(TenantSettings tenantSettings = null, string moduleName = null, string cookie = null, params Claim[] claims)
            : base(new ServiceCollection().BuildServiceProvider(), new TypePluginCatalog(typeof(UpperCaseModule)),
                   new PortalSettingService(), tenantSettings ?? new TenantSettings())
        {
            _moduleName = moduleName;
            // Request is read through this HttpContext, so it must be set before the cookie header
            // on the next line.
            ViewContext.HttpContext = new DefaultHttpContext { User = new ClaimsPrincipal(new ClaimsIdentity(claims)) };
            // A raw header such as "X-ApplicationId=<guid>", from which GetApplicationId is
            // expected to read the application id.
            Request.Headers.Cookie = cookie;
        }

        /// <summary>
        /// The name feeds the view path: "Weather" with no ModulePath gives
        /// "~/Views/Shared/Components/Weather/Default.cshtml", and null gives a null view name.
        /// </summary>
        public override string ModuleName => _moduleName;

        /// <summary>
        /// Each new member hides a protected base member and only forwards to it, so tests can call
        /// it.
        /// </summary>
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

    public class BaseViewComponentTests
    {
        private static async Task<ViewViewComponentResult> Invoke(string json, TestModule module = null)
        {
            // Any result other than ViewViewComponentResult throws InvalidCastException and fails
            // the test.
            return (ViewViewComponentResult)await (module ?? new TestModule()).InvokeAsync(json);
        }

        private static MetaField Field(string name, string value, string texts = null)
        {
            // FieldSelectionValues stays null.
            return new MetaField { FieldName = name, FieldValues = value, FieldValueTexts = texts };
        }

        [Fact]
        public async Task InvokeAsync_RendersTheDefaultViewWithTheModuleViewModel()
        {
            var result = await Invoke("{\"Title\":\"Weather\",\"Description\":\"Today\"}");

            var model = Assert.IsType<ModuleViewModel>(result.ViewData.Model);
            Assert.Equal(("Weather", "Today"), (model.Title, model.Description));
            // A null ViewName is what the unnamed module with no ModulePath gets.
            Assert.Null(result.ViewName);
        }

        [Fact]
        public async Task InvokeAsync_RunsThePluginNamedByModuleCode()
        {
            // ModuleCode names the plug-in; the other fields are what the test expects the plug-in
            // to transform.
            var result = await Invoke("{\"ModuleConfig\":[{\"FieldName\":\"ModuleCode\",\"FieldValues\":\"UpperCaseModule\"}," +
                                      "{\"FieldName\":\"City\",\"FieldValues\":\"hanoi\"}]}");

            var model = (ModuleViewModel)result.ViewData.Model;
            Assert.Equal("UpperCaseModule", model.ModuleName);
            Assert.Contains(model.PluginData, x => x.FieldName == "City" && x.FieldValues == "HANOI");
        }

        /// <summary>
        /// Rows: a ModulePath without extension gains ".cshtml"; ModulePath wins over the module
        /// name without doubling the extension; with no path the name picks the shared component
        /// view; with neither the view name is null.
        /// </summary>
        [Theory]
        [InlineData("~/Views/Weather/Today", null, "~/Views/Weather/Today.cshtml")]
        [InlineData("~/Views/Weather/Today.cshtml", "Weather", "~/Views/Weather/Today.cshtml")]
        [InlineData(null, "Weather", "~/Views/Shared/Components/Weather/Default.cshtml")]
        [InlineData(null, null, null)]
        public async Task InvokeAsync_PicksModulePathElseTheDefaultView(string modulePath, string moduleName, string viewName)
        {
            var config = new List<MetaField>();
            if (modulePath != null) config.Add(Field("ModulePath", modulePath));
            // Builds the JSON from a ModuleViewModel so the property names match the model's own.
            var json = Newtonsoft.Json.JsonConvert.SerializeObject(new ModuleViewModel { ModuleConfig = config });

            var result = await Invoke(json, new TestModule(moduleName: moduleName));

            Assert.Equal(viewName, result.ViewName);
        }

        /// <summary>
        /// Unit is get-only, so no config field can change it; Hours tests a nullable target.
        /// </summary>
        private class WeatherSettings
        {
            public int Days { get; set; }
            public bool Metric { get; set; }
            public string City { get; set; }
            public int? Hours { get; set; }
            public string Unit => "celsius";
        }

        [Fact]
        public void GetModuleSetting_FillsWritablePropertiesFromPrefixedFields()
        {
            // "Weather.Unit" is present only to show that a read-only property is skipped.
            var config = new List<MetaField> { Field("Weather.Days", "3"), Field("Weather.Metric", "true"), Field("Weather.Unit", "kelvin"), Field("Weather.Hours", "6") };
            var module = new TestModule();

            // The prefix is stripped, so "Weather.Days" with "3" sets Days to 3 and
            // "Weather.Hours" with "6" sets Hours to 6; City has no field and stays null.
            var settings = module.GetModuleSetting<WeatherSettings>(config, "Weather.");
            Assert.Equal((3, true, null, 6, "celsius"), (settings.Days, settings.Metric, settings.City, settings.Hours, settings.Unit));

            // This overload fills an existing object, so City, having no field, keeps "Hanoi".
            var filled = module.GetModuleSetting(config, new WeatherSettings { City = "Hanoi" }, "Weather.");
            Assert.Equal((3, "Hanoi"), (filled.Days, filled.City));
        }

        [Fact]
        public void GetMetaField_ReadsTheFieldElseItsDefault()
        {
            var choices = new List<MetaKeyValue> { new MetaKeyValue { Key = "hn", Value = "Hà Nội" } };
            var config = new List<MetaField> { Field("City", "hn", "Hà Nội"), new MetaField { FieldName = "Cities", FieldSelectionValues = choices } };
            var module = new TestModule();

            Assert.Equal(("hn", "Hà Nội", "Hà Nội"), (module.GetMetaFieldValue(config, "City"),
                module.GetMetaFieldTexts(config, "City"), module.GetMetaFieldValueTexts(config, "City")));
            // Same reference: the helper hands back the field's own list, not a copy.
            Assert.Same(choices, module.GetMetaFieldSelectionValues(config, "Cities"));

            // A missing key gives the default for value and texts, but "" for
            // GetMetaFieldValueTexts.
            Assert.Equal(("none", "none", ""), (module.GetMetaFieldValue(config, "Unit", "none"),
                module.GetMetaFieldTexts(config, "Unit", "none"), module.GetMetaFieldValueTexts(config, "Unit")));
            Assert.Null(module.GetMetaFieldSelectionValues(config, "Unit"));

            // A null config gives the defaults too, yet GetMetaFieldValueTexts returns null here,
            // not "".
            Assert.Equal(("none", "none", null), (module.GetMetaFieldValue(null, "City", "none"),
                module.GetMetaFieldTexts(null, "City", "none"), module.GetMetaFieldValueTexts(null, "City")));
            Assert.Null(module.GetMetaFieldSelectionValues(null, "Cities"));
        }

        [Fact]
        public void UserClaims_AreReadAsTypedValuesElseNull()
        {
            Guid userId = Guid.NewGuid(), avatar = Guid.NewGuid();
            var module = new TestModule(claims: new[]
            {
                new Claim(ClaimConstants.USER_ID, userId.ToString()), new Claim(ClaimConstants.FULL_NAME, "Nguyen Van An"),
                new Claim(ClaimConstants.AVATAR, avatar.ToString()), new Claim(ClaimConstants.IsSuperUser, "true")
            });
            Assert.Equal((userId, "Nguyen Van An", avatar, true), (module.GetUserId(), module.GetUserFullName(), module.GetUserAvatar(), module.IsSuperUser()));

            // "An" is no Guid and "yes" is no bool, so both read as null; the absent name and
            // avatar claims are null as well.
            var unparsable = new TestModule(claims: new[] { new Claim(ClaimConstants.USER_ID, "An"), new Claim(ClaimConstants.IsSuperUser, "yes") });
            Assert.Equal((null, null, null, null), (unparsable.GetUserId(), unparsable.GetUserFullName(), unparsable.GetUserAvatar(), unparsable.IsSuperUser()));

            var noHttpContext = new TestModule();
            // With no HttpContext at all the helpers return null instead of throwing.
            noHttpContext.ViewContext.HttpContext = null;
            Assert.Equal((null, null, null), (noHttpContext.GetUserId(), noHttpContext.GetUserFullName(), noHttpContext.IsSuperUser()));
        }

        [Fact]
        public async Task ApplicationAndTenant_ComeFromCookieElseTenantSettingsElseDefaults()
        {
            Guid cookieAppId = Guid.NewGuid(), tenantAppId = Guid.NewGuid();
            var tenant = new TenantSettings { RootAppId = tenantAppId, LanguageDefault = "en-US" };

            // The cookie's id wins over the tenant's RootAppId.
            var fromCookie = new TestModule(tenant, cookie: $"X-ApplicationId={cookieAppId}");
            Assert.Equal(cookieAppId, fromCookie.GetApplicationId());
            // The parameterless overload asks for the id GetApplicationId gives, here the
            // cookie's.
            Assert.Equal(new PortalSetting(cookieAppId), await fromCookie.GetPortalSetting());
            Assert.Equal(new PortalSetting(tenantAppId), await fromCookie.GetPortalSetting(tenantAppId));

            // Without a cookie the tenant's RootAppId and LanguageDefault are used.
            Assert.Equal((tenantAppId, "en-US"), (new TestModule(tenant).GetApplicationId(), new TestModule(tenant).GetLanguage()));
            // An empty TenantSettings falls back to AppConstants.RootAppId and "vi-VN".
            Assert.Equal((AppConstants.RootAppId, "vi-VN"), (new TestModule().GetApplicationId(), new TestModule().GetLanguage()));
        }

        [Fact]
        public async Task GetViewData_RunsTheFunctionOncePerKey()
        {
            var module = new TestModule();
            var calls = 0;
            // Each run increments calls, so the value returned shows how many times the function
            // ran.
            Func<Task<int>> func = () => Task.FromResult(++calls);

            // "weather" runs the function once (1) and then reads the cached 1; "forecast" is a
            // new key, so it runs again (2).
            Assert.Equal((1, 1, 2), (await module.GetViewData(func, "weather"), await module.GetViewData(func, "weather"),
                await module.GetViewData(func, "forecast")));
            // The first result is stored in ViewData under its key as a boxed int.
            Assert.Equal(1, module.ViewData["weather"]);
        }

        /// <summary>
        /// Truncated JSON, no JSON and the literal "null" each must give an empty ModuleViewModel,
        /// not an exception.
        /// </summary>
        [Theory]
        [InlineData("{\"Title\":")]
        [InlineData(null)]
        [InlineData("null")]
        public async Task InvokeAsync_RendersAnEmptyModuleForBadJson(string json)
        {
            var model = Assert.IsType<ModuleViewModel>((await Invoke(json)).ViewData.Model);

            Assert.Null(model.Title);
        }

        [Fact]
        public async Task InvokeAsync_LeavesPluginDataEmptyForAnUnknownModuleCode()
        {
            // "NoSuchModule" is in no catalog entry; the ModulePath field shows that the rest of
            // the config is still honoured.
            var result = await Invoke("{\"Title\":\"Weather\",\"ModuleConfig\":[{\"FieldName\":\"ModuleCode\",\"FieldValues\":\"NoSuchModule\"}," +
                                      "{\"FieldName\":\"ModulePath\",\"FieldValues\":\"~/Views/Weather/Today\"}]}");

            var model = (ModuleViewModel)result.ViewData.Model;
            // The title and view path survive, PluginData stays null and ErrorMessage reports the
            // failed lookup.
            Assert.Equal(("Weather", null, "~/Views/Weather/Today.cshtml"), (model.Title, model.PluginData, result.ViewName));
            Assert.NotNull(model.ErrorMessage);
        }
    }
}
