using System;

namespace TELRARA.Framework.Exceptions
{
    /// <summary>
    /// Thrown when no file extension is known for a content type.
    /// </summary>
    public class ContentTypeNotFoundException : Exception
    {
        public string ContentType { get; private set; }

        /// <summary>
        /// The message embeds the content type, which is also kept for callers.
        /// </summary>
        public ContentTypeNotFoundException(string contentType)
            : base(string.Format("Content type '{0}' not found.", contentType))
        {
            ContentType = contentType;
        }
    }
}
