/*
 * Packs a "050004" save command built from SaveData. It sends drama, episode, story, point,
 * chapter, command and save slot as strings, plus the Data field serialized through ToJson. When
 * DramaSaveData is present and marked dirty, a second "050015" command carries its drama id and
 * nickname.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class UserStorySaveRequest : ApiRequest
	{
		public UserStorySaveRequest ()
		{
		}

		/// <summary>
		/// Every field of the first command is read from this object, so it must be set before
		/// packed is read.
		/// </summary>
		public UserSaveData SaveData{ get; set; }

		public UserDramaSaveData DramaSaveData{ get; set; }

		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict;
				dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "050004");
				dict.Add (new MessagePackObject ("drama_id"), SaveData.DramaId.ToString ());
				dict.Add (new MessagePackObject ("episode_id"), SaveData.EpisodeId.ToString ());
				dict.Add (new MessagePackObject ("story_id"), SaveData.StoryId.ToString ());
				dict.Add (new MessagePackObject ("point"), SaveData.Point.ToString ());
				dict.Add (new MessagePackObject ("chapter_id"), SaveData.ChapterId.ToString ());
				dict.Add (new MessagePackObject ("command_id"), SaveData.CommandId.ToString ());
				dict.Add (new MessagePackObject ("save_slot"), SaveData.SaveSlot.ToString ());
				dict.Add (new MessagePackObject ("data"), SaveData.Data.ToJson ());

				list.Add (new MessagePackObject (dict));

				// Both checks guard the second command: a null DramaSaveData, or one that is not
				// dirty, sends only the save command.
				if (DramaSaveData != null && DramaSaveData.IsDirty) {
					dict = new MessagePackObjectDictionary ();
					dict.Add (new MessagePackObject ("id"), "050015");
					dict.Add (new MessagePackObject ("drama_id"), DramaSaveData.DramaId.ToString ());
					dict.Add (new MessagePackObject ("nickname"), DramaSaveData.NickName.ToString ());
					list.Add (new MessagePackObject (dict));
				}

				return list;
			}
		}
	}
}
