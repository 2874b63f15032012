using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// An access subject (user, group, role or pool) of the authorization.
    /// </summary>
    public class AccessSubjectInfo
    {
        public string Code { get; set; }

        public string LocalCode { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// A free-form string rather than an enum, so no set of type values is enforced here.
        /// </summary>
        public string Type { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
