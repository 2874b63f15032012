/*
 * Data holder for a domain with its code, name, profile and audit fields; IDomainAdapter reads and
 * creates it and looks it up by login.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A domain (tenant) of the security services.
    /// </summary>
    public class DomainInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Profile { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }
    }
}
