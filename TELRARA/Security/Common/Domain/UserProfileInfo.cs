/*
 * Holds a user's personal, contact, address and regional data as settable properties with no logic
 * of its own; Country, Locale, Language and Timezone are nullable numbers, each beside a separate
 * title string.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The profile (personal data) of a user.
    /// </summary>
    public class UserProfileInfo
    {
        public string Code { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        public string Email { get; set; }

        public string Fax { get; set; }

        public string Phone { get; set; }

        public string CellPhone { get; set; }

        /// <summary>
        /// Nullable; BirthdayText is a separate string, and nothing here keeps the two in step.
        /// </summary>
        public DateTime? Birthday { get; set; }

        public string BirthdayText { get; set; }

        public string Title { get; set; }

        public string Position { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        public long? Country { get; set; }

        public string CountryTitle { get; set; }

        public long? Locale { get; set; }

        public string LocaleTitle { get; set; }

        public long? Language { get; set; }

        public string LanguageTitle { get; set; }

        public long? Timezone { get; set; }

        /// <summary>
        /// Title for Timezone, named ZoneTitle rather than following the other title names.
        /// </summary>
        public string ZoneTitle { get; set; }

        public string SkypeId { get; set; }

        public string CustomUserId { get; set; }

        public string Supervisor { get; set; }

        public string Photo { get; set; }
    }
}
