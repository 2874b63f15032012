using TELRARA.Framework.Service.Parameters;

namespace TELRARA.Framework.Service.Domain
{
    /// <summary>
    /// Request with security token header for direct REST call
    /// </summary>
    public class ExecuteRequestREST
    {
        private ParameterCollection parametersField;

        /// <summary>
        /// Gest or sets parameters
        /// </summary>
        public ParameterCollection Parameters
        {
            get
            {
                // Created lazily, so this getter never returns null; assigning null makes the next
                // read create a fresh empty collection.
                if (this.parametersField == null)
                {
                    this.parametersField = new ParameterCollection();
                }

                return this.parametersField;
            }

            set
            {
                this.parametersField = value;
            }
        }

        /// <summary>
        /// Gets or sets version code
        /// </summary>
        public string VersionCode { get; set; }
    }
}
