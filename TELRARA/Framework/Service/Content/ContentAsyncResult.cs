using System.Runtime.Serialization;

namespace TELRARA.Framework.Service.Content
{
  /// <summary>
  /// Represents a content async result.
  /// </summary>
  [DataContract]
  public class ContentAsyncResult
  {
    /// <summary>
    /// Gets or sets the instance id.
    /// </summary>
    /// <value>The instance id.</value>
    [DataMember]
    public string InstanceId { get; set; }
  }
}
