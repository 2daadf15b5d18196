/*
 * Builds a local product record from a MessagePack array, mapping its eight elements by position
 * to ID, key, type, drama, episode, chapter, ruby and ticket fields.
 */
using MsgPack;

namespace QuavoTo
{
	public class LocalProductMasterData
	{
		public int ID { get; set; }
		public string Key { get; set; }
		public int TypeID { get; set; }
		public int DramaId { get; set; }
		public int EpisodeId { get; set; }
		public int ChapterId { get; set; }
		public int Rubies { get; set; }
		public int Tickets { get; set; }

		public LocalProductMasterData ()
		{
		}

		/// <summary>
		/// The array must hold at least eight items in this exact order, and AsList is called again
		/// for every field read.
		/// </summary>
		public static LocalProductMasterData Unpack (MessagePackObject Product)
		{
			return new LocalProductMasterData () {
				ID = Product.AsList () [0].AsInt32 (),
				Key = Product.AsList () [1].AsString (),
				TypeID = Product.AsList () [2].AsInt32 (),
				DramaId = Product.AsList () [3].AsInt32 (),
				EpisodeId = Product.AsList () [4].AsInt32 (),
				ChapterId = Product.AsList () [5].AsInt32 (),
				Rubies = Product.AsList () [6].AsInt32 (),
				Tickets = Product.AsList () [7].AsInt32 (),
			};
		}
	}
}
