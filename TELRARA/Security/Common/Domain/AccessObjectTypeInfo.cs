/*
 * Data holder for a type of access objects, with a code, a name and audit fields; AccessObjectInfo
 * and PermissionInfo refer to a type by a string.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A type of access objects.
    /// </summary>
    public class AccessObjectTypeInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
