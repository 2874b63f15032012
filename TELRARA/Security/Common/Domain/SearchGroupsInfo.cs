namespace TELRARA.Security.Common.Domain
{
    /// <summary>
    /// The criteria, page and order of a search for groups.
    /// </summary>
    public class SearchGroupsInfo
    {
        public string Name { get; set; }

        public string Description { get; set; }

        /// <summary>
        /// First and Limit page the result, and both are 0 unless set.
        /// </summary>
        public int First { get; set; }

        public int Limit { get; set; }

        public string Direction { get; set; }

        public string Order { get; set; }
    }
}
