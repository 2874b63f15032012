// Stand-in for the TELRARA Messaging platform service (TELRARA.Messaging.Common), which this program calls and does not contain.
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Messaging.Common.Domain;

namespace TELRARA.Messaging.Common.Services
{
    /// <summary>
    /// Sends messages to the domains.
    /// </summary>
    public interface IMessagingService
    {
        void SendMessage(string domain, SendMessageRequest request);
    }

    /// <summary>
    /// Creates messaging services.
    /// </summary>
    public interface IMessagingServiceProvider
    {
        IMessagingService CreateMessagingService(IConfigurationAdapter configurationAdapter);
    }
}
