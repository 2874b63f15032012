/*
 * Builds an operation adapter from configuration. Each Create call obtains a new compiled store
 * adapter from the injected provider and reads the temporary and common-library directories. It
 * passes both directories in a CSharpRuleConfiguration to a new OperationAdapter.
 */
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.Framework.Util;

namespace TELRARA.QUAVABEX.Adapters.Handler
{
	public class OperationAdapterProvider : ICommandAdapterProvider
	{
		private ICompiledStoreAdapterProvider compiledStoreAdapterProviderField;

		internal ICompiledStoreAdapterProvider CompiledStoreAdapterProvider
		{
			get => compiledStoreAdapterProviderField;
			set => compiledStoreAdapterProviderField = value;
		}

		public OperationAdapterProvider(ICompiledStoreAdapterProvider compiledStoreAdapterProvider)
		{
			ValidationHelper.ValidateNotNullObject(compiledStoreAdapterProvider, "compiledStoreAdapterProvider");
			CompiledStoreAdapterProvider = compiledStoreAdapterProvider;
		}

		public ICommandAdapter Create(IConfigurationAdapter configurationAdapter)
		{
			ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");
			ICompiledStoreAdapter compiledStoreAdapter = CompiledStoreAdapterProvider.CreateCompiledStoreAdapter(configurationAdapter);
			ValidationHelper.ValidateNotNullObject(compiledStoreAdapter, "compiledStoreAdapter");
			// The cast throws InvalidCastException if the setting holds a non-string value; a null
			// setting passes the cast and then reaches the null check.
			string tempDir = (string)configurationAdapter.GetConfiguration("QUAVABEX_TEMP_DIR");
			ValidationHelper.ValidateNotNullObject(tempDir, "tempDir");
			string commonLibsDir = (string)configurationAdapter.GetConfiguration("QUAVABEX_COMMON_LIBS_DIR");
			ValidationHelper.ValidateNotNullObject(commonLibsDir, "commonLibsDir");
			return new OperationAdapter(new CSharpRuleConfiguration { CommonLibsDir = commonLibsDir, TemporaryDir = tempDir }, compiledStoreAdapter);
		}
	}
}
