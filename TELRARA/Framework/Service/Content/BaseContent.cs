using System;
using System.Runtime.Serialization;
using System.Xml.Serialization;

namespace TELRARA.Framework.Service.Content
{
  /// <summary>
  /// Common class for content type.
  /// </summary>
  [DataContract]
  [XmlInclude(typeof(TempContent))]
  [XmlInclude(typeof(StringContent))]
  [XmlInclude(typeof(RawContent))]
  [XmlInclude(typeof(StorageContent))]
  public class BaseContent
  {
    #region DataContract

    /// <summary>
    /// Gets or sets the Code.
    /// </summary>
    [DataMember]
    public string Code { get; set; }
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="BaseContent"/> class.
    /// </summary>
    public BaseContent()
    {
      // Each instance gets a fresh GUID. XmlSerializer runs this constructor and then overwrites
      // Code from the data. DataContractSerializer skips constructors, so there Code comes only
      // from the data.
      Code = Guid.NewGuid().ToString();
    }

    #endregion

    #region Properties

    /// <summary>
    /// Gets the type.
    /// </summary>
    /// <value>The type.</value>
    public string Type
    {
      get
      {
        // This is the runtime class name, such as "StorageContentResult" for that subclass.
        // Renaming a subclass changes the value.
        return GetElementType();
      }
    }
    #endregion

    #region Protected Methods

    /// <summary>
    /// Gets the type of the element.
    /// </summary>
    /// <returns></returns>
    protected virtual string GetElementType()
    {
      return this.GetType().Name;
    }
    #endregion
  }
}
