using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using TELRARA.Framework.Util;

namespace TELRARA.Framework.Service.Content
{
  /// <summary>
  /// Represents a storage content.
  /// </summary>
  [DataContract]
  public class StorageContent : BaseContent
  {
    #region DataContract

    /// <summary>
    /// Gets or sets the Uri.
    /// </summary>
    [DataMember]
    public string Uri { get; set; }
    #endregion
    /// <summary>
    /// Initializes a new instance of the <see cref="StorageContent"/> class.
    /// </summary>
    public StorageContent()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="StorageContent"/> class.
    /// </summary>
    /// <param name="uri">The URI.</param>
    public StorageContent(string uri)
    {
      // The uri is required here. The parameterless constructor, used by serializers, leaves Uri
      // null.
      ValidationHelper.ValidateNotNullString(uri, "uri");

      this.Uri = uri;
    }
  }
}
