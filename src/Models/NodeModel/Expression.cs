/*
 * Abstract root of expressions, which requires each expression to report its resolution class and
 * its value type.
 */
using System;

namespace Valvalix.Models.NodeModel
{
    public abstract class Expression : IExpression
    {
        public abstract ExpressionResolutionClass resolutionClass { get; }

        public abstract Type type { get; }
    }
}
