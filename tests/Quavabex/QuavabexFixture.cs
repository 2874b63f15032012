using System;
using System.Data;
using System.Linq;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Parameters;
using TELRARA.Framework.Spring;
using TELRARA.QUAVABEX.Common.Domain.Model;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Common.Services;
using TELRARA.TenantRegistry.Common.Adapters.Interfaces;
using Xunit;

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// The QUAVABEX tests share the sample tables and rules: they run one after the other.
    /// </summary>
    [CollectionDefinition("Quavabex")]
    public class QuavabexCollection
    {
    }

    /// <summary>
    /// The services as the program creates them: from config/quavabex.objects.xml, with the configuration of the
    /// domain from the tenant registry (the settings of tests/App.config).
    /// </summary>
    internal static class Q
    {
        /// <summary>
        /// The domain the commands run in, which is also the tenant of Token.
        /// </summary>
        public const string Domain = "TEST";

        /// <summary>
        /// Every call builds a fresh configuration, and DataService a fresh service from it.
        /// </summary>
        public static IConfigurationAdapter Configuration()
        {
            return SpringApplicationContext.Resolve<ITenantRegistryConfigurationAdapterProvider>("tenantRegistryConfigurationAdapter").CreateInstallationByDomain(Domain);
        }

        public static IDataService DataService()
        {
            return SpringApplicationContext.Resolve<IDataServiceProvider>("dataService").Create(Configuration());
        }

        public static SecurityToken Token()
        {
            var data = new SecurityTokenData { Login = "tester", Tenant = Domain };
            // The token carries one user access subject, U1.
            data.AddAccessSubjectEntry(new AccessSubjectEntry("U1", AccessSubjectType.User, "tester", "Tester"));
            // Every token gets a new Sid.
            return new SecurityToken(Guid.NewGuid().ToString("N"), data);
        }

        /// <summary>
        /// Input parameters from name, value pairs.
        /// </summary>
        public static ParameterCollection Parameters(params object[] nameValues)
        {
            var parameters = new ParameterCollection();
            // Arguments come as name, value pairs and the name must be a string. An odd count
            // throws on the last name.
            for (int i = 0; i < nameValues.Length; i += 2)
            {
                object value = nameValues[i + 1];
                // Parameter types follow the value: int gives btype_integer, decimal gives
                // btype_number, and anything else, null included, gives btype_text. For example,
                // ("amount", 5000m) gives a btype_number parameter.
                var type = value is int ? ParameterType.btype_integer : value is decimal ? ParameterType.btype_number : ParameterType.btype_text;
                parameters.AddParameter(new Parameter((string)nameValues[i], type, ParameterDirection.Input, value));
            }
            return parameters;
        }

        public static BaseResult Execute(string command, params object[] nameValues)
        {
            // With no command objects, the command is looked up by its code among the rules.
            return DataService().Execute(Token(), Domain, null, command, Parameters(nameValues));
        }

        /// <summary>
        /// A scalar SQL command.
        /// </summary>
        public static DataCommand Sql(string text)
        {
            return new ScalarSqlDataCommand { Code = "sql", Name = "sql", CommandText = text };
        }

        /// <summary>
        /// An SQL reader command.
        /// </summary>
        public static DataCommand Reader(string text)
        {
            return new ReaderSqlDataCommand { Code = "sql", Name = "sql", CommandText = text };
        }

        /// <summary>
        /// The only result of a command's composite result.
        /// </summary>
        public static T Single<T>(BaseResult result) where T : BaseResult
        {
            // The result must be a CompositeResult holding exactly one item, of type T.
            return Assert.IsType<T>(Assert.Single(Assert.IsType<CompositeResult>(result).Items));
        }

        /// <summary>
        /// The exception of the given type in the chain of inner exceptions.
        /// </summary>
        public static T Cause<T>(Exception exception) where T : Exception
        {
            // The walk starts at the exception itself and returns the outermost match.
            for (Exception e = exception; e != null; e = e.InnerException)
            {
                if (e is T)
                {
                    return (T)e;
                }
            }
            // Fails the test and shows the whole chain.
            throw new Xunit.Sdk.XunitException("No " + typeof(T).Name + " in " + exception);
        }

        public static string[] Column(DataTable table, string column)
        {
            // DBNull becomes an empty string through Convert.ToString.
            return table.Rows.Cast<DataRow>().Select(r => Convert.ToString(r[column])).ToArray();
        }
    }
}
