using TELRARA.Framework.Security;
using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Messaging adapter: sends the messages of the administration service.
    /// </summary>
    public interface IMessagingAdapter
    {
        /// <summary>
        /// This returns nothing, so the caller gets no outcome of the synchronization from this
        /// call.
        /// </summary>
        void SendSyncronizeActiveDirectory(SecurityToken token, string domain);
    }

    /// <summary>
    /// Creates messaging adapters.
    /// </summary>
    public interface IMessagingAdapterProvider
    {
        IMessagingAdapter CreateMessagingAdapter(IConfigurationAdapter configurationAdapter);
    }
}
