/*
 * Builds a SolrFTSAdapter for each domain. The constructor sets defaults for the id and count
 * XPaths, page size, row cap and URL template, and these stay public so they can be changed before
 * adapters are created. CreateFTSAdapter gets the domain's store adapter, reads FTS_SERVER from
 * configuration and puts it into the template. It leaves @QUERY@, @START@ and @ROWS@ for the
 * adapter to fill on each request.
 */
using System;

using TELRARA.Framework.Util;
using TELRARA.Framework.Service.Adapters.Interfaces;

using TELRARA.QUAVABEX.Adapters.FTS;
using TELRARA.QUAVABEX.Common.Adapters.Domain;
using TELRARA.QUAVABEX.Common.Adapters.Interfaces;

namespace TELRARA.QUAVABEX.Adapters.FTS
{
    public class SolrFTSAdapterProvider : IFTSAdapterProvider
    {        
        #region Properties

        public string FTSDocIdXPath { get; set; }
        public int FTSMaxRows { get; set; }
        public string FTSNumFoundXPath { get; set; }
        public int FTSRows { get; set; }
        public string FTSSelectQuery { get; set; }

        internal IFTSStoreAdapterProvider FTSStoreAdapterProvider { get; set; }
        
        #endregion

        #region Constructors

        public SolrFTSAdapterProvider(IFTSStoreAdapterProvider storeAdapterProvider)
        {
            ValidationHelper.ValidateNotNullObject(storeAdapterProvider, "storeAdapterProvider");
            this.FTSStoreAdapterProvider = storeAdapterProvider;

            this.FTSDocIdXPath = "/response/result/doc/str[@name=\"id\"]";
            // With the default page size of 1000, a search under this cap needs at most ten
            // requests.
            this.FTSMaxRows = 10000;
            this.FTSNumFoundXPath = "/response/result/@numFound";
            this.FTSRows = 1000;
            this.FTSSelectQuery = "@FTS_SERVER@/select/?q=@QUERY@&version=2.2&start=@START@&rows=@ROWS@&indent=on";
        }

        #endregion

        #region IFTSAdapterProvider members

        public IFTSAdapter CreateFTSAdapter(string domain, IConfigurationAdapter configurationAdapter)
        {
            ValidationHelper.ValidateNotNullString(domain, "domain");
            ValidationHelper.ValidateNotNullObject(configurationAdapter, "config");

			IFTSStoreAdapter storeAdapter = FTSStoreAdapterProvider.CreateFTSAdapter(domain, configurationAdapter);
			ValidationHelper.ValidateNotNullObject(storeAdapter, "storeAdapter");

            // The configuration value is cast directly, so a non-string FTS_SERVER setting throws
            // InvalidCastException before the null check.
            string ftsServer = (string)configurationAdapter.GetConfiguration("FTS_SERVER");
            ValidationHelper.ValidateNotNullObject(ftsServer, "ftsServer");

            string query = FTSSelectQuery.Replace("@FTS_SERVER@", ftsServer);

            // Copies the provider's current settings, so later changes to its properties affect
            // only adapters created afterwards.
            var configuration = new FTSAdapterConfiguration()
            {
                DocIdXpath = this.FTSDocIdXPath,
                MaxRows = this.FTSMaxRows,
                NumFoundXPath = this.FTSNumFoundXPath,
                Rows = this.FTSRows,
                SelectQuery = query
            };

            return new SolrFTSAdapter(configuration, storeAdapter);
        }

        #endregion

    }
}
