/*
 * Runs a full-text search against an HTTP search endpoint one page at a time and records every
 * matching document id in a new session held by the store adapter. Search fills the configured URL
 * template with the escaped query and paging values, fetches and parses the XML reply, and reads
 * the total hit count from the first page only. Once that total is accepted, it creates the
 * session and passes each page's ids to the store adapter until the next start offset reaches the
 * total. The configuration and store adapter are set once in the constructor and shared by every
 * call.
 */
using System;
using System.Xml;
using System.Collections.Generic;

using TELRARA.Framework.Util;
using TELRARA.Framework.Service.Adapters.Interfaces;

using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Adapters.FTS
{
    internal class SolrFTSAdapter: IFTSAdapter
    {
        #region Properties

        internal FTSAdapterConfiguration Configuration { get; set; }
        internal IFTSStoreAdapter StoreAdapter { get; set; }

        #endregion

        #region Constructors

        public SolrFTSAdapter(FTSAdapterConfiguration configuration, IFTSStoreAdapter storeAdapter)
        {
            ValidationHelper.ValidateNotNullObject(configuration, "configuration");
            ValidationHelper.ValidateNotNullObject(storeAdapter, "storeAdapter");

            this.Configuration = configuration;
            this.StoreAdapter = storeAdapter;
        }

        #endregion

        #region IFTSAdapter members

        /// <summary>
        /// Returns false with sid left null when the first page reports zero hits, and throws when
        /// the total is above MaxRows; in both cases no session is created. Example: Rows 1000 and
        /// numFound 2500 issue requests at start 0, 1000 and 2000, and the loop ends when start
        /// becomes 3000.
        /// </summary>
        public bool Search(string q, out string sid)
        {
            ValidationHelper.ValidateNotNullString(q, "q");

            int currentStart = 0;
            int currentRows = Configuration.Rows;
            bool first = true;
            int allDocs = 0;

            sid = null;
            do
            {
                // build query
                string query = GetSearchQuery(q, currentStart, currentRows);

                // execute search
                XmlDocument doc = ExecuteSearch(query);

                // extract result info
                if (first)
                {
                    // The total is taken only from the first response, so results added to the
                    // index mid-loop do not extend the paging.
                    allDocs = ExtractNumFound(doc);
                    if (allDocs > Configuration.MaxRows)
                    {
                        throw new InvalidOperationException("Total number of rows exceeded maximum allowed.");
                    } 
                    else if (allDocs == 0)
                    {
                        return false;
                    }
                    sid = GenerateSid();
                    StoreAdapter.CreateSession(sid);

                    first = false;
                }
                // store search results in the session
                SaveSearchResults(sid, doc);

                // Advances by the configured page size rather than by the ids actually returned.
                currentStart += currentRows;
            } while (currentStart < allDocs);

            // Reached only after at least one page has been saved under a new session id.
            return (allDocs > 0);
        }

        #endregion

        #region Information extraction methods
        protected string GetSearchQuery(string q, int start, int rows)
        {
            ValidationHelper.ValidateNotNullString(q, "query");

            // The template already holds the server address from the provider; only the query text
            // is URI-escaped, while start and rows are inserted as plain integers.
            return Configuration.SelectQuery.Replace("@QUERY@", Uri.EscapeDataString(q)).Replace("@START@", start.ToString()).Replace("@ROWS@", rows.ToString());
        }

        protected XmlDocument ExecuteSearch(string query)
        {
            ValidationHelper.ValidateNotNullString(query, "query");
            string contentType;
            var content = WebHelper.GetWebResponseAsString(query, out contentType);

            XmlDocument response = new XmlDocument();
            // With no resolver, external DTDs and entities named in the response are not fetched
            // while loading.
            response.XmlResolver = null;
            response.LoadXml(content);
            return response;
        }

        protected int ExtractNumFound(XmlDocument doc)
        {
            ValidationHelper.ValidateNotNullObject(doc, "doc");

            var numFoundXml = doc.SelectSingleNode(Configuration.NumFoundXPath);
            // The default XPath selects the numFound attribute, so the node's Value holds the
            // count as text.
            var numFoundValue = numFoundXml.Value;

            return ConvertHelper.SafeStringToInt(numFoundValue);
        }

        protected void SaveSearchResults(string sid, XmlDocument doc)
        {
            ValidationHelper.ValidateNotNullString(sid, "sid");
            ValidationHelper.ValidateNotNullObject(doc, "doc");

            // select doc elements
            XmlNodeList nodes = doc.SelectNodes(Configuration.DocIdXpath);
            if (nodes != null)
            {
                // extract docids
                List<object> docids = new List<object>();
                foreach (XmlElement elem in nodes)
                {
                    // Each id is the full text content of a matched element, stored as a string.
                    docids.Add(elem.InnerText);
                }
                // create session storage
                StoreAdapter.CreateSessionData(sid, docids.ToArray());
            }
        }     
        
        protected string GenerateSid()
        {
            return Guid.NewGuid().ToString();
        }

        #endregion
    }
}
