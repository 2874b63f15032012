/*
 * Builds an AdministrationService from Oracle-named principal, domain and authentication adapter
 * providers, all given one connection string, together with the messaging provider from the Spring
 * context. It runs an Active Directory synchronisation for a random domain, then checks that the
 * file messaging service wrote exactly one JSON message for it. That message must be addressed to
 * the token's tenant and carry an XML request holding the domain, an empty environment code and
 * the token.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Serialization;
using Newtonsoft.Json;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Spring;
using TELRARA.Messaging.Common.Domain;
using TELRARA.Messaging.Services;
using TELRARA.Security.Adapters.Oracle.Authentication;
using TELRARA.Security.Adapters.Oracle.Domain;
using TELRARA.Security.Adapters.Oracle.Principal;
using TELRARA.Security.Common.Adapters.Interfaces;
using TELRARA.Security.Service.Common.Messages;
using TELRARA.Security.Services;
using Xunit;

namespace TELRARA.Tests.Notification
{
    public class MessagingTests
    {
        /// <summary>
        /// The same connection string serves all three configuration keys below.
        /// </summary>
        private const string ConnectionString = "Host=127.0.0.1;Port=5544;Username=telrara;Password=telrara;Database=telrara";

        [Fact]
        public void Active_directory_synchronisation_leaves_its_message_for_the_tenants_system_domain()
        {
            var configuration = new DictionaryConfigurationAdapter
            {
                { "PRINCIPAL_CONNECTION_STRING", ConnectionString },
                { "DOMAIN_CONNECTION_STRING", ConnectionString },
                { "AUTHENTICATION_CONNECTION_STRING", ConnectionString }
            };
            AdministrationService service = new AdministrationServiceProvider(
                new PrincipalAdapterProviderOracle(),
                new DomainAdapterProviderOracle(),
                new AuthenticationAdapterProviderOracle(),
                SpringApplicationContext.Resolve<IMessagingAdapterProvider>("messagingAdapterProvider")).Create(configuration);
            var token = new SecurityToken(Guid.NewGuid().ToString("N"), new SecurityTokenData { Login = "alice", Tenant = "T1" });
            // The random name lets the test pick its own message out of every file in the shared
            // directory.
            string domain = "AD" + Guid.NewGuid().ToString("N");

            service.SyncronizeActiveDirectory(token, domain);

            string directory = SpringApplicationContext.Resolve<FileMessagingServiceProvider>("messagingService").Directory;
            // Every JSON file is deserialized and only those whose MessageData contains this
            // domain are kept. Exactly one must match.
            SendMessageRequest message = Assert.Single(Directory.GetFiles(directory, "*.json")
                .Select(f => JsonConvert.DeserializeObject<SendMessageRequest>(File.ReadAllText(f)))
                .Where(m => m.MessageData.Contains(domain)));
            Assert.Equal("adSync", message.MessageType);
            // The message goes to the token's tenant, not to the domain being synchronised.
            Assert.Equal("T1", message.Domain);
            Assert.True(Guid.TryParse(message.MessageId, out _));

            // MessageData holds the request as XML, which is read back with XmlSerializer.
            var request = (ADSyncMessageRequest)new XmlSerializer(typeof(ADSyncMessageRequest)).Deserialize(new StringReader(message.MessageData));
            Assert.Equal(domain, request.Domain);
            Assert.Equal(string.Empty, request.EnvironmentCode);
            // The token travels as a string and is parsed back, and only its Sid is compared.
            Assert.Equal(token.Sid, SecurityToken.GetSecurityTokenFromString(request.Token).Sid);
        }
    }
}
