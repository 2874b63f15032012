/*
 * Covers the service operations around execution: async requests, full-text search, the command
 * resolver with configuration validation, cache purges of compiled rules, and audit. Several tests
 * read files that the services write under /tmp/telrara/quavabex, queued messages and audit
 * records, and find their own by a unique value put in the parameters. The async test plays both
 * ends. It reads the queued message back as a consumer would, hands its fields to EndExecuteAsync,
 * and listens on a local HTTP port for the callback.
 */
using System;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading.Tasks;
using System.Web;
using System.Xml.Serialization;
using Newtonsoft.Json;
using TELRARA.Audit.Common.Domain.Message;
using TELRARA.Config.Common.Adapters.Interfaces;
using TELRARA.Config.Common.Validation;
using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Configuration;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Domain;
using TELRARA.Framework.Spring;
using TELRARA.Messaging.Common.Domain;
using TELRARA.QUAVABEX.Common.Domain.Result;
using TELRARA.QUAVABEX.Common.Messages;
using TELRARA.QUAVABEX.Common.Services;
using Xunit;

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// Async execution, full-text search, the command resolver and rule validation, cache purges and audit.
    /// </summary>
    [Collection("Quavabex")]
    public class ServiceTests
    {
        [Theory]
        [InlineData(CallbackType.Json)]
        [InlineData(CallbackType.Xml)]
        public void Async_request_goes_out_as_a_message_and_its_execution_posts_the_result_to_the_callback(CallbackType callbackType)
        {
            // The unique country identifies this test's message among the queued files.
            string country = "A" + Guid.NewGuid().ToString("N").Substring(0, 8);
            // Binding to port 0 lets the system choose a free port. The probe is stopped so the
            // HttpListener can then take that same port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/callback/");
            listener.Start();
            try
            {
                var token = Q.Token();
                // The token is persisted before the request. At the end, the token that comes with
                // the callback must have the same Sid.
                token.Persist();
                var service = Q.DataService();
                // Sends the request along with the callback URL, the field names for data and
                // status, the callback format and the HTTP method. The test itself then finishes
                // the request below.
                service.ExecuteAsync(token, Q.Domain, "CustomerCount", Q.Parameters("country", country), "http://127.0.0.1:" + port + "/callback/", "data", "status", callbackType, HTTPMethod.Post);

                // The consumer of the message: reads the request back and ends the execution.
                string file = Directory.GetFiles("/tmp/telrara/quavabex/messages", "*.json").Single(f => File.ReadAllText(f).Contains(country));
                // The message file holds a SendMessageRequest, and its MessageData is the XML of a
                // RuleExecutionRequest.
                var message = JsonConvert.DeserializeObject<SendMessageRequest>(File.ReadAllText(file));
                Assert.Equal("execute.rule", message.MessageType);
                var request = (RuleExecutionRequest)new XmlSerializer(typeof(RuleExecutionRequest)).Deserialize(new StringReader(message.MessageData));
                // The listener waits on another task so EndExecuteAsync can post to it. It reads
                // the form body, closes the response and adds the t value from the query string.
                Task<NameValueCollection> received = Task.Run(() =>
                {
                    HttpListenerContext context = listener.GetContext();
                    string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                    context.Response.Close();
                    var values = HttpUtility.ParseQueryString(body);
                    values["t"] = context.Request.QueryString["t"];
                    return values;
                });
                // Passes back each field of the request as read, with the token rebuilt from its
                // string form.
                service.EndExecuteAsync(SecurityToken.GetSecurityTokenFromString(request.Token), request.Domain, request.CommandName, request.Parameters,
                    request.AsyncCallback, request.DataParamName, request.StatusParamName, request.CallbackDataType, request.HttpMethod);

                // Fails if no callback arrives within 30 seconds.
                Assert.True(received.Wait(TimeSpan.FromSeconds(30)));
                // For either callback format, status arrives as the text true and data mentions
                // the command.
                Assert.Equal("true", received.Result["status"]);
                Assert.Contains("CustomerCount", received.Result["data"]);
                Assert.Equal(token.Sid, SecurityToken.GetSecurityTokenFromString(received.Result["t"]).Sid);
            }
            finally
            {
                listener.Close();
            }
        }

        [Fact]
        public void Async_command_of_a_composite_execution_runs_with_no_callback()
        {
            // No callback URL and no data or status names are given. The command still runs, and
            // its row is then found by the unique country.
            string country = "B" + Guid.NewGuid().ToString("N").Substring(0, 8);

            Q.DataService().EndExecuteAsync(Q.Token(), Q.Domain, "AddCustomer", Q.Parameters("name", "Later", "country", country), null, null, null, CallbackType.Json, HTTPMethod.Get);

            Assert.Equal(new[] { "Later" }, Q.Column(Q.Single<ReaderResult>(Q.Execute("CustomersByCountry", "country", country)).Primary, "NAME"));
        }

        [Fact]
        public void Search_keeps_the_ids_of_the_documents_found_under_a_session()
        {
            string word = "w" + Guid.NewGuid().ToString("N"), id = Guid.NewGuid().ToString("N");
            // Solr listens on the port in TELRARA_SOLR_PORT, or on 8983 when that variable is
            // unset.
            string solr = "http://127.0.0.1:" + (Environment.GetEnvironmentVariable("TELRARA_SOLR_PORT") ?? "8983") + "/solr";
            using (var client = new WebClient())
            {
                client.Headers[HttpRequestHeader.ContentType] = "application/json";
                // Indexes three documents; only the first two contain the unique word.
                client.UploadString(solr + "/update", "[{\"id\":\"" + id + "-1\",\"text\":\"" + word + " one\"},{\"id\":\"" + id + "-2\",\"text\":\"two " + word + "\"},{\"id\":\"" + id + "-3\",\"text\":\"three\"}]");
            }
            // Copies the domain configuration and points FTS_SERVER at this Solr.
            var configuration = new DictionaryConfigurationAdapter((DictionaryConfigurationAdapter)Q.Configuration()) { { "FTS_SERVER", solr } };
            var service = SpringApplicationContext.Resolve<IFTSServiceProvider>("ftsService").Create(configuration);

            string sid;
            // The query also carries R&D, an ampersand in the text. The call returns true and
            // gives the session id under which the found ids are kept.
            Assert.True(service.Search(Q.Token(), Q.Domain, "R&D " + word, out sid));

            // Reads the kept ids back in order: id-1 and id-2, but not id-3.
            var ids = Q.Single<ReaderResult>(Q.DataService().Execute(Q.Token(), Q.Domain, new[] { Q.Reader("SELECT value FROM fts_sessiondata WHERE code = '" + sid + "' ORDER BY value") }, Q.Parameters()));
            Assert.Equal(new[] { id + "-1", id + "-2" }, Q.Column(ids.Primary, "VALUE"));
            // A word no document contains gives false.
            Assert.False(service.Search(Q.Token(), Q.Domain, "nothing" + word, out sid));
        }

        [Fact]
        public void Command_resolver_resolves_the_lines_of_a_schema_update_and_rule_validation_accepts_a_configuration()
        {
            // The line uses template tags for the table and column of the Customer entity, plus
            // the @DOMAIN@ placeholder.
            var response = new SchemaUpdateResponse { Lines = new[] { "DELETE FROM <%= Table(\"Customer\") %> WHERE <%= Column(\"Customer\", \"Country\") %> = '@DOMAIN@'" } };

            // Resolve rewrites the lines of the response in place.
            SpringApplicationContext.Resolve<ICommandResolverAdapterProvider>("commandResolverAdapter").Create(Q.Configuration()).Resolve(Q.Token(), Q.Domain, "V1", response);

            // Traced: Table("Customer") becomes QV_CUSTOMER, Column("Customer", "Country") becomes
            // COUNTRY, and @DOMAIN@ becomes TEST.
            Assert.Equal(new[] { "DELETE FROM QV_CUSTOMER WHERE COUNTRY = '" + Q.Domain + "'" }, response.Lines);
            var validation = SpringApplicationContext.Resolve<IValidationAdapterProvider>("configurationValidationAdapter").Create(Q.Configuration());
            // An empty list of messages means the V1 configuration is accepted.
            Assert.Empty(validation.Validate(Q.Token(), Q.Domain, "V1", new ConfigurationValidationContext()));
        }

        [Fact]
        public void Purges_drop_the_compiled_rules_of_a_command_and_of_the_domain()
        {
            // The path is relative to the working directory and is named after the rule.
            string compiled = Path.Combine("QUAVABEX/Compiled", "Greeting");
            IDataService service = Q.DataService();
            Q.Execute("Greeting", "name", "Bo");
            Assert.True(File.Exists(compiled));

            // Purging the one command removes its compiled file.
            service.PurgeCommandCache(Q.Token(), Q.Domain, null, "Greeting");
            Assert.False(File.Exists(compiled));

            // Compiles Greeting again, and the operation of CustomerSummary as well, so the domain
            // purge has entries to drop.
            Q.Execute("Greeting", "name", "Bo");
            Q.Execute("CustomerSummary");
            service.PurgeDomainCache(Q.Token(), Q.Domain);
            Assert.Empty(Directory.GetFileSystemEntries("QUAVABEX/Compiled"));
        }

        [Fact]
        public void Executed_command_is_audited_with_its_text_and_parameters()
        {
            string country = "U" + Guid.NewGuid().ToString("N").Substring(0, 8);

            Q.Execute("CustomerCount", "country", country);

            var audited = JsonConvert.DeserializeObject<ExecuteRuleMessage>(Directory.GetFiles(Path.Combine("/tmp/telrara/quavabex/audit", Q.Domain), "*.json")
                .Select(File.ReadAllText).Single(t => t.Contains(country)));
            Assert.True(audited.Rule.Success);
            Assert.Equal("CustomerCount", audited.Rule.Name);
            // The audit keeps the command text with its :country placeholder, and keeps the value
            // separately among the parameters.
            Assert.Equal("SELECT COUNT(*) FROM qv_customer WHERE country = :country", audited.Rule.CommandText);
            Assert.Equal(country, audited.Rule.Parameters.Single(p => p.Name == "country").Value);
            // CreatedBy is the login of the token built by Q.Token.
            Assert.Equal("tester", audited.Event.CreatedBy);
        }
    }
}
