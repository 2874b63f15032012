namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// An ACL entry: the access of a subject to an object under a permission.
    /// </summary>
    public class ACLInfo
    {
        /// <summary>
        /// Subject, object and permission identify an entry, and the ACL exceptions print them in
        /// that order.
        /// </summary>
        public string AccessSubject { get; set; }

        public string AccessObject { get; set; }

        public string Permission { get; set; }

        public AccessType AccessType { get; set; }
    }
}
