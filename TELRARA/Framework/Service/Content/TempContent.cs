using System.Runtime.Serialization;

using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Content
{
    public class TempContent : BaseContent
    {
        private string uriField;

        /// <summary>
        /// Gets the content's uri
        /// </summary>
        /// <value>The uri</value>
        [DataMember]
        public string Uri
        {
            get { return this.uriField; }
            set { this.uriField = value; }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TempContent"/> class
        /// </summary>
        public TempContent()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="TempContent"/> class
        /// </summary>
        /// <param name="uri">Content uri</param>
        public TempContent(string uri)
        {
            // Only this constructor checks the uri; the Uri setter accepts any value, including
            // null.
            ValidationHelper.ValidateNotNullString(uri, "uri");
            this.Uri = uri;
        }
    }
}
