/*
 * Builds a drama resource from a MessagePack array read by position: index 0 is the URL, 1 the
 * path, 2 the hash and 3 the encryption key, so the sender must keep that order.
 */
using System.IO;
using MsgPack;

namespace QuavoTo
{
	public class DramaResourceMasterData
	{
		public DramaResourceMasterData()
		{
		}

		public string Url { get; set; }
		public string Path { get; set; }
		public string Hash { get; set; }
		public string EncryptionKey { get; set; }

		public static DramaResourceMasterData Unpack(MessagePackObject obj)
		{
			var resource = new DramaResourceMasterData();
			var li = obj.AsList();

			int i = 0;
			resource.Url 		= li[i].AsString();
			i++;
			resource.Path 		= li[i].AsString();
			i++;
			resource.Hash 		= li[i].AsString();
			i++;
			resource.EncryptionKey = li[i].AsString();

			return resource;
		}
	}
}
