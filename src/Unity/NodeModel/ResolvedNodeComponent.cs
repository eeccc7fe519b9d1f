/*
 * Base class for node components whose values come from expressions. When the expression
 * resolution context is set, ResolveAll runs before the base handler, so subclasses resolve every
 * expression against the new context first. The Resolve overloads are thin wrappers that assign a
 * ResolvedExpression through an out parameter. They accept raw strings, symbolic expressions or
 * typed expressions, each with an optional fallback and an optional change callback that either
 * ignores or receives the new value.
 */
using System;
using Valvalix.Models.NodeModel;

namespace Valvalix.Unity.NodeModel
{
    /// <summary>
    /// An abstract node GameObject component/behavior that
    /// resolves node values at run time based on the context defined by
    /// the provided <see cref="IExpressionResolutionContextProvider"/>.
    /// </summary>
    public abstract class ResolvedNodeComponent<TNode> : NodeComponent<TNode>
        where TNode : Node
    {
        /// <summary>
        /// Implementations assign their ResolvedExpression fields here. It runs again each time a
        /// context is set, which replaces the earlier results.
        /// </summary>
        protected abstract void ResolveAll();

        protected override void OnSetExpressionResolutionContext()
        {
            ResolveAll();
            // Called after ResolveAll, so resolution finishes before the base class does its own
            // handling.
            base.OnSetExpressionResolutionContext();
        }

        #region Raw

        /// <summary>
        /// These overloads take the expression as unparsed text.
        /// </summary>
        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, string expression, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, fallback: fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, string expression, Action onSetValue, T fallback = default)
            where T : struct
        {
            // Discards the new value so that a parameterless callback fits the value-taking
            // callback the context expects. The symbolic and typed overloads use the same adapter.
            resolvedExpression = expressionResolutionContext.Resolve(expression, value => onSetValue(), fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, string expression, Action<T> onSetValue, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, onSetValue, fallback);
        }

        #endregion

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, ISymbolicExpression expression, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, fallback: fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, ISymbolicExpression expression, Action onSetValue, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, value => onSetValue(), fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, ISymbolicExpression expression, Action<T> onSetValue, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, onSetValue, fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, IExpression<T> expression, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, fallback: fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, IExpression<T> expression, Action onSetValue, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, value => onSetValue(), fallback);
        }

        protected void Resolve<T>(out ResolvedExpression<T> resolvedExpression, IExpression<T> expression, Action<T> onSetValue, T fallback = default)
            where T : struct
        {
            resolvedExpression = expressionResolutionContext.Resolve(expression, onSetValue, fallback);
        }
    }
}
