using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;

namespace QuavoTo
{
	[XmlType("manifest")]
	public class QuavoToManifest {
		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("package")]
		public string PackageName;

		[XmlAttribute("version")]
		public string Version;

		[XmlAttribute("lang")]
		public string Lang;

		[XmlElement("engine")]
		public EngineManifest Engine;

		[XmlElement("landscape")]
		public ResolutionManifest Landscape;

		[XmlElement("portrait")]
		public ResolutionManifest Portrait;

		[XmlArray("episodes")]
		public List<EpisodeManifest> Episodes;

		List<AssetManifest> m_assets;

		public List<AssetManifest> GetAssets()
		{
			if( m_assets == null )
			{
				Dictionary<string, AssetManifest> assets = new Dictionary<string, AssetManifest>();
				foreach (var episode in Episodes) 
				{
					foreach (var chapter in episode.Chapters) 
					{
						foreach (var asset in chapter.Assets) 
						{
							if( !string.IsNullOrEmpty( asset.Path ) )
								assets[asset.Path] = asset;
						}
					}
				}

				m_assets = new List<AssetManifest>(assets.Values);
			}

			return m_assets;
		}

		public string GetHash( string assetKey )
		{			
			List<AssetManifest> assets = GetAssets ();
			foreach (var asset in assets) 
			{
				if (string.Equals (asset.Path, assetKey))
					return asset.Hash;
			}

			return string.Empty;
		}

		public AssetManifest GetAsset( string assetKey )
		{			
			List<AssetManifest> assets = GetAssets ();
			foreach (var asset in assets) 
			{
				if (string.Equals (asset.Path, assetKey))
					return asset;
			}

			return null;
		}
	}

	[XmlType ("engine")]
	public class EngineManifest {
		[XmlAttribute("version")]
		public string Version;
	}

	[XmlType ("resolution")]
	public class ResolutionManifest {
		[XmlAttribute("w")]
		public float width;

		[XmlAttribute("h")]
		public float height;

		[XmlAttribute("available")]
		public bool available;
	}

	[XmlType ("episode")]
	public class EpisodeManifest {
		[XmlAttribute("id")]
		public int EpisodeId;

		[XmlAttribute("name")]
		public string Name;

		[XmlArray("chapters")]
		public List<ChapterManifest> Chapters;
	}

	[XmlType ("chapter")]
	public class ChapterManifest {
		[XmlAttribute("id")]
		public int ChapterId;

		[XmlAttribute("name")]
		public string Name;

		[XmlAttribute("hash")]
		public string Hash;

		[XmlAttribute("path")]
		public string Path;

		[XmlAttribute("canvas")]
		public string Canvas;

		[XmlArray("assets")]
		public List<AssetManifest> Assets;
	}


	[XmlType ("asset")]
	public class AssetManifest {
		[XmlAttribute("hash")]
		public string Hash;

		[XmlAttribute("path")]
		public string Path;
	}
}
