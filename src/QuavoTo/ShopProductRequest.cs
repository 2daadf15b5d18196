/*
 * Packs a single command map that holds only the id "060001" and no parameters; each read of
 * packed builds a fresh list.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class ShopProductRequest : ApiRequest
	{
		public ShopProductRequest ()
		{
		}

		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "060001");
				list.Add (new MessagePackObject (dict));
				return list;
			}
		}
	}
}
