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

        public static implicit operator MessagePackObject(int value)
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
            if (m_value is byte[] a && other.m_value is byte[] b) return a.SequenceEqual(b);
            if (m_value is IList<MessagePackObject> la && other.m_value is IList<MessagePackObject> lb) return la.SequenceEqual(lb);
            if (m_value is MessagePackObjectDictionary da && other.m_value is MessagePackObjectDictionary db)
            {
                return da.Count == db.Count && da.All(kv => db.TryGetValue(kv.Key, out MessagePackObject v) && v.Equals(kv.Value));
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
            if (m_value is byte[] bytes) return bytes.Length;
            if (m_value is IList<MessagePackObject> || m_value is MessagePackObjectDictionary) return m_value.GetType().GetHashCode();
            return m_value.GetHashCode();
        }

        private static bool IsNumber(object value)
        {
            return value is long || value is ulong || value is float || value is double;
        }

        // As MsgPack.Cli: nil is empty, a string is itself, containers are written like JSON.
        public override string ToString()
        {
            var sb = new StringBuilder();
            Write(sb, false);
            return sb.ToString();
        }

        private void Write(StringBuilder sb, bool quote)
        {
            if (m_value == null)
            {
                sb.Append(quote ? "null" : string.Empty);
            }
            else if (m_value is bool b)
            {
                sb.Append(b ? "true" : "false");
            }
            else if (m_value is string || m_value is byte[])
            {
                string s = m_value as string ?? Encoding.UTF8.GetString((byte[])m_value);
                sb.Append(quote ? "\"" + s.Replace("\\", "\\\\").Replace("\"", "\\\"") + "\"" : s);
            }
            else if (m_value is IList<MessagePackObject> list)
            {
                sb.Append('[');
                for (int i = 0; i < list.Count; i++)
                {
                    if (i > 0) sb.Append(", ");
                    list[i].Write(sb, true);
                }
                sb.Append(']');
            }
            else if (m_value is MessagePackObjectDictionary dict)
            {
                sb.Append('{');
                bool first = true;
                foreach (var kv in dict)
                {
                    sb.Append(first ? " " : ", ");
                    first = false;
                    kv.Key.Write(sb, true);
                    sb.Append(" : ");
                    kv.Value.Write(sb, true);
                }
                sb.Append(first ? "}" : " }");
            }
            else
            {
                sb.Append(Convert.ToString(m_value, CultureInfo.InvariantCulture));
            }
        }
    }
}
