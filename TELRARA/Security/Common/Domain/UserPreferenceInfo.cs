using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The preferences (locale, language, time zone) of a user.
    /// </summary>
    public class UserPreferenceInfo
    {
        /// <summary>
        /// Each setting is a nullable numeric id paired with its title.
        /// </summary>
        public long? Locale { get; set; }

        public string LocaleCode { get; set; }

        public string LocaleTitle { get; set; }

        public long? Language { get; set; }

        public string LanguageTitle { get; set; }

        public long? Timezone { get; set; }

        public string TimezoneTitle { get; set; }
    }
}
