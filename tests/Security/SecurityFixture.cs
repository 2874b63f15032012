/*
 * Builds every Security service the tests use from its provider, all on one connection string, and
 * gives each instance a short random suffix for codes. Each provider is created with the same
 * configuration, so every adapter reads the same database. The domain adapter provider is shared
 * by the plain and the cached domain service. xUnit builds a new test class instance per test, so
 * each test gets its own fixture and calls its service properties, Unique for codes and Sql for
 * rows no service writes.
 */
using System;
using System.IO;
using Npgsql;
using TELRARA.Framework.Cache;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Messaging.Services;
using TELRARA.Security.Adapters.Messaging;
using TELRARA.Security.Adapters.Oracle.Authentication;
using TELRARA.Security.Adapters.Oracle.Authorization;
using TELRARA.Security.Adapters.Oracle.Domain;
using TELRARA.Security.Adapters.Oracle.Principal;
using TELRARA.Security.Adapters.Oracle.Session;
using TELRARA.Security.Common.Domain;
using TELRARA.Security.Common.Services;
using TELRARA.Security.Services;
using TELRARA.TenantRegistry.Services;

namespace TELRARA.Tests.Security
{
    /// <summary>
    /// The Security services as the program joins them: each service provider over the Oracle adapter
    /// providers, created with the configuration of the connection strings, on the database of scripts/db-start.
    /// Codes and logins get a suffix of their own per instance, so tests don't depend on leftover data.
    /// </summary>
    public class SecurityFixture
    {
        /// <summary>
        /// Both the adapters, through the configuration below, and Sql directly use this string.
        /// </summary>
        public const string ConnectionString = "Host=127.0.0.1;Port=5544;Username=telrara;Password=telrara;Database=telrara";

        /// <summary>
        /// These are the first 8 of the 32 hex digits of a new GUID in "N" format, so two fixtures
        /// almost never share a suffix.
        /// </summary>
        public readonly string Suffix = Guid.NewGuid().ToString("N").Substring(0, 8);

        public SecurityFixture()
        {
            var config = new DictionaryConfigurationAdapter();
            // Each adapter reads its own key, such as "DOMAIN_CONNECTION_STRING", and all five
            // keys get the same value.
            foreach (var key in new[] { "PRINCIPAL", "DOMAIN", "AUTHENTICATION", "AUTHORIZATION", "SESSION" })
            {
                config[key + "_CONNECTION_STRING"] = ConnectionString;
            }

            // This one instance serves Administration, Domains and CachedDomains.
            var domainAdapters = new DomainAdapterProviderOracle();
            // Messages go to files in a folder under the system temp path.
            var messaging = new MessagingAdapterProvider(
                new FileMessagingServiceProvider(Path.Combine(Path.GetTempPath(), "sectest-messages")),
                new AppSettingsTenantRegistryServiceProvider());

            Administration = new AdministrationServiceProvider(new PrincipalAdapterProviderOracle(), domainAdapters,
                new AuthenticationAdapterProviderOracle(), messaging).Create(config);
            Authentication = new AuthenticationServiceProvider(new AuthenticationAdapterProviderOracle()).Create(config);
            Domains = new DomainServiceProvider(domainAdapters).Create(config);
            // It reads the same domain adapters as Domains, with an in-memory cache in front.
            CachedDomains = new DomainCacheServiceProvider(domainAdapters, new MemoryCacheProvider()).Create(config);
            Sessions = new SessionServiceProvider(new SessionAdapterProviderOracle()).Create(config);
            Authorization = new AuthorizationServiceProvider(new AuthorizationAdapterProviderOracle()).Create(config);
        }

        public AdministrationService Administration { get; private set; }

        public AuthenticationService Authentication { get; private set; }

        public IDomainService Domains { get; private set; }

        public IDomainService CachedDomains { get; private set; }

        public SessionService Sessions { get; private set; }

        public IAuthorizationService Authorization { get; private set; }

        public string Unique(string name)
        {
            // For example, "D" with suffix "3f2a9c1e" gives "D-3f2a9c1e".
            return name + "-" + Suffix;
        }

        /// <summary>
        /// A new domain with a Membership user of the given login and password; returns the domain code.
        /// </summary>
        public string CreateDomainWithUser(string code, string login, string password)
        {
            // The domain code is always Unique("D"), so a second call on the same fixture would
            // try to create a domain that already exists, which ErrorPathTests shows fails.
            string domain = Administration.CreateDomain(new DomainInfo { Code = Unique("D"), Name = "Domain " + Suffix });
            CreateUser(domain, code, login, password);
            return domain;
        }

        public void CreateUser(string domain, string code, string login, string password)
        {
            // The login is registered with the domain before the user that uses it is created.
            Administration.CreateDomainLogin(domain, login, LoginType.Membership);
            // The email is the login plus "@example.org", which UserTests uses to find the user by
            // email.
            Administration.CreateUser(domain, new AuthUserInfo
            {
                AuthInfo = new AuthInfo { Username = login, Password = password, Email = login + "@example.org", LoginType = LoginType.Membership },
                UserInfo = new UserInfo { Code = code, Login = login, Name = "User " + code, Status = Status.Active }
            });
        }

        /// <summary>
        /// Writes rows that no service of the program creates (access object types, permissions, pools).
        /// </summary>
        public void Sql(string sql, params object[] args)
        {
            // Each call opens its own connection and disposes it at the end.
            using (var connection = new NpgsqlConnection(ConnectionString))
            {
                connection.Open();
                using (var command = new NpgsqlCommand(sql, connection))
                {
                    for (int i = 0; i < args.Length; i++)
                    {
                        // Argument i binds to the placeholder @pi, so the SQL text names its
                        // arguments @p0, @p1 and so on in the order given.
                        command.Parameters.AddWithValue("p" + i, args[i]);
                    }
                    // Several statements separated by semicolons run in this one command.
                    command.ExecuteNonQuery();
                }
            }
        }
    }
}
