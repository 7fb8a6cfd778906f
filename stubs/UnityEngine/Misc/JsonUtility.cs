// Stand-in for UnityEngine.JsonUtility: Unity's serialization rules (public or [SerializeField] fields of [Serializable] types, arrays, List<T>, enums as numbers, Object refs as instance ids) on System.Text.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private const int MaxDepth = 10;
        private static readonly Assembly _engine = typeof(Object).Assembly;
        private static readonly Dictionary<Type, FieldInfo[]> _fields = new Dictionary<Type, FieldInfo[]>();

        public static string ToJson(object obj) { return ToJson(obj, false); }
        public static string ToJson(object obj, bool prettyPrint)
        {
            if (obj == null) return "";
            if (obj is Object o && IsEngineObject(o)) throw new ArgumentException("JsonUtility.ToJson does not support engine types.");
            var options = new JsonWriterOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
            byte[] compact;
            using (var stream = new MemoryStream())
            {
                using (var w = new Utf8JsonWriter(stream, options)) WriteObject(w, obj, 0);
                compact = stream.ToArray();
            }
            if (!prettyPrint) return Encoding.UTF8.GetString(compact);
            // Indenting a parsed copy keeps the numbers' text ("1.0") and lays raw values out like the rest.
            options.Indented = true;
            options.IndentSize = 4;
            using (var stream = new MemoryStream())
            using (JsonDocument doc = JsonDocument.Parse(compact))
            {
                using (var w = new Utf8JsonWriter(stream, options)) doc.RootElement.WriteTo(w);
                return Encoding.UTF8.GetString(stream.ToArray());
            }
        }

        /// <summary>
        /// When FromJson returns null for a null or empty json, this gives default(T), so a struct
        /// type comes back zeroed. Unity's FromJson&lt;T&gt; casts that null result directly, so
        /// the same call with a struct type throws there.
        /// </summary>
        public static T FromJson<T>(string json) { object o = FromJson(json, typeof(T)); return o == null ? default(T) : (T)o; }
        public static object FromJson(string json, Type type)
        {
            if (string.IsNullOrEmpty(json)) return null;
            if (type == null) throw new ArgumentNullException(nameof(type));
            if (typeof(Object).IsAssignableFrom(type)) throw new ArgumentException("Cannot deserialize JSON to new instances of type '" + type.Name + ".'");
            if (type.IsAbstract || type.IsInterface) throw new ArgumentException("Cannot deserialize JSON to an abstract type '" + type.Name + "'.");
            object target = Create(type);
            return Overwrite(json, target);
        }

        /// <summary>
        /// Unity exposes overwriting an existing object as the public FromJsonOverwrite. This stub
        /// has no such public method, so this path runs only from FromJson, on a freshly created
        /// target.
        /// </summary>
        private static object Overwrite(string json, object target)
        {
            try
            {
                using (JsonDocument doc = JsonDocument.Parse(json, new JsonDocumentOptions { AllowTrailingCommas = true, CommentHandling = JsonCommentHandling.Skip }))
                {
                    if (doc.RootElement.ValueKind != JsonValueKind.Object) throw new ArgumentException("JSON must represent an object type.");
                    return ReadInto(doc.RootElement, target, 0);
                }
            }
            catch (JsonException e) { throw new ArgumentException("JSON parse error: " + e.Message, e); }
        }

        #region rules
        private static bool IsEngineObject(Object o) { return !(o is MonoBehaviour) && !(o is ScriptableObject) || o.GetType().Assembly == _engine; }

        // Unity's built-in serializable values (Vector3, Color, Rect, AnimationCurve, ...): all their fields are data.
        private static bool IsBuiltin(Type t) { return t.Assembly == _engine && t.Namespace == "UnityEngine" && (t.IsValueType || t == typeof(AnimationCurve)) && !t.IsEnum; }

        private static bool IsList(Type t) { return t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>); }

        private static Type ElementType(Type t) { return t.IsArray ? t.GetElementType() : IsList(t) ? t.GetGenericArguments()[0] : null; }

        private static bool IsSerializableType(Type t, bool asElement = false)
        {
            if (t.IsPrimitive && t != typeof(IntPtr) && t != typeof(UIntPtr) || t == typeof(string) || t.IsEnum) return true;
            if (typeof(Object).IsAssignableFrom(t) || IsBuiltin(t)) return true;
            Type e = ElementType(t);
            if (e != null) return !asElement && (!t.IsArray || t.GetArrayRank() == 1) && IsSerializableType(e, true);
            if (t.IsGenericType || t.IsAbstract || t.IsInterface || typeof(Delegate).IsAssignableFrom(t) || t.IsPointer) return false;
            return t.IsDefined(typeof(SerializableAttribute), false) && (t.IsValueType || t.IsClass) && t != typeof(decimal) && t != typeof(DateTime) && t.Assembly != typeof(object).Assembly;
        }

        private static FieldInfo[] Fields(Type type)
        {
            lock (_fields)
            {
                if (_fields.TryGetValue(type, out FieldInfo[] cached)) return cached;
                var chain = new List<Type>();
                for (Type t = type; t != null && t != typeof(object) && t != typeof(ValueType) && t != typeof(MonoBehaviour) && t != typeof(ScriptableObject)
                     && t != typeof(Behaviour) && t != typeof(Component) && t != typeof(Object); t = t.BaseType) chain.Insert(0, t);
                var list = new List<FieldInfo>();
                foreach (Type t in chain)
                {
                    bool builtin = IsBuiltin(t);
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        if (f.IsInitOnly && !builtin || f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsLiteral) continue;
                        if (!builtin && !f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) continue;
                        if (!IsSerializableType(f.FieldType)) continue;
                        list.Add(f);
                    }
                }
                return _fields[type] = list.ToArray();
            }
        }

        private static object Create(Type t)
        {
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (t.IsArray) return Array.CreateInstance(t.GetElementType(), 0);
            ConstructorInfo ci = t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
            return ci != null ? ci.Invoke(null) : RuntimeHelpers.GetUninitializedObject(t);
        }
        #endregion

        #region writing
        private static void WriteObject(Utf8JsonWriter w, object obj, int depth)
        {
            w.WriteStartObject();
            if (depth <= MaxDepth)
                foreach (FieldInfo f in Fields(obj.GetType()))
                {
                    w.WritePropertyName(f.Name);
                    WriteValue(w, f.FieldType, f.GetValue(obj), depth);
                }
            w.WriteEndObject();
        }

        private static void WriteValue(Utf8JsonWriter w, Type type, object v, int depth)
        {
            if (type == typeof(string)) { w.WriteStringValue((string)v ?? ""); return; }
            if (type == typeof(bool)) { w.WriteBooleanValue((bool)v); return; }
            if (type == typeof(float)) { WriteReal(w, (float)v, ((float)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type == typeof(double)) { WriteReal(w, (double)v, ((double)v).ToString("R", CultureInfo.InvariantCulture)); return; }
            if (type.IsEnum) { w.WriteRawValue(Convert.ToInt64(v).ToString(CultureInfo.InvariantCulture)); return; }
            if (type == typeof(char)) { w.WriteNumberValue((char)v); return; }
            if (type.IsPrimitive) { w.WriteRawValue(Convert.ToString(v, CultureInfo.InvariantCulture)); return; }
            if (typeof(Object).IsAssignableFrom(type))
            {
                w.WriteStartObject();
                w.WriteNumber("instanceID", Object.Alive((Object)v) ? ((Object)v).GetInstanceID() : 0);
                w.WriteEndObject();
                return;
            }
            Type e = ElementType(type);
            if (e != null)
            {
                w.WriteStartArray();
                if (v != null && depth < MaxDepth) foreach (object item in (IEnumerable)v) WriteValue(w, e, item, depth + 1);
                w.WriteEndArray();
                return;
            }
            WriteObject(w, v ?? Create(type), depth + 1);
        }

        // Reals are written like Unity's writer: shortest round-trip form, always with a fraction ("1.0").
        private static void WriteReal(Utf8JsonWriter w, double value, string text)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) { w.WriteStringValue(text); return; }
            if (text.IndexOfAny(new[] { '.', 'E', 'e' }) < 0) text += ".0";
            w.WriteRawValue(text, true);
        }
        #endregion

        #region reading
        private static object ReadInto(JsonElement obj, object target, int depth)
        {
            if (depth > MaxDepth) return target;
            Type type = target.GetType();
            foreach (FieldInfo f in Fields(type))
            {
                if (!obj.TryGetProperty(f.Name, out JsonElement value)) continue;
                object current = f.GetValue(target);
                if (TryRead(value, f.FieldType, current, depth, out object result)) f.SetValue(target, result);
            }
            return target;
        }

        private static bool TryRead(JsonElement v, Type type, object current, int depth, out object result)
        {
            result = null;
            JsonValueKind k = v.ValueKind;
            if (type == typeof(string))
            {
                if (k == JsonValueKind.String) result = v.GetString();
                else if (k == JsonValueKind.Null) result = "";
                else if (k == JsonValueKind.Number || k == JsonValueKind.True || k == JsonValueKind.False) result = v.GetRawText();
                else return false;
                return true;
            }
            if (type == typeof(bool))
            {
                if (k == JsonValueKind.True || k == JsonValueKind.False) { result = k == JsonValueKind.True; return true; }
                if (k == JsonValueKind.Number) { result = v.GetDouble() != 0; return true; }
                return false;
            }
            if (type.IsEnum || type.IsPrimitive)
            {
                Type n = type.IsEnum ? Enum.GetUnderlyingType(type) : type;
                if (type.IsEnum && k == JsonValueKind.String)
                {
                    if (!Enum.TryParse(type, v.GetString(), true, out object named)) return false;
                    result = named;
                    return true;
                }
                if (!TryNumber(v, out double d)) return false;
                object number;
                try
                {
                    if (n == typeof(float) || n == typeof(double)) number = n == typeof(float) ? (object)(float)d : d;
                    else if (n == typeof(char)) number = (char)(long)d;
                    else if (v.ValueKind == JsonValueKind.Number && v.TryGetInt64(out long l)) number = Convert.ChangeType(l, n, CultureInfo.InvariantCulture);
                    else if (n == typeof(ulong) && v.ValueKind == JsonValueKind.Number && v.TryGetUInt64(out ulong ul)) number = ul;
                    else number = Convert.ChangeType(Math.Truncate(d), n, CultureInfo.InvariantCulture);
                }
                catch (OverflowException) { return false; }
                result = type.IsEnum ? Enum.ToObject(type, number) : number;
                return true;
            }
            if (typeof(Object).IsAssignableFrom(type))
            {
                if (k == JsonValueKind.Null) return true;
                if (k != JsonValueKind.Object || !v.TryGetProperty("instanceID", out JsonElement idEl) || !idEl.TryGetInt32(out int id)) return false;
                Object found = id == 0 ? null : FindInstance(id);
                result = found != null && type.IsInstanceOfType(found) ? found : null;
                return true;
            }
            Type e = ElementType(type);
            if (e != null)
            {
                if (k != JsonValueKind.Array) return false;
                var items = new List<object>();
                foreach (JsonElement item in v.EnumerateArray())
                    items.Add(depth < MaxDepth && TryRead(item, e, null, depth + 1, out object r) ? r : DefaultOf(e));
                if (type.IsArray)
                {
                    Array a = Array.CreateInstance(e, items.Count);
                    for (int i = 0; i < items.Count; i++) a.SetValue(items[i], i);
                    result = a;
                }
                else
                {
                    var list = (IList)Activator.CreateInstance(type);
                    foreach (object item in items) list.Add(item);
                    result = list;
                }
                return true;
            }
            if (k != JsonValueKind.Object) return false;
            object target = current ?? Create(type);
            result = ReadInto(v, target, depth + 1);
            return true;
        }

        private static object DefaultOf(Type t)
        {
            if (t == typeof(string)) return "";
            if (t.IsValueType) return Activator.CreateInstance(t);
            if (typeof(Object).IsAssignableFrom(t) || t.IsArray || IsList(t)) return null;
            return Create(t);
        }

        private static bool TryNumber(JsonElement v, out double d)
        {
            d = 0;
            switch (v.ValueKind)
            {
                case JsonValueKind.Number: d = v.GetDouble(); return true;
                case JsonValueKind.True: d = 1; return true;
                case JsonValueKind.False: return true;
                case JsonValueKind.String:
                    string s = v.GetString();
                    if (s == "Infinity") { d = double.PositiveInfinity; return true; }
                    if (s == "-Infinity") { d = double.NegativeInfinity; return true; }
                    return double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out d);
                default: return false;
            }
        }

        private static Object FindInstance(int id)
        {
            foreach (GameObject g in Engine.objects) if (g.GetInstanceID() == id && Object.Alive(g)) return g;
            foreach (Component c in Engine.components) if (c.GetInstanceID() == id && Object.Alive(c)) return c;
            return null;
        }
        #endregion
    }
}
