using System;

namespace TELRARA.Framework.Security
{
    /// <summary>
    /// The token handed out by an authentication adapter when a login has been authenticated.
    /// </summary>
    [Serializable]
    public class AuthToken
    {
    }
}
