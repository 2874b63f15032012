// Stand-in for the TELRARA Persistence platform service (DAL model, SQL for object queries and object
// changes), which this program calls and does not contain: the object context, a unit of object changes.
//
// The changes are read from the parameter "objects", a JSON array (or a single JSON object) of
//   { "entity": "<entity code>", "action": "Add" | "Update" | "Delete", "key": <key value>,
//     "attributes": { "<attribute code>": <value>, ... } }
// and are applied in order, in one transaction, by the object context executor service.
using System;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Util;
using TELRARA.Persistence.Common.Domain.Entity;
using TELRARA.Persistence.Common.Services;
using Object = TELRARA.Persistence.Common.Domain.Instance.Object;

namespace TELRARA.Persistence.Common.Domain
{
	/// <summary>
	/// Object changes applied together.
	/// </summary>
	public class ObjectContext
	{
		/// <summary>
		/// Name of the parameter holding the changes.
		/// </summary>
		public const string ObjectsParameterName = "objects";

		private readonly List<KeyValuePair<string, Object>> changes = new List<KeyValuePair<string, Object>>();

		protected SecurityToken Token { get; private set; }

		protected string Domain { get; private set; }

		protected IObjectContextExecutorService Executor { get; private set; }

		protected DALModel Model { get; private set; }

		public ObjectContext(SecurityToken token, string domain, IObjectContextExecutorService executor, DALModel model)
		{
			ValidationHelper.ValidateNotNullObject(token, "token");
			ValidationHelper.ValidateNotNullString(domain, "domain");
			ValidationHelper.ValidateNotNullObject(executor, "executor");
			ValidationHelper.ValidateNotNullObject(model, "model");

			Token = token;
			Domain = domain;
			Executor = executor;
			Model = model;
		}

		/// <summary>
		/// Reads the changes of a command from its parameters.
		/// </summary>
		public void Load(string commandCode, ParameterCollection parameters)
		{
			ValidationHelper.ValidateNotNullObject(parameters, "parameters");

			string json = ConvertHelper.SafeObjectToString(parameters.GetParameterByName(ObjectsParameterName).Value);
			if (string.IsNullOrEmpty(json))
			{
				return;
			}

			JToken root = JToken.Parse(json);
			JArray items = root as JArray ?? new JArray(root);
			foreach (JObject item in items)
			{
				string action = (string)item["action"];
				if (action != "Add" && action != "Update" && action != "Delete")
				{
					throw new InvalidOperationException(string.Format("Command '{0}': unknown object action '{1}'", commandCode, action));
				}

				EntityMeta meta = Model.GetEntity((string)item["entity"]);
				Object source = new Object(meta);
				JToken key = item["key"];
				source.Key = key == null ? null : ToValue(key);

				JObject attributes = item["attributes"] as JObject;
				if (attributes != null)
				{
					foreach (JProperty property in attributes.Properties())
					{
						source.Attributes.SetValue(meta.GetAttribute(property.Name), ToValue(property.Value));
					}
				}

				EntityScalarAttribute primary = meta.EntityKey.Primary;
				if (action == "Add" && source.Key != null && primary != null && !source.Attributes.Exists(a => a.Attribute == primary))
				{
					source.Attributes.SetValue(primary, source.Key);
				}

				changes.Add(new KeyValuePair<string, Object>(action, source));
			}
		}

		/// <summary>
		/// Applies the changes in one transaction.
		/// </summary>
		public void Commit()
		{
			Executor.StartTransaction();
			try
			{
				foreach (KeyValuePair<string, Object> change in changes)
				{
					switch (change.Key)
					{
						case "Add":
							Executor.AddObject(Token, Domain, change.Value);
							break;
						case "Update":
							Executor.UpdateObject(Token, Domain, change.Value);
							break;
						default:
							Executor.DeleteObject(Token, Domain, change.Value);
							break;
					}
				}

				Executor.Commit();
			}
			catch
			{
				Executor.Rollback();
				throw;
			}

			changes.Clear();
		}

		private static object ToValue(JToken token)
		{
			JValue value = token as JValue;
			if (value == null || value.Value == null)
			{
				return DBNull.Value;
			}

			return value.Value;
		}
	}
}
