using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Content
{
  /// <summary>
  /// Represents a storage content result.
  /// </summary>
  [DataContract]
  public class StorageContentResult : StorageContent
  {
    #region DataContract

    /// <summary>
    /// Gets or sets the type of the content.
    /// </summary>
    /// <value>The type of the content.</value>
    [DataMember]
    public string ContentType { get; set; }

    /// <summary>
    /// Gets or sets the length of the content.
    /// </summary>
    /// <value>The length of the content.</value>
    [DataMember]
    public long ContentLength { get; set; }

    /// <summary>
    /// Gets or sets the name of the original file.
    /// </summary>
    /// <value>The name of the original file.</value>
    [DataMember]
    public string OriginalFileName { get; set; }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageContentResult"/> class.
    /// </summary>
    public StorageContentResult()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageContentResult"/> class.
    /// </summary>
    /// <param name="uri">The URI.</param>
    /// <param name="contentType">Type of the content.</param>
    /// <param name="contentLength">Length of the content.</param>
    public StorageContentResult(string uri, string contentType, long contentLength)
    {
      // Only uri and contentType are checked, and OriginalFileName is left null by this
      // constructor.
      ValidationHelper.ValidateNotNullString(uri, "uri");
      ValidationHelper.ValidateNotNullString(contentType, "contentType");

      this.Uri = uri;
      this.ContentType = contentType;
      // The length is taken as given without a range check. Being a long, it can hold sizes above
      // 2,147,483,647 bytes, the int limit.
      this.ContentLength = contentLength;
    }
  }
}
