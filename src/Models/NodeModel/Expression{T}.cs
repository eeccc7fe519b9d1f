/*
 * Fixes an expression's reported type to its type parameter T.
 */
using System;

namespace Valvalix.Models.NodeModel
{
    public abstract class Expression<T> : Expression, IExpression<T> where T : struct
    {
        public override Type type => typeof(T);
    }
}
