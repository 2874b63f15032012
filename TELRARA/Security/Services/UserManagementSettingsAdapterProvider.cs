/*
 * Builds settings adapters from values fixed once at construction. The constructor checks the
 * eleven string arguments with ValidationHelper before storing any of them, then keeps all
 * thirteen values in private properties. Create checks its configuration adapter argument and
 * returns a new UserManagementSettingsAdapter carrying the stored values, so every call yields a
 * separate instance with identical contents. The two TimeSpan values are value types and are
 * stored without any check.
 */
using System;
using TELRARA.Framework.Service.Adapters.Interfaces;
using TELRARA.Security.Common.Services;
using TELRARA.Framework.Util;

namespace TELRARA.Security.Services
{
    /// <summary>
    /// Implements the provider interface from the Security common services namespace.
    /// </summary>
    public class UserManagementSettingsAdapterProvider : IUserManagementSettingsAdapterProvider
    {       

        /// <summary>
        /// Private auto-properties with private setters; only the constructor assigns them, so
        /// Create always sees the values from construction.
        /// </summary>
        private TimeSpan MinTimePeriodBetweenRepairPasswordRequests { get; set; }
        private TimeSpan RepairPasswordRequestLifetime { get; set; }
        private string RepairPasswordEmailPatternFile { get; set; }
        private string RepairPasswordUrlPattern { get; set; }
        private string RepairPasswordAppUrl { get; set; }
        private string RepairPasswordEmailSubject { get; set; }
        private string RepairPasswordEmailFrom { get; set; }
        private string ForgotLoginNameEmailPattern { get; set; }
        private string ForgotLoginNameEmailSubject { get; set; }
        private string ForgotLoginNameEmailFrom { get; set; }
        private string ResetPasswordEmailPatternFile { get; set; }
        private string ResetPasswordEmailSubject { get; set; }
        private string ResetPasswordEmailFrom { get; set; }


        public UserManagementSettingsAdapterProvider(TimeSpan minTimePeriodBetweenRepairPasswordRequests, TimeSpan repairPasswordRequestLifetime, string repairPasswordEmailPatternFile, string repairPasswordUrlPattern, string repairPasswordAppUrl, string repairPasswordEmailSubject, string repairPasswordEmailFrom, string forgotLoginNameEmailPattern, string forgotLoginNameEmailSubject, string forgotLoginNameEmailFrom, string resetPasswordEmailPatternFile, string resetPasswordEmailSubject, string resetPasswordEmailFrom)
        {
            // All eleven checks run before the first assignment below, so this order matters:
            // moving an assignment above a check would store a value before it is checked.
            ValidationHelper.ValidateNotNullString(repairPasswordEmailPatternFile, "repairPasswordEmailPatternFile");
            ValidationHelper.ValidateNotNullString(repairPasswordUrlPattern, "repairPasswordUrlPattern");
            ValidationHelper.ValidateNotNullString(repairPasswordAppUrl, "repairPasswordAppUrl");
            ValidationHelper.ValidateNotNullString(repairPasswordEmailSubject, "repairPasswordEmailSubject");
            ValidationHelper.ValidateNotNullString(repairPasswordEmailFrom, "repairPasswordEmailFrom");
            ValidationHelper.ValidateNotNullString(forgotLoginNameEmailPattern, "forgotLoginNameEmailPattern");
            ValidationHelper.ValidateNotNullString(forgotLoginNameEmailSubject, "forgotLoginNameEmailSubject");
            ValidationHelper.ValidateNotNullString(forgotLoginNameEmailFrom, "forgotLoginNameEmailFrom");
            ValidationHelper.ValidateNotNullString(resetPasswordEmailPatternFile, "resetPasswordEmailPatternFile");
            ValidationHelper.ValidateNotNullString(resetPasswordEmailSubject, "resetPasswordEmailSubject");
            ValidationHelper.ValidateNotNullString(resetPasswordEmailFrom, "resetPasswordEmailFrom");

            // The TimeSpan arguments were not checked above, so zero or negative spans reach the
            // adapter as given.
            MinTimePeriodBetweenRepairPasswordRequests = minTimePeriodBetweenRepairPasswordRequests;
            RepairPasswordRequestLifetime = repairPasswordRequestLifetime;
            RepairPasswordEmailPatternFile = repairPasswordEmailPatternFile;
            RepairPasswordUrlPattern = repairPasswordUrlPattern;
            RepairPasswordAppUrl = repairPasswordAppUrl;
            RepairPasswordEmailSubject = repairPasswordEmailSubject;
            RepairPasswordEmailFrom = repairPasswordEmailFrom;
            ForgotLoginNameEmailPattern = forgotLoginNameEmailPattern;
            ForgotLoginNameEmailSubject = forgotLoginNameEmailSubject;
            ForgotLoginNameEmailFrom = forgotLoginNameEmailFrom;
            ResetPasswordEmailPatternFile = resetPasswordEmailPatternFile;
            ResetPasswordEmailSubject = resetPasswordEmailSubject;
            ResetPasswordEmailFrom = resetPasswordEmailFrom;

        }
        /// <summary>
        /// Each call allocates a new adapter, so callers that compare instances by reference will
        /// see a different object every time.
        /// </summary>
        public IUserManagementSettingsAdapter Create(IConfigurationAdapter configurationAdapter)
        {
            // Checked before the adapter is built.
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "configurationAdapter");
            
            // Arguments follow the adapter constructor's parameter order exactly; since most are
            // strings, a reordering here would still compile and pair values with the wrong
            // properties.
            return new UserManagementSettingsAdapter(MinTimePeriodBetweenRepairPasswordRequests, RepairPasswordRequestLifetime, RepairPasswordEmailPatternFile, RepairPasswordUrlPattern, RepairPasswordAppUrl, RepairPasswordEmailSubject, RepairPasswordEmailFrom, ForgotLoginNameEmailPattern, ForgotLoginNameEmailSubject, ForgotLoginNameEmailFrom, ResetPasswordEmailPatternFile, ResetPasswordEmailSubject, ResetPasswordEmailFrom);
        }
    }
}
