/*
 * Contract for authorization checks and for managing the access objects, access subjects and ACL
 * entries of a domain; a provider builds an implementation from a configuration adapter.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Authorization adapter: access objects, access subjects and their ACL.
    /// </summary>
    public interface IAuthorizationAdapter
    {
        /// <summary>
        /// Several subject codes are checked in one call against a single object and permission.
        /// </summary>
        bool IsAuthorized(string domain, string[] subjects, string obj, string permission);

        /// <summary>
        /// Takes the same subject and permission inputs as IsAuthorized, but over many objects, and
        /// returns a string array.
        /// </summary>
        string[] GetAuthorized(string domain, string[] subjects, string[] objects, string permission);

        string CreateAccessObject(string domain, string environment, AccessObjectInfo obj);

        void DeleteAccessObject(string domain, string code);

        string CreateAccessSubject(string domain, string environment, AccessSubjectInfo obj);

        void DeleteAccessSubject(string domain, string code);

        void UpdateAccess(string domain, ACLInfo info);

        ACLWithAccessSubjectTypeInfo[] GetACLByAccessObject(string domain, string accessObject);
    }

    /// <summary>
    /// Creates authorization adapters.
    /// </summary>
    public interface IAuthorizationAdapterProvider
    {
        IAuthorizationAdapter CreateAuthorizationAdapter(IConfigurationAdapter configurationAdapter);
    }
}
