/*
 * Holds the user-management settings for password-repair, forgotten-login-name and password-reset
 * mails as one unchangeable object. The constructor copies thirteen values into private fields,
 * and each property only returns its field. Nothing in the class assigns a field outside the
 * constructor, so a built instance keeps its values for its whole life. The class does no checking
 * of its own, so any null or empty string passed in comes back unchanged from the matching
 * property; in this document the checks happen earlier, in the provider that calls the
 * constructor.
 */
using System;

namespace TELRARA.Security.Services
{
    /// <summary>
    /// Implements the settings interface from the Common services namespace, and every member it
    /// exposes is a read-only getter.
    /// </summary>
    public class UserManagementSettingsAdapter : Common.Services.IUserManagementSettingsAdapter
    {
        /// <summary>
        /// Two time spans come first, then eleven strings, the same order the constructor takes
        /// them in.
        /// </summary>
        private TimeSpan _minTimePeriodBetweenRepairPasswordRequests;
        private TimeSpan _repairPasswordRequestLifetime;
        private string _repairPasswordEmailPatternFile;
        private string _repairPasswordUrlPattern;
        private string _repairPasswordAppUrl;
        private string _repairPasswordEmailSubject;
        private string _repairPasswordEmailFrom;
        private string _forgotLoginNameEmailPattern;
        private string _forgotLoginNameEmailSubject;
        private string _forgotLoginNameEmailFrom;
        private string _resetPasswordEmailPatternFile;
        private string _resetPasswordEmailSubject;
        private string _resetPasswordEmailFrom;

       

        /// <summary>
        /// Parameters are positional and eleven of them are strings, so swapping two string
        /// arguments still compiles and silently pairs a value with the wrong property; the
        /// provider passes them in exactly this order.
        /// </summary>
        public UserManagementSettingsAdapter(TimeSpan minTimePeriodBetweenRepairPasswordRequests, TimeSpan repairPasswordRequestLifetime, string repairPasswordEmailPatternFile, string repairPasswordUrlPattern, string repairPasswordAppUrl, string repairPasswordEmailSubject, string repairPasswordEmailFrom, string forgotLoginNameEmailPattern, string forgotLoginNameEmailSubject, string forgotLoginNameEmailFrom, string resetPasswordEmailPatternFile, string resetPasswordEmailSubject, string resetPasswordEmailFrom)
        {
            _minTimePeriodBetweenRepairPasswordRequests = minTimePeriodBetweenRepairPasswordRequests;
            _repairPasswordRequestLifetime = repairPasswordRequestLifetime;
            _repairPasswordEmailPatternFile = repairPasswordEmailPatternFile;
            _repairPasswordUrlPattern = repairPasswordUrlPattern;
            _repairPasswordAppUrl = repairPasswordAppUrl;
            _repairPasswordEmailSubject = repairPasswordEmailSubject;
            _repairPasswordEmailFrom = repairPasswordEmailFrom;
            _forgotLoginNameEmailPattern = forgotLoginNameEmailPattern;
            _forgotLoginNameEmailSubject = forgotLoginNameEmailSubject;
            _forgotLoginNameEmailFrom = forgotLoginNameEmailFrom;
            _resetPasswordEmailPatternFile = resetPasswordEmailPatternFile;
            _resetPasswordEmailSubject = resetPasswordEmailSubject;
            _resetPasswordEmailFrom = resetPasswordEmailFrom;
        }

        /// <summary>
        /// Returns the span given at construction; the class does not check it, so a zero or
        /// negative span passes through as given.
        /// </summary>
        public TimeSpan MinTimePeriodBetweenRepairPasswordRequests
        {
            get
            {
                return _minTimePeriodBetweenRepairPasswordRequests;
            }
        }

        public TimeSpan RepairPasswordRequestLifetime
        {
            get
            {
                return _repairPasswordRequestLifetime;
            }
        }

        public string RepairPasswordEmailPatternFile
        {
            get
            {
                return _repairPasswordEmailPatternFile;
            }
        }

        public string RepairPasswordUrlPattern
        {
            get
            {
                return _repairPasswordUrlPattern;
            }
        }

        public string RepairPasswordAppUrl
        {
            get
            {
                return _repairPasswordAppUrl;
            }
        }

        public string RepairPasswordEmailSubject
        {
            get
            {
                return _repairPasswordEmailSubject;
            }
        }

        public string RepairPasswordEmailFrom
        {
            get
            {
                return _repairPasswordEmailFrom;
            }
        }

        /// <summary>
        /// Unlike the repair and reset pattern values, this name has no File suffix; it is stored
        /// and returned in the same way as the others.
        /// </summary>
        public string ForgotLoginNameEmailPattern
        {
            get
            {
                return _forgotLoginNameEmailPattern;
            }
        }

        public string ForgotLoginNameEmailSubject
        {
            get
            {
                return _forgotLoginNameEmailSubject;
            }
        }

        public string ForgotLoginNameEmailFrom
        {
            get
            {
                return _forgotLoginNameEmailFrom;
            }
        }

        public string ResetPasswordEmailPatternFile
        {
            get
            {
                return _resetPasswordEmailPatternFile;  
            }
        }
        public string ResetPasswordEmailSubject
        {
            get
            {
                return _resetPasswordEmailSubject;
            }
        }
        public string ResetPasswordEmailFrom
        {
            get
            {
                return _resetPasswordEmailFrom;
            }
        }
    }

}
