namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// A pool of a domain.
    /// </summary>
    public class PoolInfo
    {
        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Named AccessSubject, not AccessSubjectId as on users, groups and roles.
        /// </summary>
        public string AccessSubject { get; set; }
    }
}
