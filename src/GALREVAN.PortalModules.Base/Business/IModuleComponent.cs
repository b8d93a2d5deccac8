using Microsoft.AspNetCore.Mvc;
using System.Threading.Tasks;

namespace GALREVAN.PortalModules.Base.Business
{
    /// <summary>
    /// ActionResult de um módulo de uma SmartPage do portal
    /// </summary>
    public interface IModuleComponent
    {
        /// <summary>
        /// Gera um ViewComponentResult para ser inserido numa SmartPage
        /// </summary>
        /// <param name="moduleViewModel">Json do ModuleViewModel</param>
        /// <returns>ViewComponentResult do componente</returns>
        Task<IViewComponentResult> InvokeAsync(string moduleViewModel);
    }
}
