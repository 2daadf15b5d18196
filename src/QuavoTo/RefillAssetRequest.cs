/*
 * Packs two command maps that hold only an id, "050011" then "050001". No other values from the
 * object go into the packed list.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class RefillAssetRequest : ApiRequest
	{
		public RefillAssetRequest ()
		{
		}
		public int AssetID { get; set; }
		/// <summary>
		/// Each read builds a fresh list, so separate reads share no state.
		/// </summary>
		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();

				MessagePackObjectDictionary dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050011");
				list.Add (new MessagePackObject (dict));

				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050001");
				list.Add (new MessagePackObject (dict));
				return list;
			}
		}
	}
}
