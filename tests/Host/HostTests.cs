/*
 * Starts the host executable under mono as a separate process on a free loopback port and tests
 * its services over HTTP. The xUnit class fixture starts one process for all tests in HostTests.
 * HostProcess returns only once the port accepts connections, and Dispose kills the process. Tests
 * sign in with form-posted credentials to get a token, then post JSON to "security/<path>?token=…"
 * and read Result, ErrorCode or ErrorMessage from the reply.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Web;

using Newtonsoft.Json.Linq;
using Xunit;

using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Framework.Service.Tests;
using TELRARA.Host.Services;

namespace TELRARA.Tests.Host
{
    /// <summary>
    /// The program itself (TELRARA.Host.exe with its own config), started on a free port of 127.0.0.1.
    /// </summary>
    public sealed class HostProcess : IDisposable
    {
        public HostProcess()
        {
            // Port 0 makes the system pick a free port, which is released again for the host to
            // bind.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            BaseAddress = "http://127.0.0.1:" + port;
            // Its own working directory: the QUAVABEX folders of its settings are relative to it, and its cache purges
            // must not empty those of the tests.
            string exe = System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "TELRARA.Host.exe");
            // The host receives its base address as the only command-line argument.
            Process = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("mono", exe + " " + BaseAddress)
            {
                WorkingDirectory = System.IO.Directory.CreateDirectory(System.IO.Path.Combine(System.IO.Path.GetTempPath(), "telrara-host-tests")).FullName,
                UseShellExecute = false
            });
            // Polls every 200 ms for up to 60 seconds. The sleep is the loop's step, so it runs
            // only after a failed attempt.
            for (DateTime end = DateTime.Now.AddSeconds(60); ; System.Threading.Thread.Sleep(200))
            {
                try
                {
                    // A successful connect shows that the host is listening. The connection is
                    // closed at once.
                    using (new TcpClient("127.0.0.1", port))
                    {
                        break;
                    }
                }
                catch (SocketException) when (DateTime.Now < end && !Process.HasExited)
                {
                }
            }
        }

        public string BaseAddress { get; }

        public System.Diagnostics.Process Process { get; }

        public void Dispose()
        {
            Process.Kill();
        }
    }

    /// <summary>
    /// The hosted services over HTTP on 127.0.0.1.
    /// </summary>
    public class HostTests : SpringContextFixture, IClassFixture<HostProcess>
    {
        /// <summary>
        /// One client is shared by every test and every fixture instance.
        /// </summary>
        private static readonly HttpClient Http = new HttpClient();
        /// <summary>
        /// The environment variable overrides the admin password used for sign-in.
        /// </summary>
        private static readonly string AdminPassword = Environment.GetEnvironmentVariable("TELRARA_ADMIN_PASSWORD") ?? "admin";
        private readonly string baseAddress;

        public HostTests(HostProcess host)
        {
            baseAddress = host.BaseAddress;
        }

        /// <summary>
        /// Supplies the configuration the base fixture asks for by domain, taken from
        /// ServiceInvoker.
        /// </summary>
        protected override IConfigurationAdapter GetConfigurationAdapter(string domain)
        {
            return ServiceInvoker.GetConfiguration(domain);
        }

        [Fact]
        public void A_signed_in_token_is_accepted_until_sign_out()
        {
            string token = SignIn("admin", AdminPassword);

            // Service replies wrap their payload in a "Result" property.
            JObject user = Call("administration/GetUser", token, new JObject { ["domain"] = GetDefaultDomain(), ["user"] = "admin" });
            Assert.Equal("admin", (string)user["Result"]["Login"]);
            string code = Guid.NewGuid().ToString("N");
            // The same random code names the access object and the subject, so the grant below
            // links the two and repeated runs do not collide.
            Call("authorization/CreateAccessObject", token, new JObject { ["domain"] = GetDefaultDomain(), ["environment"] = "main", ["obj"] = new JObject { ["Code"] = code } });
            Call("authorization/CreateAccessSubject", token, new JObject { ["domain"] = GetDefaultDomain(), ["environment"] = "main", ["obj"] = new JObject { ["Code"] = code, ["Type"] = "1" } });
            Call("authorization/UpdateAccess", token, new JObject { ["domain"] = GetDefaultDomain(), ["accessSubject"] = code, ["permission"] = "read", ["accessObject"] = code, ["accessType"] = "Allow" });
            JObject authorized = Call("authorization/IsAuthorized", token,
                new JObject { ["domain"] = GetDefaultDomain(), ["subjects"] = new JArray(code), ["obj"] = code, ["permission"] = "read" });
            Assert.True((bool)authorized["Result"]);
            // A service the host cannot resolve still answers with a JSON body carrying the
            // message instead of failing the call.
            Assert.Equal("No object named 'emailService' is defined.", (string)Call("email/SendEmail", token, new JObject())["ErrorMessage"]);

            Assert.True((bool)Call("signout", token, null)["Result"]);
            // After sign-out the same token is refused with ErrorCode 500.
            Assert.Equal(500, (int)Call("administration/GetUser", token, new JObject { ["domain"] = GetDefaultDomain(), ["user"] = "admin" })["ErrorCode"]);
        }

        [Fact]
        public void Purging_the_domain_cache_forgets_a_deleted_domain_login()
        {
            string admin = SignIn("admin", AdminPassword);
            // A random eight-character suffix keeps the login unique across runs.
            string login = GetDomainSpecificCode(Guid.NewGuid().ToString("N").Substring(0, 8));
            var byLogin = new JObject { ["login"] = login };
            Call("administration/CreateDomainLogin", admin, new JObject { ["domain"] = GetDefaultDomain(), ["login"] = login, ["loginType"] = 0 });
            Assert.Equal(GetDefaultDomain(), (string)Call("domain/GetDomainByLogin", admin, byLogin)["Result"]["Code"]);

            Call("administration/DeleteDomainLogin", admin, new JObject { ["domain"] = GetDefaultDomain(), ["login"] = login });
            // The lookup still succeeds after deletion, so it is served from the domain cache;
            // only the purge below makes it fail.
            Assert.Equal(GetDefaultDomain(), (string)Call("domain/GetDomainByLogin", admin, byLogin)["Result"]["Code"]);

            // This endpoint lies outside "security/". It takes the token in the JSON body, and an
            // error status makes Post throw.
            Post("cache/PurgeDomainCache", "application/json", new JObject { ["Token"] = admin, ["Domain"] = GetDefaultDomain() }.ToString());
            Assert.Equal(500, (int)Call("domain/GetDomainByLogin", admin, byLogin)["ErrorCode"]);
        }

        [Fact]
        public void A_command_is_executed_with_the_parameters_of_its_request()
        {
            string token = SignIn("admin", AdminPassword);
            string body = new JObject
            {
                ["Parameters"] = new JArray(new JObject { ["Name"] = "country", ["Type"] = new JObject { ["SystemType"] = "btype_text" }, ["Value"] = "ES" })
            }.ToString();

            // The domain and command name are part of the path, while the token goes in the query
            // string, URL-encoded.
            JObject result = JObject.Parse(Post("quavabex/execute/" + GetDefaultDomain() + "/CustomerCount?token=" + HttpUtility.UrlEncode(token), "application/json", body));

            Assert.Equal(3, (int)result["Items"][0]["Value"]);
        }

        [Fact]
        public void A_bad_token_and_an_empty_domain_are_answered_with_their_errors()
        {
            // An unknown token still gets a readable body, because Post does not throw on
            // "security/" paths.
            JObject badToken = Call("administration/GetUser", "Sid=unknown", new JObject { ["domain"] = GetDefaultDomain(), ["user"] = "admin" });
            Assert.Equal(500, (int)badToken["ErrorCode"]);

            // Posted directly, because SignIn would fail its own assertion on the error body.
            JObject wrongPassword = JObject.Parse(Post("security/signin", "application/x-www-form-urlencoded", "login=admin&password=wrong"));
            Assert.Equal("Wrong login or password.", (string)wrongPassword["ErrorMessage"]);

            // Outside "security/", an error status throws HttpRequestException carrying the
            // response text, so the server's message can be checked.
            var exception = Assert.Throws<HttpRequestException>(() =>
                Post("cache/PurgeDomainCache", "application/json", new JObject { ["Token"] = SignIn("admin", AdminPassword), ["Domain"] = "" }.ToString()));
            Assert.Contains("Domain can't be null", exception.Message);
        }

        /// <summary>
        /// A successful sign-in returns the bare token, while an error returns a JSON object
        /// starting with "{", which the assertion reports.
        /// </summary>
        private string SignIn(string login, string password)
        {
            // The credentials are sent without URL encoding, so they must not contain '&', '=' or
            // '+'.
            string token = Post("security/signin", "application/x-www-form-urlencoded", "login=" + login + "&password=" + password);
            Assert.False(token.StartsWith("{"), token);
            return token;
        }

        private JObject Call(string path, string token, JObject arguments)
        {
            // A null argument object is sent as an empty body.
            return JObject.Parse(Post("security/" + path + "?token=" + HttpUtility.UrlEncode(token), "application/json", arguments == null ? string.Empty : arguments.ToString()));
        }

        private string Post(string path, string contentType, string body)
        {
            HttpResponseMessage response = Http.PostAsync(baseAddress + "/" + path, new StringContent(body, Encoding.UTF8, contentType)).Result;
            string text = response.Content.ReadAsStringAsync().Result;
            // Responses under "security/" are returned even with an error status, so callers can
            // read ErrorCode from the JSON.
            if (!response.IsSuccessStatusCode && !path.StartsWith("security/"))
            {
                throw new HttpRequestException(text);
            }

            return text;
        }
    }
}
