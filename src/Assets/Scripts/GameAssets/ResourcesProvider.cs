using System.Text;

namespace QuavoTo
{
	/// <summary>
	/// Loads the drama's resources by name through the provider in use (the game's downloaded assets or the editor's files).
	/// </summary>
	public abstract class ResourcesProvider
	{
		public static ResourcesProvider provider;

		public static byte[] LoadData(string name)
		{
			return provider.LoadDataImplementation(name);
		}

		/// <summary>
		/// The resource as UTF-8 text, or null when it cannot be read.
		/// </summary>
		public static string LoadText(string name)
		{
			byte[] data = LoadData(name);
			if (data == null)
				return null;
			return Encoding.UTF8.GetString(data).TrimStart('\uFEFF');
		}

		protected abstract byte[] LoadDataImplementation(string name);
	}
}
