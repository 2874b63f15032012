using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TELRARA.Framework.Service.Content
{
  /// <summary>
  /// Represents a string content.
  /// </summary>
  [DataContract]
  public class StringContent : BaseContent
  {
    #region DataContract

    /// <summary>
    /// Gets or sets the body.
    /// </summary>
    [DataMember]
    public string Body { get; set; }

    /// <summary>
    /// Gets or sets the content type.
    /// </summary>
    [DataMember]
    public string ContentType { get; set; }

    #endregion

    #region Public properties

    /// <summary>
    /// Gets the length of the content.
    /// </summary>
    /// <value>The length of the content.</value>
    public int ContentLength
    {
      get
      {
        // Counts UTF-16 characters, not bytes. "é" counts as 1 here but becomes 2 bytes in
        // GetAsRawContent.
        return this.Body != null ? Body.Length : 0;
      }
    }

    #endregion

    /// <summary>
    /// Initializes a new instance of the <see cref="StringContent"/> class.
    /// </summary>
    public StringContent()
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="StringContent"/> class.
    /// </summary>
    /// <param name="body">The body.</param>
    public StringContent(string body)
      : this("text/plain", body)
    { }

    /// <summary>
    /// Initializes a new instance of the <see cref="StringContent"/> class.
    /// </summary>
    /// <param name="contentType">The content type.</param>
    /// <param name="body">The body.</param>
    public StringContent(string contentType, string body)
    {
      // The single-argument constructor passes "text/plain" as the content type.
      this.ContentType = contentType;
      this.Body = body;
    }

    /// <summary>
    /// Represents the StringContent as RawContent.
    /// </summary>
    /// <returns></returns>
    public RawContent GetAsRawContent()
    {
      // A null body becomes an empty byte array. Encoding.GetBytes does not emit a byte order
      // mark.
      return new RawContent(this.ContentType, System.Text.Encoding.UTF8.GetBytes(Body ?? string.Empty));
    }
  }
}
