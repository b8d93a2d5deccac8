using System;
using System.Threading.Tasks;

namespace GALREVAN.PortalMVC.Business
{
    /// <summary>
    /// Cấu hình portal của một ứng dụng
    /// </summary>
    public interface IPortalSetting
    {
    }

    /// <summary>
    /// Dịch vụ cấu hình portal, do portal cung cấp
    /// </summary>
    public interface IPortalSettingService
    {
        /// <summary>
        /// GetPortalSetting() passes the cookie's application id, else the tenant's, else the root
        /// id.
        /// </summary>
        Task<IPortalSetting> GetPortalSetting(Guid applicationId);
    }
}
