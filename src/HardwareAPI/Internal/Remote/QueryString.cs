/*
 * Builds a query suffix immutably: the first filter begins with '?', later ones join with '&'; an
 * empty default prints as null.
 */
namespace Valvalix.HardwareAPI.Internal.Remote
{
  public struct QueryString
  {
    private string str;

    private QueryString(string str) => this.str = str;

    private QueryString Append(string arg) => new QueryString((str == null ? "?" : str + '&') + arg);

    public QueryString FilterEqual<T>(string propertyName, T value) => Append(string.Format("filter[{0}][$eq]={1}", propertyName, value));

    public override string ToString() => str;
  }
}
