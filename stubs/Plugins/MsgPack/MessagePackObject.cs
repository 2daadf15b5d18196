// Stand-in for MsgPack.Cli's MessagePackObject: one MessagePack value (nil, bool, integer, float, string, binary, array or map) with MsgPack.Cli's strict accessors.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace MsgPack
{
    public struct MessagePackObject : IEquatable<MessagePackObject>
    {
        // null (nil), bool, long, ulong (above long.MaxValue), float, double, string, byte[],
        // IList<MessagePackObject> or MessagePackObjectDictionary
        private readonly object m_value;

        private MessagePackObject(object value)
        {
            m_value = value;
        }

        public MessagePackObject(bool value) : this((object)value) { }
        public MessagePackObject(int value) : this((object)(long)value) { }
        public MessagePackObject(string value) : this((object)value) { }
        public MessagePackObject(IList<MessagePackObject> value) : this((object)value) { }
        public MessagePackObject(MessagePackObjectDictionary value) : this((object)value) { }

        internal static MessagePackObject FromRaw(object value)
        {
            return new MessagePackObject(value);
        }

        internal object Value
        {
            get { return m_value; }
        }

        public bool IsDictionary
        {
            get { return m_value is MessagePackObjectDictionary; }
        }

        public string AsString()
        {
            if (m_value == null || m_value is string) return (string)m_value;
            if (m_value is byte[] bytes) return new UTF8Encoding(false, true).GetString(bytes);
            throw CannotConvert("String");
        }

        public int AsInt32()
        {
            if (m_value is long l && l >= int.MinValue && l <= int.MaxValue) return (int)l;
            throw CannotConvert("Int32");
        }

        public bool AsBoolean()
        {
            if (m_value is bool b) return b;
            throw CannotConvert("Boolean");
        }

        public IList<MessagePackObject> AsList()
        {
            if (m_value == null || m_value is IList<MessagePackObject>) return (IList<MessagePackObject>)m_value;
            throw CannotConvert("List");
        }

        public MessagePackObjectDictionary AsDictionary()
        {
            if (m_value == null || m_value is MessagePackObjectDictionary) return (MessagePackObjectDictionary)m_value;
            throw CannotConvert("Dictionary");
        }

        private InvalidOperationException CannotConvert(string type)
        {
            return new InvalidOperationException(string.Format("Do not convert {0} MessagePackObject to {1}.", m_value == null ? "nil" : m_value.GetType().Name, type));
        }

        public static implicit operator MessagePackObject(bool value)
        {
            return new MessagePackObject(value);
        }

        public static implicit operator MessagePackObject(string value)
        {
            return new MessagePackObject(value);
        }

        public static bool operator ==(MessagePackObject left, MessagePackObject right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(MessagePackObject left, MessagePackObject right)
        {
            return !left.Equals(right);
        }

        public bool Equals(MessagePackObject other)
        {
            if (m_value == null || other.m_value == null) return m_value == other.m_value;
            if (IsNumber(m_value) && IsNumber(other.m_value))
            {
                if (m_value is float || m_value is double || other.m_value is float || other.m_value is double)
                {
                    return Convert.ToDouble(m_value) == Convert.ToDouble(other.m_value);
                }
                return m_value.Equals(other.m_value);
            }
            return m_value.Equals(other.m_value);
        }

        public override bool Equals(object obj)
        {
            return obj is MessagePackObject other && Equals(other);
        }

        public override int GetHashCode()
        {
            if (m_value == null) return 0;
            if (IsNumber(m_value)) return Convert.ToDouble(m_value).GetHashCode();
            return m_value.GetHashCode();
        }

        private static bool IsNumber(object value)
        {
            return value is long || value is ulong || value is float || value is double;
        }

        // As MsgPack.Cli: nil is empty, a string is itself, containers are written like JSON.
        public override string ToString()
        {
            switch (m_value)
            {
                case null: return string.Empty;
                case bool b: return b ? "true" : "false";
                case byte[] bytes: return Encoding.UTF8.GetString(bytes);
                case MessagePackObjectDictionary dict: return "{" + string.Join(", ", dict.Select(kv => Quoted(kv.Key) + " : " + Quoted(kv.Value))) + "}";
                case IList<MessagePackObject> list: return "[" + string.Join(", ", list.Select(Quoted)) + "]";
                default: return Convert.ToString(m_value, CultureInfo.InvariantCulture);
            }
        }

        private static string Quoted(MessagePackObject obj)
        {
            if (obj.m_value == null) return "null";
            return obj.m_value is string || obj.m_value is byte[] ? "\"" + obj + "\"" : obj.ToString();
        }
    }
}
