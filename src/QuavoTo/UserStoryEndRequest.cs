/*
 * Packs a "050017" command with the drama, episode and chapter ids as decimal strings, followed by
 * a "050001" command that holds only its id.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class UserStoryEndRequest : ApiRequest
	{
		/// <summary>
		/// Public fields that default to 0; any field never assigned is sent as "0".
		/// </summary>
		public int drama_id;
		public int episode_id;
		public int chapter_id;

		public UserStoryEndRequest ()
		{
		}

		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict;
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050017");
				dict.Add (new MessagePackObject ("drama_id"), drama_id.ToString ());
				dict.Add (new MessagePackObject ("episode_id"), episode_id.ToString ());
				dict.Add (new MessagePackObject ("chapter_id"), chapter_id.ToString ());
				list.Add (new MessagePackObject (dict));

				// This second map carries its id and no parameters of its own.
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050001");
				list.Add (new MessagePackObject (dict));


				return list;
			}
		}
	}
}
