/*
 * Data holder for a user together with the login type of its login, plus source, status and audit
 * fields.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A user with the login type of its login.
    /// </summary>
    public class AuthUserInfo2
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Login { get; set; }

        public string AccessSubjectId { get; set; }

        public string Profile { get; set; }

        public Source Source { get; set; }

        public Status Status { get; set; }

        /// <summary>
        /// Unlike AuthUserInfo, this class holds the login type directly rather than inside an
        /// AuthInfo.
        /// </summary>
        public LoginType LoginType { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
