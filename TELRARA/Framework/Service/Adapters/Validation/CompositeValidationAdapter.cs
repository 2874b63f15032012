using System.Collections.Generic;
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Adapters.Validation
{
  /// <summary>
  /// Provides validation based on several validators.
  /// </summary>
  public class CompositeValidationAdapter : IValidationAdapter
  {
    #region Properties

    /// <summary>
    /// Gets or sets the configuration.
    /// </summary>
    /// <value>The configuration.</value>
    protected IConfigurationAdapter Configuration { get; set; }
    /// <summary>
    /// Gets or sets the adapters used in the validation proccess.
    /// </summary>
    /// <value>The adapters.</value>
    protected IEnumerable<IValidationAdapter> Adapters { get; set; }

    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeValidationAdapter"/> class.
    /// </summary>
    /// <param name="configurationAdapter">The configuration adapter.</param>
    /// <param name="providers">The providers.</param>
    public CompositeValidationAdapter(IConfigurationAdapter configurationAdapter, IEnumerable<IValidationAdapterProvider> providers)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
      ValidationHelper.ValidateNotNullObject(providers, "providers");

      Configuration = configurationAdapter;
      // Inner adapters are built once, in provider order, and all of them share this
      // configuration.
      Adapters = InitializeAdapters(providers, configurationAdapter);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeValidationAdapter"/> class.
    /// </summary>
    /// <param name="configurationAdapter">The configuration adapter.</param>
    public CompositeValidationAdapter(IConfigurationAdapter configurationAdapter)
    {
      // This constructor leaves Adapters null, so Validate runs no adapters and returns an empty,
      // valid result.
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

      Configuration = configurationAdapter;
    }

    #endregion

    #region Public stuff

    /// <summary>
    /// Validates the specified token.
    /// </summary>
    /// <param name="token">The token.</param>
    /// <param name="domain">The domain.</param>
    /// <param name="versionCode">The version code.</param>
    /// <param name="context">The context.</param>
    /// <returns>Validation information.</returns>
    public virtual ValidationInfo Validate(SecurityToken token, string domain, string versionCode, ValidationContext context)
    {
      ValidationInfo validationInfo = new ValidationInfo();
      // The context is required even when there are no adapters to receive it.
      ValidationHelper.ValidateNotNullObject(context, "context");

      if (Adapters != null)
      {
        // Every adapter runs, even after an earlier one reports an error. Results are concatenated
        // in adapter order, so GetError finds the error from the earliest adapter.
        foreach (var adapter in Adapters)
        {
          validationInfo.AddRange(adapter.Validate(token, domain, versionCode, context));
        }
      }

      return validationInfo;
    }

    #endregion

    #region Protected stuff

    /// <summary>
    /// Initializes the validation adapters.
    /// </summary>
    /// <param name="adapterProviders">The adapter providers.</param>
    /// <param name="configurationAdapter">The configuration adapter.</param>
    /// <returns></returns>
    protected IEnumerable<IValidationAdapter> InitializeAdapters(IEnumerable<IValidationAdapterProvider> adapterProviders, IConfigurationAdapter configurationAdapter)
    {
      // ToList makes each provider's Create run exactly once. A lazy query would call Create again
      // on every enumeration and yield new adapter instances each time.
      return adapterProviders.Select(cmd => cmd.Create(configurationAdapter)).ToList();
    }

    #endregion
  }
}
