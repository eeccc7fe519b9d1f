/*
 * Resolves expressions against a context that defines "reach" as a constant and "a0" as a
 * variable. Resolved values are checked in meters and degrees, along with the watch callback, the
 * fallback for unknown symbols, inline literals and read-only constants.
 */
using Valvalix.Models.NodeModel;
using Valvalix.Models.NodeModel.Text;
using Valvalix.Models.Physical;
using Xunit;

namespace Valvalix.Tests.Models
{
    public class ExpressionResolutionTests
    {
        static ExpressionResolutionContext CreateContext()
        {
            var context = new ExpressionResolutionContext
            {
                valueParseContext = new DefaultValueParseContext(',', "#", "$", LengthUnit.Meters, AngleUnit.Degrees),
            };
            // 20 cm is read back as 0.2 m when "#reach" is resolved.
            context.Define("reach", typeof(Length), new Length(20, LengthUnit.Centimeters), ExpressionResolutionClass.Constant);
            context.Define("a0", typeof(Angle), new Angle(30), ExpressionResolutionClass.Variable);
            return context;
        }

        [Fact]
        public void ConstantAndVariableResolveAndWatchFires()
        {
            var context = CreateContext();

            Length reach = context.Resolve<Length>("#reach");
            Assert.Equal(0.2, reach.meters, 6);

            Angle seen = default;
            var a0 = context.Resolve<Angle>("$a0", value => seen = value);
            Assert.Equal(30, a0.value.degrees, 6);

            // Setting a0 to 45 must update both the callback's copy and the expression resolved
            // earlier, which still holds 30 until this point.
            context.SetVariableValue("a0", new Angle(45));

            Assert.Equal(45, seen.degrees, 6);
            Assert.Equal(45, a0.value.degrees, 6);
        }

        [Fact]
        public void UnknownSymbolsAndLiteralsFallBackOrResolveInline()
        {
            var context = CreateContext();

            // "missing" is undefined, so the fallback of 0.5 m is returned.
            Assert.Equal(0.5, context.Resolve("#missing", fallback: new Length(0.5)).value.meters, 6);
            Assert.Equal(0.03, context.Resolve<Length>("3 cm").value.meters, 6);
            // Constants resolve to read-only expressions.
            Assert.True(context.Resolve<Length>("#reach").isReadOnly);
        }
    }
}
