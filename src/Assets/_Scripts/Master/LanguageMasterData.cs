/*
 * Builds a language record from a MessagePack map, reading "id" into LanguageId as well as "title"
 * and "version". Other keys are ignored, and absent ones leave their defaults.
 */
using System.Collections.Generic;
using MsgPack;

namespace QuavoTo
{
	public class LanguageMasterData
	{
		public LanguageMasterData()
		{
		}

		public string Title { get; set; }
		public int LanguageId { get; set; }
		public string Version { get; set; }

		public static LanguageMasterData Unpack(MessagePackObject obj)
		{
			var language = new LanguageMasterData();
			MessagePackObjectDictionary dict = obj.AsDictionary();
			foreach (KeyValuePair<MessagePackObject, MessagePackObject> pair in dict) {
				string key = pair.Key.AsString();
				// string.Equals compares ordinally, so the key case must match exactly.
				if( string.Equals(key, "id") ) {
					language.LanguageId = pair.Value.AsInt32();
				} else if (string.Equals(key, "title")) {
					language.Title = pair.Value.AsString();
				} else if (string.Equals(key, "version")) {
					language.Version = pair.Value.AsString();
				}
			}
			return language;
		}
	}
}
