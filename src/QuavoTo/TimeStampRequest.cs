/*
 * Packs one "050010" command that carries four boolean flags under the last_login,
 * last_ticket_consumed, last_local_purchase and last_remote_purchase keys.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class TimeStampRequest : ApiRequest
	{
		public TimeStampRequest ()
		{
		}
		/// <summary>
		/// All four flags default to false, so any flag left unset is still sent, as false.
		/// </summary>
		public bool LastLogin{ get; set; }
		public bool LastTicketConsumed{ get; set; }
		public bool LastLocalPurchase{ get; set; }
		public bool LastRemotePurchase{ get; set; }
		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict;
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050010");
				// Unlike the numeric fields of the other requests here, these go out as
				// MessagePack booleans and are not converted to strings.
				dict.Add (new MessagePackObject ("last_login"), LastLogin);
				dict.Add (new MessagePackObject ("last_ticket_consumed"), LastTicketConsumed);
				dict.Add (new MessagePackObject ("last_local_purchase"), LastLocalPurchase);
				dict.Add (new MessagePackObject ("last_remote_purchase"), LastRemotePurchase);
				list.Add (new MessagePackObject (dict));
				return list;
			}
		}
	}
}
