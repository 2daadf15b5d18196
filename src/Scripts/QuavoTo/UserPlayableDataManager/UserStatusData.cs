/*
 * Carries the user's server status: points, ticket count, ruby, language, next free-ticket
 * timestamp, email and identifier. Unpack fills it from a MessagePack map. Write and Read keep a
 * binary copy of only the four counts, led by a format number, so the email, the identifier and
 * the timestamp are not saved that way.
 */
using System;

using MsgPack;

using UnityEngine;

using QuavoTo;

namespace QuavoTo
{
public class UserStatusData
{
	private const int Version = 1;

	public int Point;
	public int TicketNum;
	public int Ruby;
	public int LanguageId;
	public int NextTicketTimeStamp;
	public string email;
	public string identifier;
	
	public UserStatusData ()
	{
	}
	
	public static UserStatusData Unpack(MessagePackObject obj)
	{
		UserStatusData data = new UserStatusData ();

		
		var dict = obj.AsDictionary ();
		foreach ( var pair in dict ) {
			
			var key = pair.Key.AsString ();
			var val = pair.Value;
			
			// Server keys differ from field names: "ticket" fills TicketNum, "lang" fills
			// LanguageId and "free_ticket_time_stamp" fills NextTicketTimeStamp. Unknown keys are
			// skipped.
			if ( string.Equals ( "point", key ) ) {
				
				data.Point = val.AsInt32 ();
				continue;
			}
			
			if ( string.Equals ( "ticket", key ) ) {
				
				data.TicketNum = val.AsInt32 ();
				continue;
			}
			
			if ( string.Equals ( "ruby", key ) ) {
				
				data.Ruby = val.AsInt32 ();
				continue;
			}
			if ( string.Equals ( "lang", key ) ) {
				
				data.LanguageId = val.AsInt32 ();
				continue;
			}
			if ( string.Equals ( "free_ticket_time_stamp", key ) ) {
				
				data.NextTicketTimeStamp = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "email", key ) ) {
				
				data.email = val.AsString ();
				continue;
			}

			if ( string.Equals ( "identifier", key ) ) {

				data.identifier = val.AsString ();
				continue;
			}
		}
		return data;
	}
	
	internal void Write ( System.IO.BinaryWriter writer )
	{
		// There is no magic id; the layout begins with the format number, and Read checks it
		// before reading the four counts in the same order.
		writer.Write ( Version );
		writer.Write ( Point );
		writer.Write ( TicketNum );
		writer.Write ( Ruby );
		writer.Write ( LanguageId );
	}

	internal void Read ( System.IO.BinaryReader reader )
	{
		var version = reader.ReadInt32 ();
		// Only format 1 is accepted.
		if ( version != Version ) {
			
			throw new System.Exception ( "unkown version" );
		}
		
		Point = reader.ReadInt32 ();
		TicketNum = reader.ReadInt32 ();
		Ruby = reader.ReadInt32 ();
		LanguageId = reader.ReadInt32();
	}
}
}
