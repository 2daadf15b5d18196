/*
 * Packs a "050012" command that carries the email string, followed by a "050001" command map that
 * holds only its id.
 */
using System.Collections.Generic;
using MsgPack;
using System.Collections;

namespace QuavoTo
{
	public class UpdateEmailRequest : ApiRequest
	{
		public UpdateEmailRequest ()
		{
		}

		public string email{ get; set; }

		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();

				MessagePackObjectDictionary dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050012");
				// The property value is sent as the string itself, with no conversion or checking.
				dict.Add (new MessagePackObject ("email"), email);
				list.Add (new MessagePackObject (dict));

				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050001");
				list.Add (new MessagePackObject (dict));

				return list;
			}
		}

	}
}
