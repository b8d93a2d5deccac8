using GALREVAN.PortalModules.Base.Models;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ViewFeatures;
using System;
using System.Threading.Tasks;

namespace GALREVAN.PortalModules.Base.Helper
{
    public static class PortalHelper
    {
        /// <summary>
        /// Giá trị đã có trong ViewData theo key; nếu chưa có thì thực thi func một lần và lưu lại
        /// </summary>
        public static async Task<T> GetViewData<T>(Func<Task<T>> func, string key, ViewDataDictionary viewData)
        {
            // Checking ContainsKey means a stored null is not computed again. func runs at most
            // once per key per ViewData.
            if (!viewData.ContainsKey(key)) viewData[key] = await func();
            // A value of another type stored under the key makes this cast throw.
            return (T)viewData[key];
        }

        /// <summary>
        /// Đường dẫn View của module: ModulePath, ngược lại View mặc định của module
        /// </summary>
        public static string GetViewPath(this ViewComponent component, ModuleViewModel moduleViewModel,
                                         string moduleName, string defaultView)
        {
            // ModulePath wins over the module name and default view.
            if (!string.IsNullOrEmpty(moduleViewModel.ModulePath)) return moduleViewModel.ModulePath;
            // Without a module name defaultView is returned as is, possibly null. View then uses
            // its default view name.
            if (string.IsNullOrEmpty(moduleName)) return defaultView;
            // ModuleName "Weather" with no DefaultView gives
            // "~/Views/Shared/Components/Weather/Default.cshtml".
            return $"~/Views/Shared/Components/{moduleName}/{defaultView ?? "Default"}.cshtml";
        }
    }
}
