using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Domain;

namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// Sends the mails of the administration.
    /// </summary>
    public interface IAdministrationEmailAdapter
    {
        /// <summary>
        /// The server settings are passed on each call rather than held by the adapter, so one
        /// adapter can send through different servers.
        /// </summary>
        void SendMail(AdministrationEmailServerConfiguration configuration, TELRARA.Framework.Email.Domain.Email message);
    }

    /// <summary>
    /// Creates administration email adapters.
    /// </summary>
    public interface IAdministrationEmailAdapterProvider
    {
        /// <summary>
        /// The provider takes a configuration adapter, unlike the mail server settings provider,
        /// which takes nothing.
        /// </summary>
        IAdministrationEmailAdapter CreateAdministrationEmailAdapter(IConfigurationAdapter configurationAdapter);
    }
}
