using System;
using TELRARA.Framework.Service.Adapters.Interfaces;

namespace TELRARA.Security.Common.Services
{
    /// <summary>
    /// Settings of the user management: password repair, forgotten login name and password reset mails.
    /// </summary>
    public interface IUserManagementSettingsAdapter
    {
        /// <summary>
        /// Both settings are TimeSpans: the least time allowed between two repair requests, and how
        /// long one request stays valid.
        /// </summary>
        TimeSpan MinTimePeriodBetweenRepairPasswordRequests { get; }

        TimeSpan RepairPasswordRequestLifetime { get; }

        string RepairPasswordEmailPatternFile { get; }

        string RepairPasswordUrlPattern { get; }

        string RepairPasswordAppUrl { get; }

        string RepairPasswordEmailSubject { get; }

        string RepairPasswordEmailFrom { get; }

        string ForgotLoginNameEmailPattern { get; }

        string ForgotLoginNameEmailSubject { get; }

        string ForgotLoginNameEmailFrom { get; }

        string ResetPasswordEmailPatternFile { get; }

        string ResetPasswordEmailSubject { get; }

        string ResetPasswordEmailFrom { get; }
    }

    /// <summary>
    /// Creates user management settings adapters.
    /// </summary>
    public interface IUserManagementSettingsAdapterProvider
    {
        /// <summary>
        /// Built from a configuration adapter, like the other service providers.
        /// </summary>
        IUserManagementSettingsAdapter Create(IConfigurationAdapter configurationAdapter);
    }
}
