// Stand-in for MsgPack.Cli's MessagePackObjectDictionary: a MessagePack map keyed by MessagePackObject, kept in insertion order.
using System.Collections.Generic;

namespace MsgPack
{
    public class MessagePackObjectDictionary : Dictionary<MessagePackObject, MessagePackObject>
    {
        public MessagePackObjectDictionary()
        {
        }
    }
}
