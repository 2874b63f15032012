using System;
using System.Collections.Generic;
using System.Configuration;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;
using System.Threading;
using System.Web.Util;

using TELRARA.Framework.Service.CacheManager;
using TELRARA.Framework.Service.Services;
using TELRARA.Framework.Spring;
using TELRARA.Host.Services;

namespace TELRARA.Host
{
    /// <summary>
    /// The program's start: opens each hosted service under the base address of the settings and serves until stopped.
    /// </summary>
    public static class Program
    {
        public static void Main(string[] args)
        {
            string baseAddress = args.Length > 0 ? args[0] : ConfigurationManager.AppSettings["BaseAddress"];
            IList<ServiceHost> hosts = Start(baseAddress);
            Console.WriteLine("TELRARA serving at {0}", baseAddress);
            Thread.Sleep(Timeout.Infinite);
        }

        public static IList<ServiceHost> Start(string baseAddress)
        {
            // Under Mono, System.Web's first URL encoding reads its httpRuntime section through the web configuration
            // system, which then takes the place of the program's own (settings, spring): an encoder set beforehand spares it.
            HttpEncoder.Current = new HttpEncoder();
            SpringApplicationContext.Initialize();

            var factory = new HostFactory();
            var hosts = new List<ServiceHost>
            {
                factory.Open(typeof(SecurityWebService), typeof(ISecurityWebService), new Uri(baseAddress + "/security"), true),
                factory.Open(typeof(QuavabexWebService), typeof(IQuavabexWebService), new Uri(baseAddress + "/quavabex"), true),
                factory.Open(typeof(CacheManagerService), typeof(ICacheManager), new Uri(baseAddress + "/cache"), false),
            };
            return hosts;
        }

        private class HostFactory : RestWebServiceHostFactory
        {
            public ServiceHost Open(Type serviceType, Type contractType, Uri address, bool rawBody)
            {
                ServiceHost host = CreateServiceHost(serviceType, new[] { address });
                var binding = new WebHttpBinding { ContentTypeMapper = rawBody ? new RawContentTypeMapper() : null };
                host.AddServiceEndpoint(contractType, binding, string.Empty).Behaviors.Add(new JsonWebHttpBehavior());
                host.Open();
                return host;
            }
        }
    }
}
