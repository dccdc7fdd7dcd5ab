// Stand-in for the Unity engine's JsonUtility: the public and [SerializeField] fields of [Serializable] types, with
// lists, arrays and nested types, written and read as the engine's serializer does (a null string writes "", a null
// list or array writes [], a null nested object writes its defaults; fields missing from the text keep their defaults).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace UnityEngine
{
    public static class JsonUtility
    {
        static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

        public static string ToJson(object obj) => obj == null ? "" : Write(obj, obj.GetType(), 0).ToJsonString(plain);

        public static T FromJson<T>(string json) => (T)Read(JsonNode.Parse(json), typeof(T), 0);

        static IEnumerable<FieldInfo> Fields(Type type)
        {
            var chain = new List<Type>();
            for (var t = type; t != null && t != typeof(object) && t != typeof(ValueType); t = t.BaseType) chain.Insert(0, t);
            foreach (var t in chain)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsDefined(typeof(NonSerializedAttribute)) || f.IsInitOnly || !(f.IsPublic || f.IsDefined(typeof(SerializeField)))) continue;
                    // Fields that hold UnityEngine.Object references are left out of both writing
                    // and reading, whereas Unity writes such a reference as an instanceID.
                    if (typeof(Object).IsAssignableFrom(f.FieldType) || typeof(Delegate).IsAssignableFrom(f.FieldType)) continue;
                    if (IsValue(f.FieldType) || f.FieldType.IsValueType || ElementType(f.FieldType) != null || f.FieldType.IsDefined(typeof(SerializableAttribute), false)) yield return f;
                }
            }
        }

        static bool IsValue(Type t) => t.IsPrimitive || t.IsEnum || t == typeof(string);

        static Type ElementType(Type t) =>
            t.IsArray ? t.GetElementType() : t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>) ? t.GetGenericArguments()[0] : null;

        static JsonNode Write(object value, Type type, int depth)
        {
            if (type == typeof(string)) return JsonValue.Create((string)value ?? "");
            if (type.IsEnum) return JsonValue.Create(Convert.ToInt64(value));
            if (type.IsPrimitive) return JsonSerializer.SerializeToNode(value, type);
            var element = ElementType(type);
            // Lists or arrays whose elements are themselves lists or arrays are written and read
            // recursively here, whereas Unity does not serialize nested collections.
            if (element != null)
            {
                var array = new JsonArray();
                if (value != null) foreach (var item in (IEnumerable)value) array.Add(Write(item, element, depth + 1));
                return array;
            }
            var obj = new JsonObject();
            if (depth > 10) return obj;
            value ??= Activator.CreateInstance(type, true);
            foreach (var f in Fields(type)) obj[f.Name] = Write(f.GetValue(value), f.FieldType, depth + 1);
            return obj;
        }

        static object Read(JsonNode node, Type type, int depth)
        {
            if (type == typeof(string)) return node?.GetValue<string>();
            if (IsValue(type)) return node == null ? Activator.CreateInstance(type) : node.Deserialize(type);
            var element = ElementType(type);
            if (element != null)
            {
                var items = new List<object>();
                if (node is JsonArray array) foreach (var item in array) items.Add(Read(item, element, depth + 1));
                if (type.IsArray)
                {
                    var result = Array.CreateInstance(element, items.Count);
                    for (int i = 0; i < items.Count; i++) result.SetValue(items[i], i);
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                foreach (var item in items) list.Add(item);
                return list;
            }
            object obj = Activator.CreateInstance(type, true);
            if (node is JsonObject fields && depth <= 10)
            {
                foreach (var f in Fields(type))
                {
                    if (fields.TryGetPropertyValue(f.Name, out var v)) f.SetValue(obj, Read(v, f.FieldType, depth + 1));
                }
            }
            return obj;
        }
    }
}
