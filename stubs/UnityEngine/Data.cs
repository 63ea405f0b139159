// Stand-in for the Unity engine: PlayerPrefs (a JSON file in Application.persistentDataPath) and
// JsonUtility (Unity's field rules; the JSON itself is read and written by System.Text.Json).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";
        // int, float or string values; null until first needed.
        private static Dictionary<string, object> _values;

        internal static void Forget()
        {
            _values = null;
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, FileName); }
        }

        private static Dictionary<string, object> Values
        {
            get
            {
                if (_values == null)
                {
                    _values = new Dictionary<string, object>();
                    Read();
                }
                return _values;
            }
        }

        private static void Read()
        {
            if (!File.Exists(FilePath))
            {
                return;
            }
            JsonObject root = JsonNode.Parse(File.ReadAllText(FilePath)) as JsonObject;
            if (root == null)
            {
                return;
            }
            foreach (KeyValuePair<string, JsonNode> kv in Section(root, "ints"))
            {
                _values[kv.Key] = kv.Value.GetValue<int>();
            }
            foreach (KeyValuePair<string, JsonNode> kv in Section(root, "floats"))
            {
                _values[kv.Key] = kv.Value.GetValue<float>();
            }
            foreach (KeyValuePair<string, JsonNode> kv in Section(root, "strings"))
            {
                _values[kv.Key] = kv.Value.GetValue<string>();
            }
        }

        private static JsonObject Section(JsonObject root, string name)
        {
            return root[name] as JsonObject ?? new JsonObject();
        }

        private static void Write()
        {
            JsonObject ints = new JsonObject();
            JsonObject floats = new JsonObject();
            JsonObject strings = new JsonObject();
            foreach (KeyValuePair<string, object> kv in Values)
            {
                if (kv.Value is int i)
                {
                    ints[kv.Key] = i;
                }
                else if (kv.Value is float f)
                {
                    floats[kv.Key] = f;
                }
                else
                {
                    strings[kv.Key] = (string)kv.Value;
                }
            }
            JsonObject root = new JsonObject { ["ints"] = ints, ["floats"] = floats, ["strings"] = strings };
            Directory.CreateDirectory(Application.persistentDataPath);
            File.WriteAllText(FilePath, root.ToJsonString(new JsonSerializerOptions { WriteIndented = true }));
        }

        /// <summary>
        /// Each of these changes (and DeleteKey and DeleteAll) writes the whole file at once. Unity
        /// keeps PlayerPrefs changes in memory and by default writes them to disk only on Save or
        /// when the application quits.
        /// </summary>
        private static void Set(string key, object value)
        {
            Values[key] = value;
            Write();
        }

        public static int GetInt(string key, int defaultValue = 0)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is int i ? i : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value);
        }

        public static float GetFloat(string key, float defaultValue = 0f)
        {
            object v;
            return Values.TryGetValue(key, out v) && v is float f ? f : defaultValue;
        }

        public static void SetFloat(string key, float value)
        {
            Set(key, value);
        }

        public static string GetString(string key, string defaultValue = "")
        {
            object v;
            return Values.TryGetValue(key, out v) && v is string s ? s : defaultValue;
        }

        public static void SetString(string key, string value)
        {
            Set(key, value ?? "");
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void DeleteKey(string key)
        {
            if (Values.Remove(key))
            {
                Write();
            }
        }

        public static void DeleteAll()
        {
            Values.Clear();
            Write();
        }

        public static void Save()
        {
            Write();
        }
    }

    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj)
        {
            return ToJson(obj, false);
        }

        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null)
            {
                return "";
            }
            using (MemoryStream ms = new MemoryStream())
            {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = prettyPrint, IndentSize = 4 }))
                {
                    WriteObject(w, obj, obj.GetType(), 0);
                }
                return Encoding.UTF8.GetString(ms.ToArray());
            }
        }

        public static T FromJson<T>(string json)
        {
            return (T)FromJson(json, typeof(T));
        }

        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json))
            {
                return null;
            }
            // Any type that has a constructor is created here, MonoBehaviour and ScriptableObject
            // types included. Unity's FromJson refuses types derived from UnityEngine.Object and
            // leaves those to FromJsonOverwrite.
            object obj = Activator.CreateInstance(type, true);
            return ReadObject(Parse(json), type, obj);
        }

        public static void FromJsonOverwrite(string json, object objectToOverwrite)
        {
            if (string.IsNullOrEmpty(json) || objectToOverwrite == null)
            {
                return;
            }
            ReadObject(Parse(json), objectToOverwrite.GetType(), objectToOverwrite);
        }

        private static JsonObject Parse(string json)
        {
            JsonObject node = JsonNode.Parse(json, null, new JsonDocumentOptions { AllowTrailingCommas = true }) as JsonObject;
            if (node == null)
            {
                throw new ArgumentException("JSON parse error: the JSON text is not an object.");
            }
            return node;
        }

        // Unity's rule: public or [SerializeField] instance fields, not [NonSerialized], not
        // readonly, of a type Unity serializes; base class fields first.
        private static FieldInfo[] Fields(Type type)
        {
            FieldInfo[] result;
            if (_fields.TryGetValue(type, out result))
            {
                return result;
            }
            List<Type> chain = new List<Type>();
            for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(Object)
                && t != typeof(Component) && t != typeof(Behaviour) && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                chain.Insert(0, t);
            }
            List<FieldInfo> list = new List<FieldInfo>();
            foreach (Type t in chain)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsLiteral || f.IsInitOnly || f.IsNotSerialized)
                    {
                        continue;
                    }
                    if (!f.IsPublic && !f.IsDefined(typeof(SerializeField), false))
                    {
                        continue;
                    }
                    if (!IsSerializableType(f.FieldType, true))
                    {
                        continue;
                    }
                    list.Add(f);
                }
            }
            result = list.ToArray();
            _fields[type] = result;
            return result;
        }

        private static Type ElementType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 ? t.GetElementType() : null;
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return t.GetGenericArguments()[0];
            }
            return null;
        }

        private static bool IsSerializableType(Type t, bool allowCollection)
        {
            if (t.IsPrimitive || t.IsEnum || t == typeof(string))
            {
                return t != typeof(IntPtr) && t != typeof(UIntPtr);
            }
            // Fields of UnityEngine.Object types are left out here, so ToJson does not write them
            // and FromJson does not read them. Unity's JsonUtility writes such references by
            // recording each referenced object's instance ID.
            if (typeof(Object).IsAssignableFrom(t) || typeof(Delegate).IsAssignableFrom(t))
            {
                return false;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                return allowCollection && IsSerializableType(element, false);
            }
            if (t.IsArray || t.IsAbstract || t.IsInterface || t.IsGenericTypeDefinition)
            {
                return false;
            }
            if (t.IsValueType && t.Namespace == "UnityEngine")
            {
                return true;
            }
            string ns = t.Namespace ?? "";
            return (t.Attributes & TypeAttributes.Serializable) != 0 && !ns.StartsWith("System", StringComparison.Ordinal);
        }

        private static void WriteObject(Utf8JsonWriter w, object obj, Type type, int depth)
        {
            w.WriteStartObject();
            foreach (FieldInfo f in Fields(type))
            {
                if (depth >= MaxDepth && !IsLeaf(f.FieldType))
                {
                    continue;
                }
                w.WritePropertyName(f.Name);
                WriteValue(w, f.GetValue(obj), f.FieldType, depth);
            }
            w.WriteEndObject();
        }

        private static bool IsLeaf(Type t)
        {
            return t.IsPrimitive || t.IsEnum || t == typeof(string);
        }

        private static void WriteValue(Utf8JsonWriter w, object v, Type t, int depth)
        {
            if (t == typeof(string))
            {
                w.WriteStringValue((string)v ?? "");
            }
            else if (t == typeof(bool))
            {
                w.WriteBooleanValue((bool)v);
            }
            else if (t.IsEnum)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (t == typeof(float) || t == typeof(double))
            {
                double d = Convert.ToDouble(v);
                if (double.IsNaN(d) || double.IsInfinity(d))
                {
                    w.WriteNumberValue(0);
                }
                else if (t == typeof(float))
                {
                    w.WriteNumberValue((float)v);
                }
                else
                {
                    w.WriteNumberValue(d);
                }
            }
            else if (t == typeof(ulong))
            {
                w.WriteNumberValue((ulong)v);
            }
            else if (t.IsPrimitive)
            {
                w.WriteNumberValue(Convert.ToInt64(v));
            }
            else if (ElementType(t) != null)
            {
                Type element = ElementType(t);
                w.WriteStartArray();
                if (v != null)
                {
                    foreach (object e in (IEnumerable)v)
                    {
                        WriteValue(w, e, element, depth);
                    }
                }
                w.WriteEndArray();
            }
            else
            {
                // A null nested object is written as a default one, as Unity does.
                object o = v ?? Activator.CreateInstance(t, true);
                WriteObject(w, o, t, depth + 1);
            }
        }

        private static object ReadObject(JsonObject node, Type type, object target)
        {
            foreach (FieldInfo f in Fields(type))
            {
                JsonNode value;
                if (!node.TryGetPropertyValue(f.Name, out value))
                {
                    continue;
                }
                f.SetValue(target, ReadValue(value, f.FieldType, f.GetValue(target)));
            }
            return target;
        }

        private static object ReadValue(JsonNode n, Type t, object existing)
        {
            if (n == null)
            {
                return t.IsValueType ? Activator.CreateInstance(t) : null;
            }
            Type element = ElementType(t);
            if (element != null)
            {
                JsonArray arr = n as JsonArray ?? new JsonArray();
                if (t.IsArray)
                {
                    Array a = Array.CreateInstance(element, arr.Count);
                    for (int i = 0; i < arr.Count; i++)
                    {
                        a.SetValue(ReadValue(arr[i], element, null), i);
                    }
                    return a;
                }
                IList list = (IList)Activator.CreateInstance(t);
                foreach (JsonNode e in arr)
                {
                    list.Add(ReadValue(e, element, null));
                }
                return list;
            }
            if (n is JsonObject obj)
            {
                if (IsLeaf(t))
                {
                    return existing;
                }
                object target = existing ?? Activator.CreateInstance(t, true);
                return ReadObject(obj, t, target);
            }
            JsonElement el = n.GetValue<JsonElement>();
            if (t == typeof(string))
            {
                return el.ValueKind == JsonValueKind.String ? el.GetString() : el.GetRawText();
            }
            if (t == typeof(bool))
            {
                if (el.ValueKind == JsonValueKind.True || el.ValueKind == JsonValueKind.False)
                {
                    return el.GetBoolean();
                }
                return el.ValueKind == JsonValueKind.Number && el.GetDouble() != 0;
            }
            if (t.IsEnum)
            {
                if (el.ValueKind == JsonValueKind.String)
                {
                    return Enum.Parse(t, el.GetString());
                }
                return Enum.ToObject(t, (long)el.GetDouble());
            }
            if (t.IsPrimitive)
            {
                double d = el.ValueKind == JsonValueKind.String
                    ? double.Parse(el.GetString(), System.Globalization.CultureInfo.InvariantCulture)
                    : el.GetDouble();
                if (t == typeof(float) || t == typeof(double))
                {
                    return Convert.ChangeType(d, t);
                }
                long l;
                if (el.ValueKind == JsonValueKind.Number && el.TryGetInt64(out l))
                {
                    return Convert.ChangeType(l, t);
                }
                return Convert.ChangeType((long)d, t);
            }
            return existing;
        }
    }
}
