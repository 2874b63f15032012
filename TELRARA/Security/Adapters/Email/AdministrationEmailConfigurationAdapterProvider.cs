/*
 * Keeps SMTP settings in settable properties and turns them into read-only
 * AdministrationEmailConfigurationAdapter instances whenever CreateAdapter is called.
 */
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.Email
{
    public class AdministrationEmailConfigurationAdapterProvider : IAdministrationEmailConfigurationAdapterProvider
    {
        #region public properties
        public string SmtpHost { get; set; }
        public int SmtpPort { get; set; }
        public bool UseSSL { get; set; }
        public string SmtpUsername { get; set; }
        public string SmtpPassword { get; set; }
        #endregion

        #region constructors
        public AdministrationEmailConfigurationAdapterProvider(string smtpHost, int smtpPort, bool useSSL, string smtpUsername, string smtpPassword)
        {
            SmtpHost = smtpHost;
            SmtpPort = smtpPort;
            UseSSL = useSSL;
            SmtpUsername = smtpUsername;
            SmtpPassword = smtpPassword;
        }
        #endregion

        #region public methods
        /// <summary>
        /// Each call captures the property values current at that moment. Changing SmtpHost or
        /// SmtpPort afterwards therefore affects only adapters created later, not ones already
        /// returned.
        /// </summary>
        public IAdministrationEmailConfigurationAdapter CreateAdapter()
        {
            return new AdministrationEmailConfigurationAdapter(SmtpHost, SmtpPort, UseSSL, SmtpUsername, SmtpPassword);
        }
        #endregion
    }
}
