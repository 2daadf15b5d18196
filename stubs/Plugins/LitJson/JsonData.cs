// Stand-in for LitJson's JsonData: a JSON value (object, array, string, int, long, double or boolean) read or built by the app.
using System;
using System.Collections.Generic;
using System.IO;

namespace LitJson
{
    public class JsonData
    {
        // Dictionary<string, JsonData> (object), List<JsonData> (array), string, int, long, double or bool
        internal readonly object m_value;

        internal JsonData(object value)
        {
            m_value = value;
        }

        public bool IsString
        {
            get { return m_value is string; }
        }

        public bool IsInt
        {
            get { return m_value is int; }
        }

        public bool IsDouble
        {
            get { return m_value is double; }
        }

        public bool IsBoolean
        {
            get { return m_value is bool; }
        }

        public ICollection<string> Keys
        {
            get { return Object.Keys; }
        }

        public JsonData this[string name]
        {
            get { return Object[name]; }
            set { Object[name] = value; }
        }

        private Dictionary<string, JsonData> Object
        {
            get
            {
                if (m_value is Dictionary<string, JsonData> obj) return obj;
                throw new InvalidOperationException("Instance of JsonData is not a dictionary");
            }
        }

        public string ToJson()
        {
            var sw = new StringWriter();
            JsonMapper.WriteValue(this, new JsonWriter(sw), 0);
            return sw.ToString();
        }

        public static implicit operator JsonData(bool value)
        {
            return new JsonData((object)value);
        }

        public static implicit operator JsonData(int value)
        {
            return new JsonData((object)value);
        }

        public static implicit operator JsonData(double value)
        {
            return new JsonData((object)value);
        }

        public static implicit operator JsonData(string value)
        {
            return new JsonData((object)value);
        }

        public static explicit operator string(JsonData data)
        {
            if (data.m_value is string s) return s;
            throw new InvalidCastException("Instance of JsonData doesn't hold a string");
        }

        public static explicit operator int(JsonData data)
        {
            if (data.m_value is int i) return i;
            throw new InvalidCastException("Instance of JsonData doesn't hold an int");
        }

        public static explicit operator bool(JsonData data)
        {
            if (data.m_value is bool b) return b;
            throw new InvalidCastException("Instance of JsonData doesn't hold a boolean");
        }

        public static explicit operator double(JsonData data)
        {
            if (data.m_value is double d) return d;
            throw new InvalidCastException("Instance of JsonData doesn't hold a double");
        }
    }
}
