/*
 * Answers and edits access-control questions for a domain. It checks whether subjects hold a
 * permission on an object, lists which objects they may use, and creates or deletes access
 * objects, access subjects and their ACL entries. Each public method validates the domain, asks
 * the provider for a new authorization adapter built from the base configuration, and forwards the
 * call; exceptions propagate unchanged. An object or subject that arrives without a code receives
 * a generated one, prefixed by the environment, before it reaches the adapter.
 */
using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Util;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Services;

namespace TELRARA.Security.Services
{
  public class AuthorizationService : BaseService, IAuthorizationService
  {
    private IAuthorizationAdapterProvider adapterProviderField;

    internal IAuthorizationAdapterProvider AuthorizationAdapterProvider
    {
      get
      {
        return this.adapterProviderField;
      }
      set
      {
        this.adapterProviderField = value;
      }
    }

    public AuthorizationService(IConfigurationAdapter configurationAdapter, IAuthorizationAdapterProvider authorizationAdapterProvider)
      : base(configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(authorizationAdapterProvider, "authorizationAdapterProvider");
      this.AuthorizationAdapterProvider = authorizationAdapterProvider;
    }

    /// <summary>
    /// Passes the subject array, object and permission straight to the adapter, which decides the
    /// result. Nothing beyond the domain is checked here.
    /// </summary>
    public bool IsAuthorized(string domain, string[] subjects, string obj, string permission)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        return authorizationAdapter.IsAuthorized(domain, subjects, obj, permission);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Forwards the whole objects array in one adapter call and returns the adapter's array as it
    /// comes back.
    /// </summary>
    public string[] GetAuthorized(string domain, string[] subjects, string[] objects, string permission)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        return authorizationAdapter.GetAuthorized(domain, subjects, objects, permission);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Besides the domain, environment must pass ValidateNotNullString. The obj argument may be
    /// changed in place below.
    /// </summary>
    public string CreateAccessObject(string domain, string environment, AccessObjectInfo obj)
    {
      this.ValidateDomain(domain);
      ValidationHelper.ValidateNotNullString(environment, "environment");
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        // Both codes are generated only when the caller left Code empty, and they are written into
        // the caller's obj. With environment "prod", LocalCode becomes the new GUID text and Code
        // becomes "prod_" followed by that same text. A supplied Code is kept as it is, and
        // LocalCode is left as given.
        if (string.IsNullOrEmpty(obj.Code))
        {
          obj.LocalCode = this.GenerateCode();
          obj.Code = environment + "_" + obj.LocalCode;
        }
        return authorizationAdapter.CreateAccessObject(domain, environment, obj);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public void UpdateCode(string code, string localCode, params string[] args)
    {
      if (string.IsNullOrEmpty(code))
        code = this.GenerateCode();
      localCode = code;
      if (args == null || args.Length <= 0)
        return;
      code = string.Join("_", args) + "_" + localCode;
    }

    /// <summary>
    /// The code is passed to the adapter as given, with no check here.
    /// </summary>
    public void DeleteAccessObject(string domain, string code)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        authorizationAdapter.DeleteAccessObject(domain, code);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Uses the same code generation as CreateAccessObject, but environment is not validated. With
    /// a null environment, string concatenation yields a Code that starts with "_".
    /// </summary>
    public string CreateAccessSubject(string domain, string environment, AccessSubjectInfo obj)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        if (string.IsNullOrEmpty(obj.Code))
        {
          obj.LocalCode = this.GenerateCode();
          obj.Code = environment + "_" + obj.LocalCode;
        }
        return authorizationAdapter.CreateAccessSubject(domain, environment, obj);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    public void DeleteAccessSubject(string domain, string code)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        authorizationAdapter.DeleteAccessSubject(domain, code);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Packs the four values into one new ACLInfo record and hands that to the adapter. Only the
    /// domain is checked here.
    /// </summary>
    public void UpdateAccess(string domain, string accessSubject, string permission, string accessObject, AccessType accessType)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        ACLInfo aclInfo = new ACLInfo();
        aclInfo.AccessSubject = accessSubject;
        aclInfo.Permission = permission;
        aclInfo.AccessObject = accessObject;
        aclInfo.AccessType = accessType;
        authorizationAdapter.UpdateAccess(domain, aclInfo);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    /// <summary>
    /// Returns the adapter's ACL entries for the access object unchanged.
    /// </summary>
    public ACLWithAccessSubjectTypeInfo[] GetACLByAccessObject(string domain, string accessObject)
    {
      this.ValidateDomain(domain);
      try
      {
        IAuthorizationAdapter authorizationAdapter = this.GetAuthorizationAdapter();
        return authorizationAdapter.GetACLByAccessObject(domain, accessObject);
      }
      catch (Exception ex)
      {
        throw;
      }
    }

    protected virtual IAuthorizationAdapter GetAuthorizationAdapter()
    {
      return this.AuthorizationAdapterProvider.CreateAuthorizationAdapter(this.GetConfigurationAdapter());
    }

    /// <summary>
    /// Default Guid.ToString gives the hyphenated 36-character form, and any braces are stripped
    /// from the result.
    /// </summary>
    protected string GenerateCode()
    {
      return Guid.NewGuid().ToString().Replace("{", string.Empty).Replace("}", string.Empty);
    }
  }
}
