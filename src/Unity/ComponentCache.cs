using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Valvalix.Unity
{
    /// <summary>
    /// Components kept by type, so all of one type can be found without searching the scene.
    /// </summary>
    public class ComponentCache
    {
        private readonly Dictionary<Type, List<Component>> m_Components;

        public ComponentCache()
        {
            m_Components = new Dictionary<Type, List<Component>>();
        }

        public ComponentCache(int capacity)
        {
            m_Components = new Dictionary<Type, List<Component>>(capacity);
        }

        /// <summary>
        /// Keeps the component under its runtime type, and under each base type down to Component
        /// with <paramref name="includeBaseTypes"/>; with <paramref name="includeChildren"/> the
        /// components below its object are kept too.
        /// </summary>
        public void Cache(Component component, bool includeChildren, bool includeBaseTypes)
        {
            var components = includeChildren ? component.GetComponentsInChildren<Component>(true) : new[] { component };
            foreach (var c in components)
            {
                for (var type = c.GetType(); type != null && typeof(Component).IsAssignableFrom(type); type = includeBaseTypes ? type.BaseType : null)
                {
                    if (!m_Components.TryGetValue(type, out var list))
                    {
                        m_Components.Add(type, list = new List<Component>());
                    }
                    if (!list.Contains(c))
                    {
                        list.Add(c);
                    }
                }
            }
        }

        /// <summary>
        /// The cached components kept under <typeparamref name="T"/> that are not destroyed.
        /// </summary>
        public IEnumerable<T> GetComponents<T>() where T : Component
        {
            return m_Components.TryGetValue(typeof(T), out var list)
                ? list.Where(c => c != null).Cast<T>().ToList()
                : Enumerable.Empty<T>();
        }

        public void Clear() => m_Components.Clear();
    }
}
