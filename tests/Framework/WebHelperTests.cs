/*
 * Tests WebHelper against an in-process HttpListener on a free loopback port opened per test
 * instance and closed in Dispose. Each test registers a one-shot reply with Answer before making
 * its blocking request. It awaits the returned task afterwards, so an exception thrown on the
 * server side fails the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using TELRARA.Framework.Util;
using Xunit;

namespace TELRARA.Tests.Framework
{
    public class WebHelperTests : IDisposable
    {
        private readonly HttpListener listener = new HttpListener();
        private readonly string url;

        public WebHelperTests()
        {
            // Binding to port 0 lets the system choose a free port. The probe is stopped so the
            // HttpListener can take that port.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
            probe.Stop();
            // The prefix ends with "/", which HttpListener requires of every prefix.
            listener.Prefixes.Add(url);
            listener.Start();
        }

        public void Dispose()
        {
            listener.Close();
        }

        // Answers the next request with the text that reply makes of it.
        private Task Answer(Func<HttpListenerRequest, string> reply)
        {
            // Each call accepts exactly one request, so a test that makes a second request must
            // call Answer again.
            return listener.GetContextAsync().ContinueWith(t =>
            {
                var bytes = Encoding.UTF8.GetBytes(reply(t.Result.Request));
                // The charset in the content type is what lets the client decode the Cyrillic
                // reply correctly.
                t.Result.Response.ContentType = "text/plain; charset=utf-8";
                t.Result.Response.OutputStream.Write(bytes, 0, bytes.Length);
                t.Result.Response.Close();
            });
        }

        [Fact]
        public async Task Get_returns_the_body_decoded_with_the_charset_of_the_response()
        {
            var served = Answer(request => request.HttpMethod + " привет " + request.QueryString["q"]);
            string contentType;

            var body = WebHelper.GetWebResponseAsString(url + "?q=1", out contentType);

            await served;
            Assert.Equal("GET привет 1", body);
            Assert.StartsWith("text/plain", contentType);
        }

        [Fact]
        public async Task Post_sends_the_parameters_as_a_form_query_string_that_parses_back()
        {
            string received = null;
            var served = Answer(request =>
            {
                received = request.HttpMethod + " " + request.ContentType;
                using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
                {
                    return reader.ReadToEnd();
                }
            });
            // The values contain a space, '&', '=' and a non-ASCII letter, so the form encoding
            // must escape them for the body to parse back into the same dictionary.
            var sent = new Dictionary<string, string> { { "name", "a b&c=d" }, { "city", "Zürich" } };
            string contentType;

            var echoed = WebHelper.GetWebResponsePostAsString(url, sent, out contentType);

            await served;
            Assert.Equal("POST application/x-www-form-urlencoded", received);
            // The server echoed the raw body, so parsing it here checks exactly what was sent.
            Assert.Equal(sent, WebHelper.ParseQueryStringToDictionary(echoed));
            // A StreamReader without an encoding reads UTF-8, which suits the ASCII body "a=1".
            served = Answer(request => request.HttpMethod + " " + new StreamReader(request.InputStream).ReadToEnd());
            Assert.Equal("PUT a=1", WebHelper.SendRequest(url, "PUT", "a=1", null, Encoding.UTF8, out contentType));
            await served;
        }
    }
}
