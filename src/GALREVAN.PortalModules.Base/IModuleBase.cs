using GALREVAN.Framework.Entities.Metadata;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace GALREVAN.PortalModules.Base
{
    /// <summary>
    /// This is the base interface for all modules. 
    /// They will be initialized after the webapplication was started.
    /// </summary>
    public interface IModuleBase
    {
        /// <summary>
        /// Only use this for initiation logic. Do not throw an exepction here. It will abort the start of the application
        /// </summary>
        /// <returns>Same or Modified fields which will be stored in the database.</returns>
        Task<List<MetaField>> DoLogic(List<MetaField> moduleConfig);
    }
}
