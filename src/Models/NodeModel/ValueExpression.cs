/*
 * A constant expression that holds one value of a value type and reports Value as its resolution
 * class.
 */
namespace Valvalix.Models.NodeModel
{
    public class ValueExpression<T> : Expression<T>, IValueExpression<T> where T : struct
    {
        public override ExpressionResolutionClass resolutionClass { get { return ExpressionResolutionClass.Value; } }

        public T? value { get; }

        public ValueExpression(T value)
        {
            this.value = value;
        }

        public override string ToString()
        {
            // Prints the value's own string form, or the word null when the value is unset.
            return value?.ToString() ?? "null";
        }
    }
}
