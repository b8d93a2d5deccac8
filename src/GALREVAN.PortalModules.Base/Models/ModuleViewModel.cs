using GALREVAN.Framework.Entities.Metadata;
using System.Collections.Generic;

namespace GALREVAN.PortalModules.Base.Models
{
    /// <inheritdoc />
    public class ModuleViewModel : IModuleViewModel
    {
        /// <inheritdoc />
        public string Title { get; set; }

        /// <inheritdoc />
        public string Code { get; set; }

        /// <inheritdoc />
        public string Description { get; set; }

        /// <inheritdoc />
        public string ModuleName { get; set; }

        /// <inheritdoc />
        public string ModulePath { get; set; }

        /// <inheritdoc />
        public List<MetaField> ModuleConfig { get; set; }

        /// <inheritdoc />
        public List<MetaField> PluginData { get; set; }

        /// <inheritdoc />
        public string ErrorMessage { get; set; }

        /// <inheritdoc />
        public string Style { get; set; }

        /// <inheritdoc />
        public string ReturnUrl { get; set; }
        /// <inheritdoc />
        public bool? IsSuperUser { get; set; }
    }
}
