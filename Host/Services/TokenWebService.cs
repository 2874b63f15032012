using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Services;

namespace TELRARA.Host.Services
{
    /// <summary>
    /// A hosted service whose calls carry the token of a signed-in session.
    /// </summary>
    public abstract class TokenWebService : BaseWebService
    {
        /// <summary>
        /// The token of the string, loaded from the store, whose session is still open.
        /// </summary>
        protected virtual SecurityToken GetValidToken(string token)
        {
            SecurityToken securityToken = GetTokenFromString(token);
            ValidateTenant(GetTenantFromToken(securityToken));
            ServiceInvoker.ValidateSession(securityToken);
            return securityToken;
        }
    }
}
