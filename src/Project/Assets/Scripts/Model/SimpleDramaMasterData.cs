/*
 * Reads a drama summary from a MessagePack map by matching the keys drama_id, title, comment,
 * new_flg and package_name to fields and skipping any other key. A key missing from the map leaves
 * its field at the default, which is 0 for the integers and null for the strings. Unlike the
 * recommend data, this type does not touch the master data manager.
 */
using MsgPack;
using System.Collections.Generic;

namespace QuavoTo
{
    public class SimpleDramaMasterData
    {
        public int DramaId { get; set; }
        public string title { get; set; }
        public string comment { get; set; }
        public int NewFlg { get; set; }
        public string PackageName { get; set; }

        public SimpleDramaMasterData()
        {
        }

        /// <summary>
        /// Every key in the map must be a MessagePack string, because AsString is called on each
        /// key before it is compared.
        /// </summary>
        public static SimpleDramaMasterData Unpack(MessagePackObject obj)
        {
            SimpleDramaMasterData simpleDramaMasterData = new SimpleDramaMasterData();
            MessagePackObjectDictionary map = obj.AsDictionary();
            using (IEnumerator<KeyValuePair<MessagePackObject, MessagePackObject>> itemEnumerator = map.GetEnumerator())
            {
                while (itemEnumerator.MoveNext())
                {
                    KeyValuePair<MessagePackObject, MessagePackObject> kv = itemEnumerator.Current;
                    string key = kv.Key.AsString();
                    MessagePackObject value = kv.Value;
                    if (string.Equals("drama_id", key))
                    {
                        simpleDramaMasterData.DramaId = value.AsInt32();
                    }
                    else if (string.Equals("title", key))
                    {
                        simpleDramaMasterData.title = value.AsString();
                    }
                    else if (string.Equals("comment", key))
                    {
                        simpleDramaMasterData.comment = value.AsString();
                    }
                    else if (string.Equals("new_flg", key))
                    {
                        // new_flg is kept as an integer, so callers test it numerically.
                        simpleDramaMasterData.NewFlg = value.AsInt32();
                    }
                    else if (string.Equals("package_name", key))
                    {
                        simpleDramaMasterData.PackageName = value.AsString();
                    }
                }
            }
            return simpleDramaMasterData;
        }
    }
}
