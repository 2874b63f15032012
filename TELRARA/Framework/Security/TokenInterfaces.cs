using System.Collections.Generic;

namespace TELRARA.Framework.Security
{
    /// <summary>
    /// A token that names the principal of a call.
    /// </summary>
    public interface IPrincipalToken
    {
    }

    /// <summary>
    /// A security token, as carried between services.
    /// </summary>
    public interface ISecurityToken
    {
    }

    /// <summary>
    /// Keeps security tokens by session id.
    /// </summary>
    public interface ISecurityTokenStoreAdapter
    {
        /// <summary>
        /// SecurityToken treats a null result as nothing stored and falls back to empty data.
        /// </summary>
        SecurityToken Get(string sid);

        void Save(string sid, SecurityToken token);

        void DeleteSidFile(string sid);
    }

    public interface ISecurityTokenStoreAdapterProvider
    {
        ISecurityTokenStoreAdapter Create();
    }

    /// <summary>
    /// Answers the authorization questions of a security token.
    /// </summary>
    public interface ISecurityTokenAuthorizationAdapter
    {
        bool IsAuthorized(SecurityToken token, string systemDomain, string[] accessSubjects, string accessObject, string permission);

        /// <summary>
        /// Returns the granted subset of accessObjects. SecurityToken matches these back against
        /// the prefixed codes it sent, so entries must equal the given strings exactly.
        /// </summary>
        IEnumerable<string> GetAuthorized(SecurityToken token, string systemDomain, string[] accessSubjects, string[] accessObjects, string permission);
    }

    public interface ISecurityTokenAuthorizationAdapterProvider
    {
        ISecurityTokenAuthorizationAdapter Create();
    }
}
