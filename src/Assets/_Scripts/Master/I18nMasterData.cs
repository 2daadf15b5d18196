/*
 * Holds the localized strings for one language. I18nMaster stores a version string, a language id
 * and a dictionary of key/value entries. It writes them to a binary stream as a format version,
 * those two fields, a count, and then each entry through its Write callback; Read expects exactly
 * that order. I18nMasterData entries are built by Unpack from two-element MessagePack arrays.
 */
using System.Collections.Generic;
using MsgPack;
using System.Linq;
using System;
using System.IO;

namespace QuavoTo
{
	[Serializable]
	public class I18nMaster
	{
		public string Version { get; set; }
        public int LanguageId { get; set; }

        private Dictionary<string, I18nMasterData> i18nDict { get; set; }
        public Dictionary<string, I18nMasterData> I18nDict
        {
			get { 
				// Never returns null: a missing dictionary is created and kept, so Read can add
				// entries without setup.
				var dict = i18nDict ?? new Dictionary<string, I18nMasterData>(); 
				i18nDict = dict;
				return dict;
			}
			set {
				i18nDict = value;
			}
		}

		// Version
        const int V = 1;
        internal void Write(BinaryWriter writer)
		{
            writer.Write(V);

			writer.Write(Version);
            writer.Write(LanguageId);

            writer.Write(I18nDict.Count);
            foreach(var pair in I18nDict) {
				writer.WriteBuffer(pair.Value.Write);
			}
		}


		internal void Read(BinaryReader reader)
		{
			var version = reader.ReadInt32();
			// Any format other than V stops reading at once and leaves I18nDict unchanged.
			if(version != V) {
				return;
			}

            Version = reader.ReadString();
            LanguageId = reader.ReadInt32();

			var num = reader.ReadInt32();
			for (int i = 0; i < num; i++) {
				var e = new I18nMasterData();
				reader.ReadBuffer(e.Read);
				// Dictionary.Add throws on a repeated key, so every I18nKey in the stream has to
				// be unique.
				I18nDict.Add(e.I18nKey, e);
			}
		}
	}

	[Serializable]
	public class I18nMasterData
	{
		public string I18nKey;
		public string I18nValue;
		// Version
		const int Version = 0x01;

		public I18nMasterData()
		{
		}

		public static I18nMasterData Unpack(MessagePackObject obj)
		{
			var i18n = new I18nMasterData();
			IList<MessagePackObject> li = obj.AsList();

			int i = 0;
			// Element 0 is the key and element 1 the value. Both are trimmed, so surrounding
			// whitespace never reaches lookups.
			i18n.I18nKey 		= li[i].AsString().Trim();
			i++;
			i18n.I18nValue 		= li[i].AsString().Trim();
			return i18n;
		}

        internal void Write(BinaryWriter writer)
        {
            // Version
            writer.Write(Version);

            writer.Write(I18nKey);
            writer.Write(I18nValue);
        }

        internal void Read(BinaryReader reader)
        {
            // Version
            var version = reader.ReadInt32();
            // Here a version mismatch throws, whereas I18nMaster.Read returns quietly.
            if(version != Version) {
                throw new Exception("unkown version");
            }

            I18nKey = reader.ReadString();
            I18nValue = reader.ReadString();
        }
    }
}
