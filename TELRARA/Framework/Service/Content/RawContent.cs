using System;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Content
{
    /// <summary>
    /// Raw content
    /// </summary>
    [Serializable]
    public class RawContent : BaseContent
    {
        /// <summary>
        /// Body
        /// </summary>
        private byte[] bodyField;

        /// <summary>
        /// Content type
        /// </summary>
        private string contentTypeField;

        /// <summary>
        /// Content length
        /// </summary>
        private int contentLengthField;

        /// <summary>
        /// Gets the request's Body
        /// </summary>
        /// <value>The Body</value>
        public byte[] Body
        {
            get
            {
                return bodyField;
            }
            set
            {
                bodyField = value;
            }
        }

        /// <summary>
        /// Gets the content type
        /// </summary>
        /// <value>The content type</value>
        public string ContentType
        {
            get
            {
                // The getter repeats the setter's check, so a default-constructed instance fails
                // this check on read until ContentType is assigned.
                ValidationHelper.ValidateNotNullString(contentTypeField, "contentType");
                return contentTypeField;
            }
            set
            {
                ValidationHelper.ValidateNotNullString(value, "contentType");
                contentTypeField = value;
            }
        }

        /// <summary>
        /// Gets the length of the content
        /// </summary>
        /// <value>The length of the content</value>
        public int ContentLength
        {
            get
            {
                // Derived from Body on each read; the contentLengthField value is not consulted. A
                // null Body gives 0, a 1024-byte Body gives 1024.
                return Body != null ? Body.Length : 0;
            }
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RawContent"/> class
        /// </summary>
        public RawContent()
        {
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RawContent"/> class
        /// </summary>
        /// <param name="contentType">Content type</param>
        /// <param name="body">Content body</param>
        public RawContent(string contentType, byte[] body)
        {
            ValidationHelper.ValidateNotNullString(contentType, "contentType");

            this.ContentType = contentType;
            this.Body = body;
        }

        /// <summary>
        /// Creates a new instance of the <see cref="RawContent"/> class
        /// </summary>
        /// <param name="content">Raw content</param>
        public RawContent(RawContent content)
        {
            ValidationHelper.ValidateNotNullObject(content, "content");

            this.ContentType = content.ContentType;
            // The array reference is shared with the source, so byte changes through either
            // instance show in both.
            this.Body = content.Body;
            this.Code = content.Code;
        }
    }
}
