namespace TELRARA.Security.Common.Adapters.Interfaces
{
    /// <summary>
    /// The mail server settings of the administration.
    /// </summary>
    public interface IAdministrationEmailConfigurationAdapter
    {
        string SmtpHost { get; }

        int SmtpPort { get; }

        /// <summary>
        /// The SSL choice is separate from SmtpPort, so the port number alone does not decide
        /// whether the connection uses SSL.
        /// </summary>
        bool UseSSL { get; }

        string SmtpUsername { get; }

        string SmtpPassword { get; }
    }

    /// <summary>
    /// Creates administration email configuration adapters.
    /// </summary>
    public interface IAdministrationEmailConfigurationAdapterProvider
    {
        IAdministrationEmailConfigurationAdapter CreateAdapter();
    }
}
