using System;

namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A session of an access subject.
    /// </summary>
    public class SessionInfo
    {
        public string AccessSubjectId { get; set; }

        public string CreatedBy { get; set; }

        public DateTime? CreatedDate { get; set; }

        /// <summary>
        /// A non-nullable TimeSpan, so an unset period is TimeSpan.Zero.
        /// </summary>
        public TimeSpan ExpirationPeriod { get; set; }
    }
}
