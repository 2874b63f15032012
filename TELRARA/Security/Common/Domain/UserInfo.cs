/*
 * Holds a user's identity, source, status and audit stamps as settable properties, with no logic
 * of its own.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A user of a domain.
    /// </summary>
    public class UserInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Login { get; set; }

        public string AccessSubjectId { get; set; }

        public string Profile { get; set; }

        public string FirstName { get; set; }

        public string LastName { get; set; }

        /// <summary>
        /// Source and Status are enums, so unset values default to Braverex and Disabled, the
        /// members numbered 0.
        /// </summary>
        public Source Source { get; set; }

        public Status Status { get; set; }

        public bool IsSystem { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
