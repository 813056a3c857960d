/*
 * Maps each key to a list of values, creating the list on the first Add for that key.
 */
using System.Collections.Generic;

namespace Mahjong
{
	public class DictList<K, V>
	{
		public readonly Dictionary<K, List<V>> dict = new Dictionary<K, List<V>>();

		public DictList()
		{
		}

		public void Add(K k, V v)
		{
			List<V> list;
			if (!this.dict.TryGetValue(k, out list))
			{
				list = new List<V>();
				this.dict.Add(k, list);
			}
			list.Add(v);
		}
	}
}
