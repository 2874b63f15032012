namespace TELRARA.Framework.Service.Adapters.Validation
{
  /// <summary>
  /// Stores context for validation purposes. 
  /// </summary>
  public class ValidationContext
  {
  }
}
