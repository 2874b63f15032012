// Stand-in for the TELRARA Audit platform service, which this program calls and does not contain.
// Each audit message is written as a JSON file (Newtonsoft.Json, enums by name):
//   <audit directory>/<domain>/<message code>.json
// where the audit directory is given to the provider. A caller reads it back with
// JsonConvert.DeserializeObject<ExecuteRuleMessage>.
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using TELRARA.Audit.Common.Domain.Message;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Util;

namespace TELRARA.Audit.Common.Services
{
	/// <summary>
	/// Records audit messages.
	/// </summary>
	public interface IAuditMessageService
	{
		void ExecuteRule(string domain, ExecuteRuleMessage message);
	}

	/// <summary>
	/// Creates the audit message service of a domain.
	/// </summary>
	public interface IAuditMessageServiceProvider
	{
		IAuditMessageService Create(IConfigurationAdapter configuration);
	}

	/// <summary>
	/// Writes each audit message as a JSON file.
	/// </summary>
	public class AuditMessageService : IAuditMessageService
	{
		protected string Directory { get; private set; }

		public AuditMessageService(string directory)
		{
			ValidationHelper.ValidateNotNullString(directory, "directory");

			Directory = directory;
		}

		public void ExecuteRule(string domain, ExecuteRuleMessage message)
		{
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(message, "message");

			string directory = Path.Combine(Directory, domain);
			System.IO.Directory.CreateDirectory(directory);

			string json = JsonConvert.SerializeObject(message, Formatting.Indented, new StringEnumConverter());
			File.WriteAllText(Path.Combine(directory, message.Code + ".json"), json);
		}
	}

	/// <summary>
	/// Creates audit message services writing to one directory.
	/// </summary>
	public class AuditMessageServiceProvider : IAuditMessageServiceProvider
	{
		protected string Directory { get; private set; }

		public AuditMessageServiceProvider(string directory)
		{
			ValidationHelper.ValidateNotNullString(directory, "directory");

			Directory = directory;
		}

		public IAuditMessageService Create(IConfigurationAdapter configuration)
		{
			return new AuditMessageService(Directory);
		}
	}
}
