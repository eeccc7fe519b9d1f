/*
 * Closes InterfacePropertyHelper over T so reflection can build it with no arguments.
 */
namespace Valvalix.Models.NodeModel.Text
{
    public class PropertySetter<T> : InterfacePropertyHelper
    {
        public PropertySetter() : base(typeof(T)) { }
    }
}
