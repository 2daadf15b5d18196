/*
 * Packs one "011001" command that records a choice. It carries the drama, episode and chapter ids,
 * key, the choice and question texts with their command ids, and ruby_num. Integer fields are sent
 * as decimal strings, while the three text fields are passed as they are.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class UserChoiceRequest : ApiRequest
	{
		/// <summary>
		/// These are public fields rather than properties, and all should be filled in before
		/// packed is read, since an unassigned int goes out as "0".
		/// </summary>
		public int drama_id;
		public int episode_id;
		public int chapter_id;
		public string key;
		public string choice_text;
		public int choice_command_id;
		public int ruby_num;
		public string question_text;
		public int question_command_id;
				
		public UserChoiceRequest ()
		{
		}

		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				MessagePackObjectDictionary dict = new MessagePackObjectDictionary ();
				dict.Add (new MessagePackObject ("id"), "011001");
				// For example, a drama_id of 12 is sent as the string "12", not as a MessagePack
				// integer.
				dict.Add (new MessagePackObject ("drama_id"), drama_id.ToString ());
				dict.Add (new MessagePackObject ("episode_id"), episode_id.ToString ());
				dict.Add (new MessagePackObject ("chapter_id"), chapter_id.ToString ());
				dict.Add (new MessagePackObject ("key"), key);
				dict.Add (new MessagePackObject ("choice_text"), choice_text);
				dict.Add (new MessagePackObject ("choice_command_id"), choice_command_id.ToString ());
				dict.Add (new MessagePackObject ("ruby_num"), ruby_num.ToString ());
				dict.Add (new MessagePackObject ("question_text"), question_text);
				dict.Add (new MessagePackObject ("question_command_id"), question_command_id.ToString ()); 
				list.Add (new MessagePackObject (dict));
				return list;
			}
		}
	}
}
