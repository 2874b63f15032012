using System.Web.Util;
using Xunit;
using Xunit.Abstractions;
using Xunit.Sdk;

[assembly: TestFramework("TELRARA.Tests.Quavabex.TestStartup", "TELRARA.Tests")]

namespace TELRARA.Tests.Quavabex
{
    /// <summary>
    /// Runs before any test of the assembly. The QUAVABEX code URL-encodes tokens with System.Web's HttpUtility; under Mono
    /// the first such call reads the httpRuntime section through WebConfigurationManager, which puts the web configuration
    /// system in place of the application's: ConfigurationManager then no longer sees App.config (appSettings, spring)
    /// for the rest of the process. An encoder set beforehand spares that read. The host does the same at its start.
    /// </summary>
    public class TestStartup : XunitTestFramework
    {
        public TestStartup(IMessageSink messageSink)
            : base(messageSink)
        {
            // The test framework is built before any test runs, so the encoder is in place before
            // the first HttpUtility call.
            HttpEncoder.Current = new HttpEncoder();
        }
    }
}
