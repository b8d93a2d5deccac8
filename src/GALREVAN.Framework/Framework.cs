using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Claims;

namespace GALREVAN.Framework.Cache
{
    public interface ICacheService
    {
    }
}

namespace GALREVAN.Framework.Constants
{
    public static class Constants
    {
        /// <summary>
        /// Kiểu claim của người dùng
        /// </summary>
        public static class ClaimConstants
        {
            public const string USER_ID = "UserId";
            public const string FULL_NAME = "FullName";
            public const string AVATAR = "Avatar";
            public const string IsSuperUser = "IsSuperUser";
        }

        public static class AppConstants
        {
            /// <summary>
            /// Last fallback of GetApplicationId, used when there is neither a cookie nor a
            /// non-empty tenant RootAppId.
            /// </summary>
            public static readonly Guid RootAppId = new Guid("6f1c2a7e-3b4d-4e8a-9c5f-1d2e3f4a5b6c");
        }
    }
}

namespace GALREVAN.Framework.Business
{
    public static class ClaimExtensions
    {
        /// <summary>
        /// Giá trị Guid của claim đầu tiên theo kiểu, null khi không có
        /// </summary>
        public static Guid? GetGuidClaim(this IEnumerable<Claim> claims, string type)
        {
            // Null claims, a missing claim and a value that is not a Guid all give null. Only the
            // first claim of the type counts.
            return Guid.TryParse(claims?.FirstOrDefault(x => x.Type == type)?.Value, out var value) ? value : null;
        }

        /// <summary>
        /// Giá trị bool của claim đầu tiên theo kiểu, null khi không có
        /// </summary>
        public static bool? GetBoolClaim(this IEnumerable<Claim> claims, string type)
        {
            // Only "true" or "false", in any case, parse. "yes" or "1" give null.
            return bool.TryParse(claims?.FirstOrDefault(x => x.Type == type)?.Value, out var value) ? value : null;
        }
    }
}

namespace GALREVAN.Framework.MvcModules
{
    public class TenantSettings
    {
        /// <summary>
        /// Guid.Empty means not set and is skipped by GetApplicationId.
        /// </summary>
        public Guid RootAppId { get; set; }

        public string LanguageDefault { get; set; }
    }
}
