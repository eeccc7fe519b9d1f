/*
 * Declares an empty static class in the Valvalix UI namespace.
 */
namespace Valvalix.Unity.UI
{
  public static class BindingExtensions
  {
  }
}
