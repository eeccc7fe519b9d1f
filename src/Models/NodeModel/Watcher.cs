/*
 * Relays a value to subscribers: Notify raises the untyped onSetValue event, and Watcher<T> then
 * raises its own typed event after casting. Create builds a Watcher<T> for a runtime Type through
 * the parameterless constructor, reusing two empty static arrays for the reflection call.
 */
using System;

namespace Valvalix.Models.NodeModel
{
    public abstract class Watcher
    {
        private readonly static Type[] s_ConstructorParamTypes;
        private readonly static object[] s_ConstructorArgs;

        static Watcher()
        {
            s_ConstructorParamTypes = new Type[0];
            s_ConstructorArgs = new object[0];
        }

        public static Watcher Create(Type type)
        {
            return typeof(Watcher<>)
                .MakeGenericType(type)
                .GetConstructor(s_ConstructorParamTypes)
                .Invoke(s_ConstructorArgs) as Watcher;
        }

        public virtual void Notify(object value)
        {
            onSetValue?.Invoke(value);
        }

        public event Action<object> onSetValue;
    }

    public class Watcher<T> : Watcher
    {
        /// <summary>
        /// new hides the base event: subscribing through a Watcher reference reaches the untyped
        /// event, and through a Watcher&lt;T&gt; reference the typed one.
        /// </summary>
        public new event Action<T> onSetValue;

        public override void Notify(object value)
        {
            base.Notify(value);
            // The cast throws when value is not a T, after the untyped subscribers have already
            // run. A null value also throws when T is a non-nullable value type.
            onSetValue?.Invoke((T)value);
        }
    }
}
