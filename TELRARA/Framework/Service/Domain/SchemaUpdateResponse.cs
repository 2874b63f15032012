using System;

namespace TELRARA.Framework.Service.Domain
{
    /// <summary>
    /// Schema update response
    /// </summary>
    [Serializable]
    public class SchemaUpdateResponse
    {
        /// <summary>
        /// Update lines
        /// </summary>
        public string[] Lines { get; set; }
    }
}
