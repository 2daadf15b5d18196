/*
 * Packs four commands in a fixed order: "050016" with drama, episode, chapter and save slot; a
 * bare "050001"; "050005" with drama and episode; and "050014" with drama alone. Every value is
 * sent as its decimal string. The list matches UserStoryOpenRequest except for the first command
 * id.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class UserDebugStoryOpenRequest : ApiRequest
	{
		public UserDebugStoryOpenRequest ()
		{
		}

		/// <summary>
		/// DramaId feeds three of the four commands and EpisodeId feeds two, while ChapterId and
		/// SaveSlot go only into the first.
		/// </summary>
		public int DramaId{ get; set; }

		public int EpisodeId{ get; set; }

		public int ChapterId{ get; set; }

		public int SaveSlot{ get; set; }

		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict;
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050016");
				dict.Add (new MessagePackObject ("drama_id"), DramaId.ToString ());
				dict.Add (new MessagePackObject ("episode_id"), EpisodeId.ToString ());
				dict.Add (new MessagePackObject ("chapter_id"), ChapterId.ToString ());
				dict.Add (new MessagePackObject ("save_slot"), SaveSlot.ToString ());
				list.Add (new MessagePackObject (dict));

				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050001");
				list.Add (new MessagePackObject (dict));
				
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050005");
				dict.Add (new MessagePackObject ("drama_id"), DramaId.ToString ());
				dict.Add (new MessagePackObject ("episode_id"), EpisodeId.ToString ());
				list.Add (new MessagePackObject (dict));
				
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050014");
				dict.Add (new MessagePackObject ("drama_id"), DramaId.ToString ());
				list.Add (new MessagePackObject (dict));

				return list;
			}
		}
	}
}
