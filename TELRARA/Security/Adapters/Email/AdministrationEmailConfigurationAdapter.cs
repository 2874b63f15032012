/*
 * Holds a fixed set of SMTP settings. The host, port, SSL flag, user name and password are set
 * once in the constructor and can only be read afterwards through get-only properties, so an
 * instance cannot change after it is built.
 */
using TELRARA.Security.Common.Adapters.Interfaces;

namespace TELRARA.Security.Adapters.Email
{
    public class AdministrationEmailConfigurationAdapter : IAdministrationEmailConfigurationAdapter
    {
        #region private members
        /// <summary>
        /// No field is validated, so a null host, null credentials or any port number are stored as
        /// given and returned unchanged by the properties.
        /// </summary>
        private string _smtpHost;
        private int _smtpPort;
        private bool _useSSL;
        private string _smtpUsername;
        private string _smtpPassword;
        #endregion

        #region constructors
        public AdministrationEmailConfigurationAdapter(string smtpHost, int smtpPort, bool useSSL, string smtpUsername, string smtpPassword)
        {
            _smtpHost = smtpHost;
            _smtpPort = smtpPort;
            _useSSL = useSSL;
            _smtpUsername = smtpUsername;
            _smtpPassword = smtpPassword;
        }
        #endregion

        #region public properties
        public string SmtpHost
        {
            get { return _smtpHost; }
        }

        public int SmtpPort
        {
            get { return _smtpPort; }
        }

        public bool UseSSL
        {
            get { return _useSSL; }
        }

        public string SmtpUsername
        {
            get { return _smtpUsername; }
        }

        public string SmtpPassword
        {
            get { return _smtpPassword; }
        }
        #endregion
    }
}
