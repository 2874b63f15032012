namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The criteria, page and order of a search for roles.
    /// </summary>
    public class SearchRolesInfo
    {
        public string Name { get; set; }

        public string Environment { get; set; }

        public string Description { get; set; }

        public int First { get; set; }

        public int Limit { get; set; }

        /// <summary>
        /// Direction and Order are free strings, and no allowed values are enforced in this class.
        /// </summary>
        public string Direction { get; set; }

        public string Order { get; set; }
    }
}
