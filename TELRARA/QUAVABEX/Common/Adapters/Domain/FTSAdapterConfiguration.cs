/*
 * Holds settings for querying a full-text search service: a query URL template with @QUERY@,
 * @START@ and @ROWS@ markers, two row counts, and XPath expressions into the XML response.
 */
namespace TELRARA.QUAVABEX.Common.Adapters.Domain
{
    public class FTSAdapterConfiguration
    {
        #region Properties

        private int rowsField;
        public int Rows { get { return rowsField; } set { rowsField = value; } }

        private string selectQueryField;
        public string SelectQuery { get { return selectQueryField; } set { selectQueryField = value; } }

        private int maxRowsField;
        public int MaxRows { get { return maxRowsField; } set { maxRowsField = value; } }

        private string numFoundXPathField;
        public string NumFoundXPath { get { return numFoundXPathField; } set { numFoundXPathField = value; } }

        private string docIdXpathField;
        public string DocIdXpath { get { return docIdXpathField; } set { docIdXpathField = value; } }

        #endregion Properties

        #region Constructors

        /// <summary>
        /// The defaults aim the template at a local search server and set Rows to 1000 and MaxRows
        /// to 10000. The hit total is read from the result element's numFound attribute, and each
        /// id from a doc's str element named id.
        /// </summary>
        public FTSAdapterConfiguration()
        {
            DocIdXpath = "/response/result/doc/str[@name=\"id\"]";
            MaxRows = 10000;
            NumFoundXPath = "/response/result/@numFound";
            Rows = 1000;
            SelectQuery = "http://localhost:8983/solr/select/?q=@QUERY@&version=2.2&start=@START@&rows=@ROWS@&indent=on";
        }

        #endregion Constructors
    }
}
