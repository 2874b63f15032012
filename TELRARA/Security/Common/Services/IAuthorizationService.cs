/*
 * Declares what the authorization layer offers, each call scoped by a domain: checking permissions
 * of subjects on access objects, creating and deleting access objects and subjects, granting or
 * changing access, and reading an object's ACL. A provider builds a service from a configuration
 * adapter, which SecurityTokenAuthorizationAdapterProvider does for each call, using the
 * installation of the system domain.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Services
{
    /// <summary>
    /// Authorization service contract.
    /// </summary>
    public interface IAuthorizationService
    {
        bool IsAuthorized(string domain, string[] subjects, string obj, string permission);

        string[] GetAuthorized(string domain, string[] subjects, string[] objects, string permission);

        string CreateAccessObject(string domain, string environment, AccessObjectInfo obj);

        void UpdateCode(string code, string localCode, params string[] args);

        void DeleteAccessObject(string domain, string code);

        string CreateAccessSubject(string domain, string environment, AccessSubjectInfo obj);

        void DeleteAccessSubject(string domain, string code);

        void UpdateAccess(string domain, string accessSubject, string permission, string accessObject, AccessType accessType);

        ACLWithAccessSubjectTypeInfo[] GetACLByAccessObject(string domain, string accessObject);
    }

    /// <summary>
    /// Creates authorization services.
    /// </summary>
    public interface IAuthorizationServiceProvider
    {
        IAuthorizationService Create(IConfigurationAdapter configurationAdapter);
    }
}
