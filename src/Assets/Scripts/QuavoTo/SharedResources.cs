using System.Collections.Generic;

namespace QuavoTo
{
	/// <summary>
	/// A cache of resources loaded by name. The loaded resources are shared by all caches of the same type
	/// and counted by reference; each cache keeps its most recently used ones within LimitCount
	/// (number) and MemLimitCount (bytes); 0 or less means no limit.
	/// </summary>
	public abstract class SharedResources<T> where T : class
	{
		private class Entry
		{
			public string Name;
			public T Resource;
			public int Size;
			public int RefCount;
		}

		private static Dictionary<string, Entry> s_entries = new Dictionary<string, Entry>();

		// least recently used first
		private List<Entry> m_entries = new List<Entry>();

		public int LimitCount { get; set; }
		public int MemLimitCount { get; set; }

		protected abstract T LoadResource(string name);

		protected virtual int GetSize(T resource)
		{
			return 0;
		}

		public T Load(string name)
		{
			if (string.IsNullOrEmpty(name))
				return null;

			// entries dropped by ClearAll are gone
			m_entries.RemoveAll(e => e.Resource == null);

			Entry entry = m_entries.Find(e => e.Name == name);
			if (entry != null)
			{
				m_entries.Remove(entry);
				m_entries.Add(entry);
				return entry.Resource;
			}

			if (!s_entries.TryGetValue(name, out entry))
			{
				T resource = LoadResource(name);
				if (resource == null)
					return null;
				entry = new Entry { Name = name, Resource = resource, Size = GetSize(resource) };
				s_entries[name] = entry;
			}
			entry.RefCount++;
			m_entries.Add(entry);

			int memory = 0;
			foreach (Entry e in m_entries)
				memory += e.Size;
			while (m_entries.Count > 1 && ((LimitCount > 0 && m_entries.Count > LimitCount) || (MemLimitCount > 0 && memory > MemLimitCount)))
			{
				memory -= m_entries[0].Size;
				Release(m_entries[0]);
			}
			return entry.Resource;
		}

		public void Clear()
		{
			while (m_entries.Count > 0)
				Release(m_entries[0]);
		}

		private void Release(Entry entry)
		{
			m_entries.Remove(entry);
			if (--entry.RefCount <= 0 && s_entries.ContainsKey(entry.Name) && s_entries[entry.Name] == entry)
				s_entries.Remove(entry.Name);
		}

		/// <summary>
		/// Drops every loaded resource of this type, from all caches.
		/// </summary>
		public static void ClearAll()
		{
			foreach (Entry entry in s_entries.Values)
			{
				entry.Resource = null;
				entry.RefCount = 0;
			}
			s_entries.Clear();
		}
	}
}
