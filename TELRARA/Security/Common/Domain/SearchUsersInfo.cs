/*
 * Holds user-search criteria, paging and sort settings as settable properties, with no logic of
 * its own.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The criteria, page and order of a search for users.
    /// </summary>
    public class SearchUsersInfo
    {
        public string Login { get; set; }

        public string Status { get; set; }

        public string Name { get; set; }

        public string Group { get; set; }

        public string Role { get; set; }

        public string Email { get; set; }

        /// <summary>
        /// Nullable, so either end of the birth-date range may stay unset.
        /// </summary>
        public DateTime? DateOfBirthFrom { get; set; }

        public DateTime? DateOfBirthTo { get; set; }

        public string Phone { get; set; }

        public string Skype { get; set; }

        public long? Country { get; set; }

        public string Street { get; set; }

        public string City { get; set; }

        public string State { get; set; }

        public string Zip { get; set; }

        /// <summary>
        /// Defaults to 0 when unset; no range check is applied here.
        /// </summary>
        public int First { get; set; }

        public int Limit { get; set; }

        /// <summary>
        /// Free text; nothing here restricts its values.
        /// </summary>
        public string Direction { get; set; }

        public string Order { get; set; }
    }
}
