namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// An ACL entry with the type of its access subject.
    /// </summary>
    public class ACLWithAccessSubjectTypeInfo : ACLInfo
    {
        /// <summary>
        /// Carries the subject's type alongside the entry, which the base ACLInfo lacks.
        /// </summary>
        public string AccessSubjectType { get; set; }
    }
}
