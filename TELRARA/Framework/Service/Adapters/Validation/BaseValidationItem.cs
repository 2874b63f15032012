namespace TELRARA.Framework.Service.Adapters.Validation
{
  /// <summary>
  /// Containts basic logic for a validation item.
  /// </summary>
  /// <typeparam name="T">The type of the subject tied to the current validation item.</typeparam>
  public class BaseValidationItem<T>
  {
    #region Properties

    /// <summary>
    /// Gets or sets the message.
    /// </summary>
    /// <value>The message.</value>
    public string Message { get; set; }
    /// <summary>
    /// Gets or sets the subject.
    /// </summary>
    /// <value>The subject.</value>
    public T Subject { get; set; }
    /// <summary>
    /// Gets or sets the type.
    /// </summary>
    /// <value>The type.</value>
    public ValidationItemType Type { get; set; }
    #endregion
  }
}
