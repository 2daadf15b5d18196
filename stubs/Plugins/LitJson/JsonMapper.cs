// Stand-in for LitJson's JsonMapper: objects to JSON and back by their public fields and properties (exact names), JSON text read and written by Newtonsoft.Json.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using Newtonsoft.Json.Linq;

namespace LitJson
{
    public delegate void ExporterFunc<T>(T obj, JsonWriter writer);

    public delegate TValue ImporterFunc<TJson, TValue>(TJson input);

    public static class JsonMapper
    {
        private const int MaxDepth = 100;

        private static readonly Dictionary<Type, Action<object, JsonWriter>> s_Exporters = new Dictionary<Type, Action<object, JsonWriter>>();
        private static readonly Dictionary<(Type, Type), Func<object, object>> s_Importers = new Dictionary<(Type, Type), Func<object, object>>();

        public static void RegisterExporter<T>(ExporterFunc<T> exporter)
        {
            s_Exporters[typeof(T)] = (obj, writer) => exporter((T)obj, writer);
        }

        public static void RegisterImporter<TJson, TValue>(ImporterFunc<TJson, TValue> importer)
        {
            s_Importers[(typeof(TJson), typeof(TValue))] = input => importer((TJson)input);
        }

        public static string ToJson(object obj)
        {
            var sw = new StringWriter(CultureInfo.InvariantCulture);
            var writer = new JsonWriter(sw);
            WriteValue(obj, writer, 0);
            writer.m_writer.Flush();
            return sw.ToString();
        }

        public static JsonData ToObject(string json)
        {
            return (JsonData)ReadValue(typeof(JsonData), Parse(json));
        }

        public static T ToObject<T>(string json)
        {
            return (T)ReadValue(typeof(T), Parse(json));
        }

        private static JToken Parse(string json)
        {
            var reader = new Newtonsoft.Json.JsonTextReader(new StringReader(json)) { DateParseHandling = Newtonsoft.Json.DateParseHandling.None };
            return JToken.ReadFrom(reader);
        }

        internal static void WriteValue(object obj, JsonWriter writer, int depth)
        {
            var w = writer.m_writer;
            if (depth > MaxDepth)
            {
                throw new InvalidOperationException("Max allowed object depth reached while trying to export from type " + obj.GetType());
            }
            switch (obj)
            {
                case null: w.WriteNull(); return;
                case JsonData data: WriteValue(data.m_value, writer, depth); return;
                case string s: w.WriteValue(s); return;
                case double d: w.WriteValue(d); return;
                case int i: w.WriteValue(i); return;
                case bool b: w.WriteValue(b); return;
                case long l: w.WriteValue(l); return;
                case IList list:
                    w.WriteStartArray();
                    foreach (object item in list)
                    {
                        WriteValue(item, writer, depth + 1);
                    }
                    w.WriteEndArray();
                    return;
                case IDictionary dict:
                    w.WriteStartObject();
                    foreach (DictionaryEntry entry in dict)
                    {
                        w.WritePropertyName(Convert.ToString(entry.Key, CultureInfo.InvariantCulture));
                        WriteValue(entry.Value, writer, depth + 1);
                    }
                    w.WriteEndObject();
                    return;
            }
            Type type = obj.GetType();
            if (s_Exporters.TryGetValue(type, out Action<object, JsonWriter> exporter))
            {
                exporter(obj, writer);
            }
            else if (obj is Enum)
            {
                w.WriteValue(Convert.ToInt64(obj));
            }
            else if (type.IsPrimitive || obj is decimal)
            {
                w.WriteValue(obj);
            }
            else
            {
                w.WriteStartObject();
                foreach (PropertyInfo property in type.GetProperties(BindingFlags.Public | BindingFlags.Instance))
                {
                    if (property.CanRead && property.GetIndexParameters().Length == 0)
                    {
                        w.WritePropertyName(property.Name);
                        WriteValue(property.GetValue(obj), writer, depth + 1);
                    }
                }
                foreach (FieldInfo field in type.GetFields(BindingFlags.Public | BindingFlags.Instance))
                {
                    w.WritePropertyName(field.Name);
                    WriteValue(field.GetValue(obj), writer, depth + 1);
                }
                w.WriteEndObject();
            }
        }

        private static object ReadValue(Type type, JToken token)
        {
            if (token.Type == JTokenType.Null)
            {
                if (type.IsValueType && Nullable.GetUnderlyingType(type) == null)
                {
                    throw new InvalidCastException("Can't assign null to an instance of type " + type);
                }
                return null;
            }
            if (type == typeof(JsonData))
            {
                return ToJsonData(token);
            }
            if (token is JObject obj)
            {
                if (typeof(IDictionary).IsAssignableFrom(type))
                {
                    var dict = (IDictionary)Activator.CreateInstance(type);
                    Type valueType = type.IsGenericType ? type.GetGenericArguments()[1] : typeof(object);
                    foreach (JProperty p in obj.Properties())
                    {
                        dict[p.Name] = ReadValue(valueType, p.Value);
                    }
                    return dict;
                }
                object instance = Activator.CreateInstance(type);
                foreach (JProperty p in obj.Properties())
                {
                    FieldInfo field = type.GetField(p.Name, BindingFlags.Public | BindingFlags.Instance);
                    PropertyInfo property = type.GetProperty(p.Name, BindingFlags.Public | BindingFlags.Instance);
                    if (field != null)
                    {
                        field.SetValue(instance, ReadValue(field.FieldType, p.Value));
                    }
                    else if (property != null && property.CanWrite)
                    {
                        property.SetValue(instance, ReadValue(property.PropertyType, p.Value));
                    }
                }
                return instance;
            }
            if (token is JArray array)
            {
                if (type.IsArray)
                {
                    var result = Array.CreateInstance(type.GetElementType(), array.Count);
                    for (int i = 0; i < array.Count; i++)
                    {
                        result.SetValue(ReadValue(type.GetElementType(), array[i]), i);
                    }
                    return result;
                }
                var list = (IList)Activator.CreateInstance(type);
                Type itemType = type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object);
                foreach (JToken item in array)
                {
                    list.Add(ReadValue(itemType, item));
                }
                return list;
            }
            object value = Primitive(token);
            Type jsonType = value.GetType();
            Type target = Nullable.GetUnderlyingType(type) ?? type;
            if (type.IsAssignableFrom(jsonType))
            {
                return value;
            }
            if (s_Importers.TryGetValue((jsonType, type), out Func<object, object> importer))
            {
                return importer(value);
            }
            if (target.IsEnum && !(value is string))
            {
                return Enum.ToObject(target, value);
            }
            if ((target.IsPrimitive || target == typeof(decimal)) && !(value is string) && !(value is bool))
            {
                return Convert.ChangeType(value, target, CultureInfo.InvariantCulture);
            }
            throw new InvalidCastException(string.Format("Can't assign value '{0}' (type {1}) to type {2}", value, jsonType, type));
        }

        private static JsonData ToJsonData(JToken token)
        {
            switch (token)
            {
                case JObject obj:
                    var dict = new Dictionary<string, JsonData>();
                    foreach (JProperty p in obj.Properties())
                    {
                        dict[p.Name] = ToJsonData(p.Value);
                    }
                    return new JsonData(dict);
                case JArray array:
                    var list = new List<JsonData>();
                    foreach (JToken item in array)
                    {
                        list.Add(ToJsonData(item));
                    }
                    return new JsonData(list);
                default:
                    return token.Type == JTokenType.Null ? null : new JsonData(Primitive(token));
            }
        }

        // As LitJson's reader: an integer is an int when it fits, else a long; a real is a double.
        private static object Primitive(JToken token)
        {
            object value = ((JValue)token).Value;
            if (value is long l && l >= int.MinValue && l <= int.MaxValue)
            {
                return (int)l;
            }
            if (value is string || value is bool || value is long || value is double)
            {
                return value;
            }
            throw new InvalidCastException("Unsupported JSON value " + token);
        }
    }
}
