/*
 * Tests a constraint against a node's runtime type rather than its declared type.
 */
namespace Valvalix.Models.NodeModel
{
    public static class TypeConstraintExtensions
    {
        public static bool Allows(this ITypeConstraint typeConstraint, Node node)
        {
            return typeConstraint.Allows(node.GetType());
        }
    }
}
