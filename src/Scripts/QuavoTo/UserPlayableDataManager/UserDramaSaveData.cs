/*
 * Holds save information for one drama (drama id, nickname, dirty flag and version string) and
 * moves it between a MessagePack map and a versioned binary layout. Write emits the magic id, the
 * format number V and then the fields in a fixed order. Read must consume them in the same order,
 * and it throws if the magic id or the format number does not match. Unpack starts from the
 * cleared defaults with an empty path and only sets the keys it recognises.
 */
using System;
using System.IO;

using MsgPack;

namespace QuavoTo
{
[Serializable]
public class UserDramaSaveData : IBinaryIOItem
{
	/// <summary>
	/// Read checks this value first, so a stream that does not start with it fails before any field
	/// is read.
	/// </summary>
	private static readonly int MagicID = FileIOManager.ToMagicID ( 'G', 'z', 'S', 'a' );
	private const int V = 1;

	//-----------------------------------------------------

	public UserDramaSaveData ( string path )
	{
		Path = path;

		Clear ();
	}

	//-----------------------------------------------------

	public void Clear ()
	{
		NickName = string.Empty;
		DramaId = 0;
		IsDirty = false;
		Version = string.Empty;
	}

	//-----------------------------------------------------

	public string Path{ get; set; }
	public int DramaId{ get; set; }
	public string NickName{ get; set; }
	public bool IsDirty{ get; set; }
	public string Version{ get; set; }

	//-----------------------------------------------------

	public static UserDramaSaveData Unpack ( MessagePackObject obj )
	{
		var sd = new UserDramaSaveData ( string.Empty );

		var dict = obj.AsDictionary ();
		// Unknown keys are ignored, and a missing key leaves its cleared default.
		foreach ( var pair in dict ) {

			var key = pair.Key.AsString ();
			var val = pair.Value;

			if ( string.Equals ( "drama_id", key ) ) {

				sd.DramaId = val.AsInt32 ();
				continue;
			}

			if ( string.Equals ( "nickname", key ) ) {

				sd.NickName = val.AsString ();
				continue;
			}

			if ( string.Equals ( "version", key ) ) {
				
				sd.Version = val.AsString ();
				continue;
			}
		}

		return sd;
	}

	//-----------------------------------------------------

	public void Write ( BinaryWriter writer )
	{
		writer.Write ( MagicID );

		writer.Write ( V );

		writer.Write ( DramaId );

		// BinaryWriter throws on a null string, so NickName and Version must not be null when
		// writing.
		writer.Write ( NickName );

		writer.Write ( IsDirty );

		writer.Write ( Version );
	}

	//-----------------------------------------------------

	public void Read ( BinaryReader reader )
	{
		var magic_id = reader.ReadInt32 ();
		if ( magic_id != MagicID ) {

			throw new Exception ( "read file id error" );
		}

		var version = reader.ReadInt32 ();
		// Only format 1 is accepted, so a change to the field layout needs a new V and matching
		// Read code.
		if ( version != V ) {

			throw new Exception ( "unkown version" );
		}

		DramaId = reader.ReadInt32 ();
		
		NickName = reader.ReadString ();

		IsDirty = reader.ReadBoolean ();

		Version = reader.ReadString ();
	}
}
}
