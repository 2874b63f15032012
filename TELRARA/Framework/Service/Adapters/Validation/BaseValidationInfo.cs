using System.Collections.Generic;
using System.Linq;

namespace TELRARA.Framework.Service.Adapters.Validation
{
  /// <summary>
  /// Contains some basic logic for how validation items should be perceived.
  /// </summary>
  /// <typeparam name="T">The type of the subject tied to the validation item.</typeparam>
  public class BaseValidationInfo<T> : List<BaseValidationItem<T>>
  {
    #region Public stuff

    /// <summary>
    /// Gets whether this instance has any validation error.
    /// </summary>
    /// <returns></returns>
    public bool HasErrors()
    {
      // Null entries are skipped, and Fatal counts as an error. For example, [Warning, Fatal]
      // gives true and [Warning, null] gives false.
      return this.Any(i => i != null && (i.Type == ValidationItemType.Error || i.Type == ValidationItemType.Fatal));
    }

    /// <summary>
    /// Gets whether the current instance has any validation warnings.
    /// </summary>
    /// <returns></returns>
    public bool HasWarnings()
    {
      // Null entries are skipped. Warnings never make an instance invalid.
      return this.Any(i => i != null && i.Type == ValidationItemType.Warning);
    }

    /// <summary>
    /// Gets whether the current instance is valid, meaning it doesn't have any errors.
    /// </summary>
    /// <returns></returns>
    public bool IsValid()
    {
      // An empty list is valid, and so is a list holding only warnings.
      return !HasErrors();
    }

    /// <summary>
    /// Gets the item with the first validation error.
    /// </summary>
    /// <returns></returns>
    public BaseValidationItem<T> GetError()
    {
      // Returns the first match in list order. Error and Fatal rank equally, so a later Fatal does
      // not win over an earlier Error.
      return this.FirstOrDefault(i =>
                                  {
                                    if (i == null) return false;
                                    return i.Type == ValidationItemType.Error || i.Type == ValidationItemType.Fatal;
                                  });
    }

    /// <summary>
    /// Gets the user friendly message of the item with the first validation error.
    /// </summary>
    /// <returns></returns>
    public string GetErrorMessage()
    {
      BaseValidationItem<T> error = GetError();

      // Returns an empty string when there is no error. It can still be null if the first error
      // item has no Message.
      return error == null ? string.Empty : error.Message;
    }

    /// <summary>
    /// Adds a validation item based on the specified parameters.
    /// </summary>
    /// <param name="message">The message.</param>
    /// <param name="type">The type.</param>
    /// <param name="subject">The subject.</param>
    public void AddItem(string message, ValidationItemType type, T subject)
    {
      this.Add(new BaseValidationItem<T>
      {
        Message = message,
        Subject = subject,
        Type = type
      });
    }

    /// <summary>
    /// Adds a series of validation items to the current collection of validation items.
    /// </summary>
    /// <param name="items">The items.</param>
    public void AddItems(IEnumerable<BaseValidationItem<T>> items)
    {
      // A null sequence is ignored rather than throwing. Null elements inside it are kept, which
      // is why the queries above skip nulls.
      if (items != null)
      {
        AddRange(items);
      }
    }

    /// <summary>
    /// Adds a series of validation items, with a common validation type, to the current collection of validation items.
    /// </summary>
    /// <param name="items">The items.</param>
    /// <param name="validationType">Type of the validation.</param>
    public void AddItems(IEnumerable<T> items, ValidationItemType validationType)
    {
      if (items != null)
      {
        // Items built here get no Message, so GetErrorMessage returns null for them. AddRange
        // enumerates the query immediately.
        AddRange(items.Select(x => new BaseValidationItem<T>
        {
          Subject = x,
          Type = validationType
        }));
      }
    }

    #endregion
  }
}
