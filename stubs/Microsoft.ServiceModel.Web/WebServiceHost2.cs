// Stand-in for WebServiceHost2 of the WCF REST Starter Kit (Microsoft.ServiceModel.Web), which no registry serves:
// a WebServiceHost that applies MaxMessageSize to the web endpoints it opens.
using System;
using System.ServiceModel;
using System.ServiceModel.Description;
using System.ServiceModel.Web;

namespace Microsoft.ServiceModel.Web
{
    public class WebServiceHost2 : WebServiceHost
    {
        public WebServiceHost2(Type serviceType, bool dummy, params Uri[] baseAddresses)
            : base(serviceType, baseAddresses)
        {
            MaxMessageSize = int.MaxValue;
        }

        public long MaxMessageSize { get; set; }

        protected override void OnOpening()
        {
            base.OnOpening();
            int size = (int)Math.Min(MaxMessageSize, int.MaxValue);
            foreach (ServiceEndpoint endpoint in Description.Endpoints)
            {
                WebHttpBinding binding = endpoint.Binding as WebHttpBinding;
                if (binding == null)
                    continue;
                binding.MaxReceivedMessageSize = MaxMessageSize;
                binding.MaxBufferSize = size;
                binding.MaxBufferPoolSize = MaxMessageSize;
                binding.ReaderQuotas.MaxStringContentLength = size;
                binding.ReaderQuotas.MaxArrayLength = size;
            }
        }
    }
}
