/*
 * Sends any list of commands without parameters: each string in ApiIdList becomes one map holding
 * just that id, in list order.
 */
using System.Collections.Generic;
using System.Collections;
using MsgPack;

namespace QuavoTo
{
	public class SimpleApiRequest : ApiRequest
	{
		public SimpleApiRequest ()
		{
		}
		public List<string> ApiIdList{ get; set; }
		public override IList<MessagePackObject> packed {
			get {
				IList<MessagePackObject> list = new List<MessagePackObject> ();
				// ApiIdList must be set before this runs; an empty list yields an empty packed
				// list.
				foreach (var id in ApiIdList) {
					MessagePackObjectDictionary dict = new MessagePackObjectDictionary ();
					dict.Add (new MessagePackObject ("id"), id);
					list.Add (new MessagePackObject (dict));
				}
				return list;
			}
		}
	}
}
