using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// Key/value metadata of a resource (the meta of its asset pack header).
	/// </summary>
	public class ResourceMeta
	{
		public interface Provider
		{
			ResourceMeta GetMeta(string name);
		}

		private static Provider s_provider;
		private Dictionary<string, string> m_meta;

		public ResourceMeta(Dictionary<string, string> meta)
		{
			m_meta = meta;
		}

		public static void SetProvider(Provider provider)
		{
			s_provider = provider;
		}
	}
}
