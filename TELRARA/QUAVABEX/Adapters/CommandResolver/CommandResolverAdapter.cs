/*
 * Rewrites each line of a schema update response by passing it to a data service's resolve call,
 * with placeholder values derived from the token and domain sent as text input parameters. The
 * adapter holds a configuration adapter and a data service provider, and each Resolve call creates
 * a data service from them. The resolved lines replace the response's lines in the same order.
 */
using System.Collections.Generic;
using System.Data;
using TELRARA.QUAVABEX.Common.Services;
using TELRARA.Config.Common.Adapters.Interfaces;
using TELRARA.Config.Common.Domain.Rule;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Domain;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Framework.Security;


namespace TELRARA.QUAVABEX.Adapters.CommandResolver
{
	public class CommandResolverAdapter : ICommandResolverAdapter
	{
		protected IDataServiceProvider DataServiceProvider { get; set; }

		protected IConfigurationAdapter ConfigurationAdapter { get; set; }

		public CommandResolverAdapter(IConfigurationAdapter configurationAdapter, IDataServiceProvider dataServiceProvider)
		{
			ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
			ValidationHelper.ValidateNotNullObject(dataServiceProvider, "dataServiceProvider");
			ConfigurationAdapter = configurationAdapter;
			DataServiceProvider = dataServiceProvider;
		}

		protected IDataService GetDataService()
		{
			return DataServiceProvider.Create(ConfigurationAdapter);
		}

		public void Resolve(SecurityToken token, string domain, string versionCode, SchemaUpdateResponse response)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullString(versionCode, "versionCode");
			// A null response or null line array is left as it is rather than rejected, unlike the
			// other arguments, which are validated above.
			if (response == null || response.Lines == null)
			{
				return;
			}
			IDataService dataService = GetDataService();
			List<string> resolvedLines = new List<string>();
			ParameterCollection parameters;
			Dictionary<string, object> placeholderValues;
			foreach (string resolveCommand in response.Lines)
			{
				// A fresh collection and placeholder lookup are built for each line, so parameters
				// added for one line never carry into the next.
				parameters = new ParameterCollection();
				placeholderValues = ParameterHelper.GetPlaceholderValues(token, domain);
				if (placeholderValues != null)
				{
					foreach (string item in placeholderValues.Keys)
					{
						parameters.AddParameter(new Parameter(item, ParameterType.Text(), ParameterDirection.Input, ConvertHelper.SafeObjectToString(placeholderValues[item])));
					}
				}
				// Each line is resolved as a regular rule with the fixed "none" argument, so
				// output line i always corresponds to input line i.
				resolvedLines.Add(dataService.Resolve(token, domain, versionCode, "none", RuleType.REGULAR_RULE.ToString(), resolveCommand, parameters));
			}
			// The response's lines are replaced only after every line has been resolved.
			response.Lines = resolvedLines.ToArray();
		}
	}
}
