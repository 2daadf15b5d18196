/*
 * Packs one "050006" command whose drama, episode and save slot values are read from SaveData and
 * sent as decimal strings.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class UserStoryResetRequest : ApiRequest
	{
		public UserStoryResetRequest ()
		{
		}
		/// <summary>
		/// Must be non-null when packed is read. Only DramaId, EpisodeId and SaveSlot are taken
		/// from it, so its chapter is not sent.
		/// </summary>
		public UserSaveData SaveData{ get; set;}
		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict;
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050006");
				dict.Add (new MessagePackObject ("drama_id"), SaveData.DramaId.ToString ());
				dict.Add (new MessagePackObject ("episode_id"), SaveData.EpisodeId.ToString ());
				dict.Add (new MessagePackObject ("save_slot"), SaveData.SaveSlot.ToString ());
				list.Add (new MessagePackObject (dict));
				return list;
			}
		}
	}
}
