// Stand-in for the Unity engine: objects, game objects, components and their lifecycle.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine.StandIn;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model. Object equality treats destroyed objects as null. A
    /// GameObject holds its Transform first in its component list. Activation changes walk down the
    /// Transform children, sending Awake, OnEnable and OnDisable. MonoBehaviours step coroutines
    /// kept on a stack of nested enumerators. Engine messages are found by name through reflection,
    /// cached as compiled delegates, and have their exceptions logged.
    /// </summary>
    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52 }

    public class Object
    {
        static int s_NextInstanceId = 1;
        readonly int m_InstanceId = s_NextInstanceId++;
        internal bool m_Destroyed;
        string m_Name;

        public virtual string name { get => m_Name; set => m_Name = value; }
        public HideFlags hideFlags { get; set; }

        public int GetInstanceID() => m_InstanceId;

        /// <summary>
        /// Gives the short type name, as in "Cube (GameObject)", whereas Unity writes the full name
        /// with its namespace, "Cube (UnityEngine.GameObject)".
        /// </summary>
        public override string ToString() => $"{name} ({GetType().Name})";

        static bool IsAlive(Object o) => (object)o != null && !o.m_Destroyed;

        public static bool operator ==(Object a, Object b)
        {
            if ((object)a == null || (object)b == null)
            {
                return !IsAlive(a) && !IsAlive(b);
            }
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public static implicit operator bool(Object o) => IsAlive(o);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && !IsAlive(this);

        public override int GetHashCode() => m_InstanceId;

        public static void Destroy(Object obj) => Scene.Destroy(obj, false);

        public static void DestroyImmediate(Object obj) => Scene.Destroy(obj, true);

        /// <summary>
        /// Does nothing in this stub, whereas Unity moves the object's root into a scene that is
        /// kept when other scenes are loaded.
        /// </summary>
        public static void DontDestroyOnLoad(Object obj) { }

        public static T FindObjectOfType<T>() where T : Object => FindObjectsOfType<T>().FirstOrDefault();

        public static T[] FindObjectsOfType<T>() where T : Object => Scene.FindObjects<T>().ToArray();

        public static T Instantiate<T>(T original) where T : Object => Cloner.Instantiate(original, null, false);

        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Instantiate(original, parent, false);

        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => Cloner.Instantiate(original, parent, worldPositionStays);
    }

    public class ScriptableObject : Object
    {
        bool m_Enabled;

        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T), true);
            Cloner.InitializeSerializedFields(instance);
            Scene.s_Assets.Add(instance);
            instance.Load();
            return instance;
        }

        /// <summary>Runs Awake and OnEnable, as loading the asset does.</summary>
        internal void Load()
        {
            if (m_Enabled) return;
            m_Enabled = true;
            Messages.Send(this, "Awake");
            Messages.Send(this, "OnEnable");
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        bool m_ActiveSelf = true;
        bool m_ActiveInHierarchy;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name)
        {
            this.name = name;
            m_Components.Add(new Transform { m_GameObject = this });
            Scene.Add(this);
            m_ActiveInHierarchy = true;
        }

        /// <summary>A clone: outside the scene and not yet active, until Instantiate places it.</summary>
        internal GameObject(string name, bool activeSelf)
        {
            this.name = name;
            m_Components.Add(new Transform { m_GameObject = this });
            m_ActiveSelf = activeSelf;
        }

        public GameObject gameObject => this;
        public Transform transform => (Transform)m_Components[0];
        public int layer { get; set; }
        public string tag { get; set; } = "Untagged";
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveInHierarchy && !m_Destroyed;

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            m_ActiveSelf = value;
            RefreshActivation();
        }

        /// <summary>Brings activeInHierarchy up to date here and below, sending the lifecycle messages.</summary>
        internal void RefreshActivation()
        {
            var parent = transform.parent;
            bool active = m_ActiveSelf && (parent == null || parent.gameObject.m_ActiveInHierarchy) && !m_Destroyed;
            if (active != m_ActiveInHierarchy)
            {
                m_ActiveInHierarchy = active;
                foreach (var component in m_Components.ToArray())
                {
                    if (active) component.OnGameObjectActivated();
                    else component.OnGameObjectDeactivated();
                }
            }
            foreach (Transform child in transform.m_Children.ToArray())
            {
                child.gameObject.RefreshActivation();
            }
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent require in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                foreach (var required in new[] { require.m_Type0, require.m_Type1, require.m_Type2 })
                {
                    if (required != null && GetComponent(required) == null && !required.IsAbstract)
                    {
                        AddComponent(required);
                    }
                }
            }
            if (type == typeof(Transform)) return transform;
            if (type == typeof(RectTransform))
            {
                if (transform is RectTransform rectTransform) return rectTransform;
                return transform.ReplaceWithRectTransform();
            }
            var component = (Component)Activator.CreateInstance(type, true);
            Cloner.InitializeSerializedFields(component);
            component.m_GameObject = this;
            m_Components.Add(component);
            if (activeInHierarchy)
            {
                component.OnGameObjectActivated();
            }
            return component;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => type.IsInstanceOfType(c) && !c.m_Destroyed);

        public T[] GetComponents<T>() => m_Components.Where(c => c is T && !c.m_Destroyed).Cast<T>().ToArray();

        public void GetComponents<T>(List<T> results)
        {
            results.Clear();
            results.AddRange(GetComponents<T>());
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.GetComponentInChildren<T>(includeInactive);

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.GetComponentsInChildren<T>(includeInactive);

        public T GetComponentInParent<T>() => transform.GetComponentInParent<T>();

        /// <summary>
        /// Goes on silently when no component has the method, whereas Unity's SendMessage(string)
        /// requires a receiver and logs an error when there is none.
        /// </summary>
        public void SendMessage(string methodName)
        {
            foreach (var component in m_Components.OfType<MonoBehaviour>().ToArray())
            {
                Messages.Send(component, methodName);
            }
        }

        /// <summary>
        /// Matches only an object whose name is exactly the string, so "Parent/Child" finds nothing
        /// here, whereas Unity's Find also accepts a hierarchy path separated by slashes.
        /// </summary>
        public static GameObject Find(string name) => Scene.FindObjects<Transform>().FirstOrDefault(t => t.name == name)?.gameObject;
    }

    public class Component : Object
    {
        internal GameObject m_GameObject;
        internal bool m_Awoken;
        internal bool m_EnableSent;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject?.transform;
        public override string name { get => m_GameObject?.name; set { if (m_GameObject != null) m_GameObject.name = value; } }
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }

        internal virtual bool isEnabledForLifecycle => true;

        internal void OnGameObjectActivated()
        {
            if (!m_Awoken)
            {
                m_Awoken = true;
                Messages.Send(this, "Awake");
            }
            if (isEnabledForLifecycle && !m_EnableSent && !m_Destroyed && gameObject.activeInHierarchy)
            {
                m_EnableSent = true;
                Messages.Send(this, "OnEnable");
            }
        }

        internal void OnGameObjectDeactivated()
        {
            if (m_EnableSent)
            {
                m_EnableSent = false;
                Messages.Send(this, "OnDisable");
            }
            if (this is MonoBehaviour behaviour)
            {
                behaviour.StopAllCoroutines();
            }
        }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public Component GetComponent(Type type) => m_GameObject.GetComponent(type);
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();
        public void GetComponents<T>(List<T> results) => m_GameObject.GetComponents(results);
        public T GetComponentInParent<T>() => transform.FindInParents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => transform.FindInChildren<T>(includeInactive).FirstOrDefault();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => transform.FindInChildren<T>(includeInactive).ToArray();
        public void SendMessage(string methodName) => m_GameObject.SendMessage(methodName);

        internal List<T> GetComponentsInParents<T>()
        {
            var found = new List<T>();
            for (var t = transform; t != null; t = t.m_Parent) found.AddRange(t.gameObject.GetComponents<T>());
            return found;
        }
    }

    public class Behaviour : Component
    {
        bool m_Enabled = true;

        internal bool m_EnabledField { set => m_Enabled = value; }

        internal override bool isEnabledForLifecycle => m_Enabled;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value) return;
                m_Enabled = value;
                if (gameObject == null || !gameObject.activeInHierarchy || !m_Awoken) return;
                if (value && !m_EnableSent)
                {
                    m_EnableSent = true;
                    Messages.Send(this, "OnEnable");
                }
                else if (!value && m_EnableSent)
                {
                    m_EnableSent = false;
                    Messages.Send(this, "OnDisable");
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && gameObject != null && gameObject.activeInHierarchy && !m_Destroyed;
    }

    public sealed class Coroutine
    {
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal readonly MonoBehaviour m_Owner;
        internal object m_Waiting;
        internal bool m_Done;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            m_Owner = owner;
            m_Stack.Push(routine);
        }

        /// <summary>Runs the routine until it yields again; false when it has ended.</summary>
        internal bool Step()
        {
            if (m_Waiting is CustomYieldInstruction instruction && instruction.keepWaiting) return true;
            if (m_Waiting is Coroutine nested && !nested.m_Done) return true;
            m_Waiting = null;
            while (m_Stack.Count > 0)
            {
                var top = m_Stack.Peek();
                if (!top.MoveNext())
                {
                    m_Stack.Pop();
                    continue;
                }
                var current = top.Current;
                if (current is IEnumerator inner && !(current is CustomYieldInstruction))
                {
                    m_Stack.Push(inner);
                    continue;
                }
                // null, and anything the engine does not wait on, resumes next frame.
                m_Waiting = current;
                return true;
            }
            m_Done = true;
            return false;
        }
    }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public virtual void Reset() { }
    }

    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        readonly double m_Until;

        public WaitForSecondsRealtime(float time)
        {
            m_Until = Time.realtimeSinceStartupAsDouble + time;
        }

        public override bool keepWaiting => Time.realtimeSinceStartupAsDouble < m_Until;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool m_Started;
        internal readonly List<Coroutine> m_Coroutines = new List<Coroutine>();

        /// <summary>
        /// Starts and steps the routine even when the GameObject is inactive, whereas Unity
        /// refuses, logs an error and starts nothing for a behaviour on an inactive GameObject.
        /// </summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            if (coroutine.Step())
            {
                m_Coroutines.Add(coroutine);
            }
            return coroutine;
        }

        public void StopCoroutine(Coroutine routine)
        {
            if (routine == null) return;
            routine.m_Done = true;
            m_Coroutines.Remove(routine);
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in m_Coroutines) coroutine.m_Done = true;
            m_Coroutines.Clear();
        }

        internal void StepCoroutines()
        {
            foreach (var coroutine in m_Coroutines.ToArray())
            {
                if (coroutine.m_Done || !coroutine.Step())
                {
                    m_Coroutines.Remove(coroutine);
                }
            }
        }

    }
}

namespace UnityEngine.StandIn
{
    /// <summary>
    /// Calls the engine messages (Awake, Update, ...) by name, as the engine does: through a
    /// delegate made once per method, so every call runs on the same stack.
    /// </summary>
    public static class Messages
    {
        static readonly Dictionary<(Type, string), Action<object>> s_Methods = new Dictionary<(Type, string), Action<object>>();

        static Action<object> Find(Type type, string name)
        {
            lock (s_Methods)
            {
                if (s_Methods.TryGetValue((type, name), out var call)) return call;
                MethodInfo method = null;
                for (var t = type; t != null && method == null; t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == 0);
                }
                var target = Expression.Parameter(typeof(object));
                if (method != null) call = Expression.Lambda<Action<object>>(Expression.Call(Expression.Convert(target, method.DeclaringType), method), target).Compile();
                s_Methods[(type, name)] = call;
                return call;
            }
        }

        /// <summary>Calls the message; an exception is logged and the caller goes on, as in the engine.</summary>
        public static void Send(Object target, string name)
        {
            var call = Find(target.GetType(), name);
            if (call == null) return;
            try
            {
                call(target);
            }
            catch (Exception e)
            {
                Debug.LogException(e, target);
            }
        }
    }
}
