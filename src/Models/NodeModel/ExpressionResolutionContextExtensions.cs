/*
 * Turns expressions into ResolvedExpression<T> accessors against a resolution context. Resolve
 * accepts a symbolic expression, a typed expression, or source text that is first parsed into a
 * typed expression and then resolved. Every path ends in ResolveConstant, ResolveVariable, or a
 * read-only accessor that returns the fallback. Constants and literals give read-only accessors,
 * while variables get a getter, a setter routed through SetVariableValue, and a watcher.
 */
using System;

namespace Valvalix.Models.NodeModel
{
    public static class ExpressionResolutionContextExtensions
    {
        private static ResolvedExpression<T> ResolveConstant<T>(this ExpressionResolutionContext expressionResolutionContext, string symbol, T fallback = default) where T : struct
        {
            // The constant is read once here and captured, so the accessor keeps returning this
            // value, and a symbol that is absent now yields the fallback for good. The (T) cast
            // unboxes, so the stored object must be a boxed T exactly; for example, a boxed int
            // read as double throws InvalidCastException.
            if (expressionResolutionContext.TryGetValue(symbol, ExpressionResolutionClass.Constant, out object value))
            {
                return new ResolvedExpression<T>(() => (T)value);
            }

            return new ResolvedExpression<T>(() => fallback);
        }

        private static ResolvedExpression<T> ResolveVariable<T>(this ExpressionResolutionContext expressionResolutionContext, string symbol, Action<T> onSetValue = null, T fallback = default) where T : struct
        {
            // Unlike a constant, the variable is read on every call, so later SetVariableValue
            // calls show through. An undefined symbol returns the fallback.
            var getter = new Func<T>(() =>
            {
                if (expressionResolutionContext.TryGetValue(symbol, ExpressionResolutionClass.Variable, out object value))
                {
                    return (T)value;
                }

                return fallback;
            });

            var setter = new Action<T>(value =>
            {
                expressionResolutionContext.SetVariableValue(symbol, value);
            });

            // With an Action<T> argument, this call binds to the generic AddVariableWatch, which
            // creates a Watcher<T> even for a variable that is not defined yet.
            var watcher = expressionResolutionContext.AddVariableWatch(symbol, onSetValue);

            return new ResolvedExpression<T>(getter, setter, watcher);
        }

        public static ResolvedExpression<T> Resolve<T>(this ExpressionResolutionContext expressionResolutionContext, ISymbolicExpression symbolicExpression, Action<T> onSetValue = null, T fallback = default) where T : struct
        {
            switch (symbolicExpression.resolutionClass)
            {
                case ExpressionResolutionClass.Constant:
                    return ResolveConstant<T>(expressionResolutionContext, symbolicExpression.symbol, fallback);
                case ExpressionResolutionClass.Variable:
                    return ResolveVariable(expressionResolutionContext, symbolicExpression.symbol, onSetValue, fallback);
                default:
                    return new ResolvedExpression<T>(() => fallback);
            }
        }

        public static ResolvedExpression<T> Resolve<T>(this ExpressionResolutionContext expressionResolutionContext, IExpression<T> expression, Action<T> onSetValue = null, T fallback = default) where T : struct
        {
            // A literal that holds a value wins over symbol lookup. A literal without a value
            // falls through to the symbolic check.
            if (expression is IValueExpression<T> valueExpression)
            {
                if(valueExpression.value.HasValue)
                {
                    return new ResolvedExpression<T>(() => valueExpression.value.Value);
                }
            }
            
            // A null context is tolerated only in this overload; without a context, symbols
            // resolve to the fallback.
            if(expression is ISymbolicExpression symbolicExpression && expressionResolutionContext != null)
            {
                switch (symbolicExpression.resolutionClass)
                {
                    case ExpressionResolutionClass.Constant:
                        return ResolveConstant<T>(expressionResolutionContext, symbolicExpression.symbol, fallback);
                    case ExpressionResolutionClass.Variable:
                        return ResolveVariable(expressionResolutionContext, symbolicExpression.symbol, onSetValue, fallback);
                }
            }

            return new ResolvedExpression<T>(() => fallback);
        }

        public static ResolvedExpression<T> Resolve<T>(this ExpressionResolutionContext expressionResolutionContext, string expression, Action<T> onSetValue = null, T fallback = default) where T : struct
        {
            // This needs valueParseContext to be set and to supply a parser from text to
            // IExpression<T>. If no parser is found or the parse fails, the fallback is returned.
            if(expressionResolutionContext.valueParseContext.parserProvider.TryGetParser(out IParser<string, IExpression<T>> parser))
            {
                if(parser.TryParse(expression))
                {
                    return expressionResolutionContext.Resolve(parser.output, onSetValue, fallback);
                }
            }

            return new ResolvedExpression<T>(() => fallback);
        }
    }
}
