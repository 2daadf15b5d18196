/*
 * Packs an Android purchase as two commands in a fixed order: a "060006" map that carries the
 * receipt string, then a "050001" map that holds only its id.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class PurchaseAndroidRequest : ApiRequest
	{
		public PurchaseAndroidRequest ()
		{
		}
		/// <summary>
		/// Must be non-null when packed is read, since ToString is called on it.
		/// </summary>
		public string Receipt { get; set; }
		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "060006");
				dict.Add (new MessagePackObject ("receipt"), Receipt.ToString ());
				list.Add (new MessagePackObject (dict));

				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050001");
				list.Add (new MessagePackObject (dict));

				return list;
			}
		}
	}
}
