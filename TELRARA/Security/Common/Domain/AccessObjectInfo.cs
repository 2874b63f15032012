/*
 * Data holder for an access object: its codes, name, type and audit fields.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// An access object of the authorization.
    /// </summary>
    public class AccessObjectInfo
    {
        public string Code { get; set; }

        /// <summary>
        /// Carries a LocalCode beside Code, as AccessSubjectInfo, RoleInfo and PermissionInfo do.
        /// </summary>
        public string LocalCode { get; set; }

        public string Name { get; set; }

        public string AccessObjectType { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
