/*
 * Stores one save slot's position in a drama (drama, episode, story, language, chapter and command
 * ids, plus slot, point, serial, last-played time, dirty flag, version and an Expressions blob).
 * The data is read from a MessagePack map by Unpack, and written and read in a versioned binary
 * layout by Write and Read. The layout is the magic id, V, the fixed-order fields and, since
 * version 4, Data as a JSON string. Read must mirror the order Write uses. Clear sets the
 * defaults, with slot and serial starting at 1 and a fresh Expressions.
 */
using System;
using System.Linq;
using System.IO;

using QuavoTo;

using LitJson;
using MsgPack;

using UnityEngine;

namespace QuavoTo
{

[Serializable]
public class UserSaveData : IBinaryIOItem
{
	/// <summary>
	/// These are the same four characters UserDramaSaveData uses, so the magic check alone does not
	/// tell the two file kinds apart.
	/// </summary>
	private static readonly int MagicID = FileIOManager.ToMagicID ( 'G', 'z', 'S', 'a' );
	private const int V = 4;

	//-----------------------------------------------------

	public UserSaveData ( string path )
	{
		this.path = path;

		Clear ();
	}
	
	//-----------------------------------------------------

	public void Clear ()
	{
		LastPlayedAt = string.Empty;
		DramaId = 0;
		SaveSlot = 1;
		Point = 0;
		EpisodeId = 0;
		ChapterId = 0;
		StoryId = 0;
		LanguageId = 0;
		CommandId = 0;
		Serial = 1;
		Version = string.Empty;
		IsDirty = false;

		Data = new Expressions ();
	}
	
	//-----------------------------------------------------

	public string Path{ get{ return path; } set{ path = value; }}
	/// <summary>
	/// Path reads and writes this property, so both names hold the same value.
	/// </summary>
	public string path{ get; set;}
	public int Serial{ get; set; }
	public string Version{ get; set; }

	//-----------------------------------------------------

	public int DramaId{ get; set; }
	public int EpisodeId{ get; set; }
	public int StoryId{ get; set; }
	public int LanguageId{ get; set; }
	public int ChapterId{ get; set; }
	public int CommandId{ get; set; }
	public int SaveSlot{ get; set; }
	public int Point { get; set; }

	public bool IsReachChapterEnd{
		get{
			// True when ChapterId equals Point; for example, chapter 3 with point 3 is true. After
			// Clear both are 0, so it is also true.
			return ChapterId == Point;
		}
	}

	//-----------------------------------------------------

	public string LastPlayedAt{ get; set; }
	public bool IsDirty{ get; set; }

	//-----------------------------------------------------

	public Expressions Data{ get; set; }

	//-----------------------------------------------------

	public static UserSaveData Unpack ( MessagePackObject obj )
	{
		// Starts from the Clear defaults, so missing keys keep slot 1, serial 1 and an empty Data.
		var sd = new UserSaveData ( string.Empty );

		var dict = obj.AsDictionary ();
		foreach ( var pair in dict ) {

			var key = pair.Key.AsString ();
			var val = pair.Value;

			if ( string.Equals ( "drama_id", key ) ) {

				sd.DramaId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "episode_id", key ) ) {

				sd.EpisodeId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "story_id", key ) ) {

				sd.StoryId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "language_id", key ) ) {
				
				sd.LanguageId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "chapter_id", key ) ) {
				
				sd.ChapterId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "command_id", key ) ) {
				
				sd.CommandId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "save_slot", key ) ) {
				
				sd.SaveSlot = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "point", key ) ) {

				sd.Point = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "last_played_at", key ) ) {

				sd.LastPlayedAt = val.AsString ();
				continue;
			}

			if ( string.Equals ( "serial", key ) ) {
				
				sd.Serial = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "version", key ) ) {
				
				sd.Version = val.AsString ();
				continue;
			}

			if ( string.Equals ( "data", key ) ) {
				
				// The value under "data" is a JSON string that is parsed into the existing
				// Expressions.
				sd.Data.FromJson ( val.AsString () );
				continue;
			}
		}

		return sd;
	}

	//-----------------------------------------------------

	public void Write ( BinaryWriter writer )
	{
		writer.Write(MagicID);

		writer.Write ( V );


		writer.Write ( DramaId );
		writer.Write ( EpisodeId );
		writer.Write ( StoryId );
		writer.Write ( LanguageId );
		writer.Write ( ChapterId );
		writer.Write ( CommandId );
		writer.Write ( SaveSlot );
		writer.Write ( Point );
		// BinaryWriter throws on a null string, so LastPlayedAt and Version must be set.
		writer.Write ( LastPlayedAt );
		writer.Write ( Serial );
		writer.Write ( IsDirty );
		writer.Write ( Version );
//		[added from V4]
		writer.Write ( Data.ToJson () );
	}

	//-----------------------------------------------------

	public void Read ( BinaryReader reader )
	{
		var magid_id = reader.ReadInt32();
		if (magid_id != MagicID) {
			
			throw new System.Exception ( "read file id error" );
		}
		
		// The version is not rejected; it only decides below whether the Data string is present.
		var version = reader.ReadInt32 ();

		DramaId = reader.ReadInt32 ();
		EpisodeId = reader.ReadInt32 ();
		StoryId = reader.ReadInt32 ();
		LanguageId = reader.ReadInt32 ();
		ChapterId = reader.ReadInt32();
		CommandId = reader.ReadInt32();
		SaveSlot = reader.ReadInt32();
		Point = reader.ReadInt32();

		LastPlayedAt = reader.ReadString ();
		Serial = reader.ReadInt32 ();
		IsDirty = reader.ReadBoolean ();
		Version = reader.ReadString ();

		if ( version >= (int)ExtensionVersion.SAVEDATA_4 ) {

			// Older files have no Data string, and Read does not call Clear, so Data keeps
			// whatever it held before.
			Data.FromJson ( reader.ReadString () );
		}
	}
}
}
