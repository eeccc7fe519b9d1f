// Stand-in for the Unity engine: Debug (to the console), PlayerPrefs (kept in a file),
// JsonUtility (the engine's field rules, on Newtonsoft.Json) and the script attributes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Debug
    {
        /// <summary>The messages logged, newest last; tests read them.</summary>
        public static readonly List<(LogType type, string message)> messages = new List<(LogType, string)>();

        /// <summary>Writes the log to the console's error stream, apart from the screen.</summary>
        public static bool writeToConsole { get; set; } = true;

        static void Write(LogType type, string message)
        {
            lock (messages)
            {
                messages.Add((type, message));
                if (messages.Count > 10000) messages.RemoveRange(0, 5000);
            }
            if (writeToConsole) Console.Error.WriteLine($"[{type}] {message}");
        }

        public static void Log(object message) => Write(LogType.Log, message?.ToString());
        /// <summary>
        /// The context is ignored here, in this and the overloads below; Unity uses it to highlight
        /// that object when the message is clicked in the console.
        /// </summary>
        public static void Log(object message, Object context) => Log(message);
        public static void LogWarning(object message) => Write(LogType.Warning, message?.ToString());
        public static void LogWarning(object message, Object context) => LogWarning(message);
        public static void LogError(object message) => Write(LogType.Error, message?.ToString());
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => Write(LogType.Exception, exception?.ToString());
        public static void LogException(Exception exception, Object context) => LogException(exception);
        /// <summary>
        /// Draws nothing here; Unity draws the line in the Scene view.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        /// <summary>
        /// Does nothing here; Unity pauses the editor.
        /// </summary>
        public static void Break() { }
    }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    /// <summary>Preferences kept in a JSON file, so settings survive a restart.</summary>
    public static class PlayerPrefs
    {
        static Dictionary<string, object> s_Values;

        /// <summary>The file; set VALVALIX_PLAYERPREFS to keep it elsewhere.</summary>
        public static string path => Environment.GetEnvironmentVariable("VALVALIX_PLAYERPREFS")
            ?? System.IO.Path.Combine(Application.persistentDataPath, "playerprefs.json");

        static Dictionary<string, object> values
        {
            get
            {
                if (s_Values != null) return s_Values;
                s_Values = File.Exists(path)
                    ? JsonConvert.DeserializeObject<Dictionary<string, object>>(File.ReadAllText(path)) ?? new Dictionary<string, object>()
                    : new Dictionary<string, object>();
                return s_Values;
            }
        }

        /// <summary>
        /// Every set writes the file at once here; Unity keeps changes in memory until Save or the
        /// application quits.
        /// </summary>
        static void Set(string key, object value)
        {
            values[key] = value;
            Save();
        }

        public static void Save()
        {
            Directory.CreateDirectory(System.IO.Path.GetDirectoryName(path));
            File.WriteAllText(path, JsonConvert.SerializeObject(values, Formatting.Indented));
        }

        /// <summary>Forgets what was read, so the next read loads the file again, as a restart does.</summary>
        public static void Reload() => s_Values = null;

        public static bool HasKey(string key) => values.ContainsKey(key);
        public static void SetInt(string key, int value) => Set(key, value);
        public static void SetString(string key, string value) => Set(key, value);
        public static int GetInt(string key, int defaultValue = 0) => values.TryGetValue(key, out var v) && v is long l ? (int)l : v is int i ? i : defaultValue;
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => values.TryGetValue(key, out var v) && v is string s ? s : defaultValue;
    }

    public interface ISerializationCallbackReceiver
    {
        void OnBeforeSerialize();
        void OnAfterDeserialize();
    }

    /// <summary>JSON with the engine's rules: the serialized fields of serializable types, callbacks on receivers.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings s_Settings = new JsonSerializerSettings
        {
            ContractResolver = new FieldResolver(),
            ReferenceLoopHandling = ReferenceLoopHandling.Ignore,
            ObjectCreationHandling = ObjectCreationHandling.Replace,
        };

        public static string ToJson(object obj) => ToJson(obj, false);

        public static string ToJson(object obj, bool prettyPrint) => obj == null ? "" : JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, s_Settings);

        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, s_Settings);

        public static object FromJson(string json, Type type) => JsonConvert.DeserializeObject(json, type, s_Settings);

        sealed class FieldResolver : DefaultContractResolver
        {
            static bool IsListLike(Type type) => type.IsArray || (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>));

            protected override JsonContract CreateContract(Type type)
            {
                if (type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(decimal) || IsListLike(type) || Nullable.GetUnderlyingType(type) != null)
                {
                    return base.CreateContract(type);
                }
                var contract = CreateObjectContract(type);
                contract.DefaultCreator = () => Activator.CreateInstance(type, true);
                if (typeof(ISerializationCallbackReceiver).IsAssignableFrom(type))
                {
                    contract.OnSerializingCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnBeforeSerialize());
                    contract.OnDeserializedCallbacks.Add((o, context) => ((ISerializationCallbackReceiver)o).OnAfterDeserialize());
                }
                return contract;
            }

            protected override List<MemberInfo> GetSerializableMembers(Type objectType) =>
                StandIn.Cloner.SerializedFields(objectType)
                    .Where(f => !typeof(Object).IsAssignableFrom(f.FieldType))
                    .Where(f => IsListLike(f.FieldType) || f.FieldType.IsPrimitive || f.FieldType.IsEnum || f.FieldType == typeof(string) || f.FieldType.IsSerializable)
                    .Cast<MemberInfo>()
                    .ToList();

            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var property = base.CreateProperty(member, memberSerialization);
                property.Readable = true;
                property.Writable = true;
                return property;
            }
        }
    }

    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspector : Attribute { }

    public abstract class PropertyAttribute : Attribute
    {
        public int order { get; set; }
    }

    public class HeaderAttribute : PropertyAttribute
    {
        public readonly string header;
        public HeaderAttribute(string header) => this.header = header;
    }

    public class TooltipAttribute : PropertyAttribute
    {
        public readonly string tooltip;
        public TooltipAttribute(string tooltip) => this.tooltip = tooltip;
    }

    public class SpaceAttribute : PropertyAttribute
    {
        public readonly float height;
        public SpaceAttribute() => height = 8;
        public SpaceAttribute(float height) => this.height = height;
    }

    public sealed class RangeAttribute : PropertyAttribute
    {
        public readonly float min;
        public readonly float max;
        public RangeAttribute(float min, float max) { this.min = min; this.max = max; }
    }

    public sealed class MinAttribute : PropertyAttribute
    {
        public readonly float min;
        public MinAttribute(float min) => this.min = min;
    }

    public sealed class DelayedAttribute : PropertyAttribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_Type0;
        internal readonly Type m_Type1;
        internal readonly Type m_Type2;

        public RequireComponent(Type requiredComponent) => m_Type0 = requiredComponent;
        public RequireComponent(Type requiredComponent, Type requiredComponent2) : this(requiredComponent) => m_Type1 = requiredComponent2;
        public RequireComponent(Type requiredComponent, Type requiredComponent2, Type requiredComponent3) : this(requiredComponent, requiredComponent2) => m_Type2 = requiredComponent3;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DisallowMultipleComponent : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ExecuteInEditMode : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
        public AddComponentMenu(string menuName, int order) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string menuName { get; set; }
        public string fileName { get; set; }
        public int order { get; set; }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class DefaultExecutionOrder : Attribute
    {
        public int order { get; }
        public DefaultExecutionOrder(int order) => this.order = order;
    }
}

namespace UnityEngine.Serialization
{
    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class FormerlySerializedAsAttribute : Attribute
    {
        public string oldName { get; }
        public FormerlySerializedAsAttribute(string oldName) => this.oldName = oldName;
    }
}

namespace UnityEngine.Assertions
{
    /// <summary>
    /// Has no members here, unlike Unity's Assert with IsTrue, AreEqual and its other checks.
    /// </summary>
    public static class Assert
    {
    }
}
