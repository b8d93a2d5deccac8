// Stand-in for the portal's own settings service, which the portal hands to its modules;
// it answers each application with an empty setting of that application.
using GALREVAN.PortalMVC.Business;
using System;
using System.Threading.Tasks;

namespace GALREVAN.PortalModules.Example
{
    public record PortalSetting(Guid ApplicationId) : IPortalSetting;

    public class PortalSettingService : IPortalSettingService
    {
        /// <summary>
        /// Never fails and looks nothing up: every id, Guid.Empty too, gets a new setting carrying
        /// that id.
        /// </summary>
        public Task<IPortalSetting> GetPortalSetting(Guid applicationId)
        {
            return Task.FromResult<IPortalSetting>(new PortalSetting(applicationId));
        }
    }
}
