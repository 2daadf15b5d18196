using UnityEngine;

namespace QuavoTo
{
	/// <summary>
	/// Textures (PNG/JPG resources) shared by name.
	/// </summary>
	public class SharedTextures : SharedResources<Texture2D>
	{
		protected override Texture2D LoadResource(string name)
		{
			byte[] data = ResourcesProvider.LoadData(name);
			if (data == null)
				return null;

			Texture2D texture = new Texture2D(2, 2);
			if (!texture.LoadImage(data))
				return null;
			texture.name = name;
			return texture;
		}

		protected override int GetSize(Texture2D texture)
		{
			return texture.width * texture.height * 4;
		}
	}
}
