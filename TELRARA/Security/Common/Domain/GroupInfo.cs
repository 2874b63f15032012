/*
 * Data holder for a group of users with its access subject id, source and audit fields.
 */
using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A group of users of a domain.
    /// </summary>
    public class GroupInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        public string Description { get; set; }

        public string AccessSubjectId { get; set; }

        public string Profile { get; set; }

        public Source Source { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        public string ModifiedBy { get; set; }

        public DateTime? ModifiedDate { get; set; }

        /// <summary>
        /// Text forms of the dates sit beside the nullable DateTime values, and nothing here keeps
        /// the two in step.
        /// </summary>
        public string CreatedDateText { get; set; }

        public string ModifiedDateText { get; set; }
    }
}
