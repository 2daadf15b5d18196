// Stand-in for MsgPack.Cli's MessagePackSerializer: packs and unpacks MessagePackObject trees, the wire format written and read by the MessagePack package.
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using MessagePack;

namespace MsgPack.Serialization
{
    public abstract class MessagePackSerializer
    {
        public static MessagePackSerializer<T> Get<T>()
        {
            return Get<T>(SerializationContext.Default);
        }

        public static MessagePackSerializer<T> Get<T>(SerializationContext context)
        {
            if (typeof(T) != typeof(MessagePackObject))
            {
                throw new NotSupportedException("Only MessagePackObject trees are serialized: " + typeof(T));
            }
            return new MessagePackSerializer<T>();
        }

        internal static void Write(ref MessagePackWriter writer, MessagePackObject obj)
        {
            switch (obj.Value)
            {
                case null: writer.WriteNil(); break;
                case bool b: writer.Write(b); break;
                case long l: writer.Write(l); break;
                case ulong u: writer.Write(u); break;
                case float f: writer.Write(f); break;
                case double d: writer.Write(d); break;
                case string s: writer.Write(s); break;
                case byte[] bytes: writer.Write(bytes); break;
                case MessagePackObjectDictionary dict:
                    writer.WriteMapHeader(dict.Count);
                    foreach (var kv in dict)
                    {
                        Write(ref writer, kv.Key);
                        Write(ref writer, kv.Value);
                    }
                    break;
                case IList<MessagePackObject> list:
                    writer.WriteArrayHeader(list.Count);
                    foreach (var item in list)
                    {
                        Write(ref writer, item);
                    }
                    break;
            }
        }

        internal static MessagePackObject Read(ref MessagePackReader reader)
        {
            switch (reader.NextMessagePackType)
            {
                case MessagePackType.Nil:
                    reader.ReadNil();
                    return new MessagePackObject();
                case MessagePackType.Boolean:
                    return reader.ReadBoolean();
                case MessagePackType.Integer:
                    if (reader.NextCode == MessagePackCode.UInt64)
                    {
                        ulong u = reader.ReadUInt64();
                        return MessagePackObject.FromRaw(u > long.MaxValue ? (object)u : (long)u);
                    }
                    return MessagePackObject.FromRaw(reader.ReadInt64());
                case MessagePackType.Float:
                    return MessagePackObject.FromRaw(reader.NextCode == MessagePackCode.Float32 ? (object)reader.ReadSingle() : reader.ReadDouble());
                case MessagePackType.String:
                    return reader.ReadString();
                case MessagePackType.Binary:
                    return MessagePackObject.FromRaw(reader.ReadBytes().Value.ToArray());
                case MessagePackType.Array:
                    int count = reader.ReadArrayHeader();
                    var list = new List<MessagePackObject>(count);
                    for (int i = 0; i < count; i++)
                    {
                        list.Add(Read(ref reader));
                    }
                    return new MessagePackObject(list);
                case MessagePackType.Map:
                    int pairs = reader.ReadMapHeader();
                    var dict = new MessagePackObjectDictionary();
                    for (int i = 0; i < pairs; i++)
                    {
                        var key = Read(ref reader);
                        dict[key] = Read(ref reader);
                    }
                    return new MessagePackObject(dict);
                default:
                    throw new InvalidDataException("Unsupported MessagePack type " + reader.NextMessagePackType);
            }
        }
    }

    public class MessagePackSerializer<T> : MessagePackSerializer
    {
        internal MessagePackSerializer()
        {
        }

        public void Pack(Stream stream, T objectTree)
        {
            var buffer = new ArrayBufferWriter<byte>();
            var writer = new MessagePackWriter(buffer);
            Write(ref writer, (MessagePackObject)(object)objectTree);
            writer.Flush();
            stream.Write(buffer.WrittenSpan);
        }

        public T Unpack(Stream stream)
        {
            var ms = new MemoryStream();
            stream.CopyTo(ms);
            var reader = new MessagePackReader(new ReadOnlyMemory<byte>(ms.GetBuffer(), 0, (int)ms.Length));
            if (reader.End)
            {
                throw new InvalidDataException("No MessagePack object in the stream.");
            }
            return (T)(object)Read(ref reader);
        }
    }
}
