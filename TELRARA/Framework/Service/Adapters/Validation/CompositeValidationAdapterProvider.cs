using System.Collections.Generic;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Adapters.Validation
{
  /// <summary>
  /// Provides composite validation adapter.
  /// </summary>
  public class CompositeValidationAdapterProvider : IValidationAdapterProvider
  {
    #region Properties

    /// <summary>
    /// Gets or sets the providers for the validation adapters the composite should use.
    /// </summary>
    /// <value>The providers.</value>
    internal IEnumerable<IValidationAdapterProvider> Providers { get; set; }
    #endregion Properties


    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeValidationAdapterProvider"/> class.
    /// </summary>
    /// <param name="providers">The providers.</param>
    public CompositeValidationAdapterProvider(IEnumerable<IValidationAdapterProvider> providers)
    {
      ValidationHelper.ValidateNotNullObject(providers, "providers");
      // The sequence is stored as given, not copied. Every composite created later enumerates it
      // again, so changes to the source appear in later composites.
      Providers = providers;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CompositeValidationAdapterProvider"/> class.
    /// </summary>
    public CompositeValidationAdapterProvider()
    { }
    #endregion

    #region Public stuff

    /// <summary>
    /// Creates the specified configuration adapter.
    /// </summary>
    /// <param name="configurationAdapter">The configuration adapter.</param>
    /// <returns>CompositeValidationAdapter instance.</returns>
    public virtual IValidationAdapter Create(IConfigurationAdapter configurationAdapter)
    {
      ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");

      // Each call builds a fresh composite, which calls Create on every inner provider with this
      // configuration.
      return new CompositeValidationAdapter(configurationAdapter, Providers);
    }
    #endregion
  }
}
