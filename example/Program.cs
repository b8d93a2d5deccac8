/*
 * Hosts an MVC app that renders one portal module per request: a GET to the root hands its
 * "module" query value, ModuleViewModel JSON, to the Base view component. The singletons
 * registered here are what that component's constructor takes besides the service provider, as
 * TestModule in the tests shows.
 */
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.MvcModules;
using GALREVAN.PortalModules.Base.Business;
using GALREVAN.PortalModules.Example;
using GALREVAN.PortalMVC.Business;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Mvc;
using Microsoft.Extensions.DependencyInjection;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Weikio.PluginFramework.Abstractions;

var builder = WebApplication.CreateBuilder(args);
builder.Services.AddControllersWithViews();
// Catalog entries are named by their type's name, so a ModuleCode field of "UpperCaseModule"
// selects this plug-in.
builder.Services.AddSingleton<IPluginCatalog>(new TypePluginCatalog(typeof(UpperCaseModule)));
builder.Services.AddSingleton(new TenantSettings());
builder.Services.AddSingleton<IPortalSettingService, PortalSettingService>();

var app = builder.Build();
app.MapControllers();
app.Run();

namespace GALREVAN.PortalModules.Example
{
    public class HomeController : Controller
    {
        /// <summary>
        /// Renders the module whose ModuleViewModel JSON is given in the query parameter "module"
        /// </summary>
        [HttpGet("/")]
        public IActionResult Index(string module)
        {
            // ASP.NET Core binds the anonymous object's properties to the component's InvokeAsync
            // parameters by name.
            return ViewComponent("Base", new { moduleViewModelJson = module });
        }
    }

    /// <summary>
    /// Example plug-in: each field of the module's config with its value upper-cased
    /// </summary>
    public class UpperCaseModule : IModuleBase
    {
        public Task<List<MetaField>> DoLogic(List<MetaField> moduleConfig)
        {
            // A null FieldValues stays null here; "hanoi" becomes "HANOI".
            return Task.FromResult(moduleConfig
                .Select(x => new MetaField { FieldName = x.FieldName, FieldValues = x.FieldValues?.ToUpperInvariant() })
                .ToList());
        }
    }
}
