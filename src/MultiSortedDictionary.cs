/*
 * Maps each key to a list of values, keeping keys ordered by the comparer given at construction.
 * Add appends to the key's list and creates that list the first time the key is seen, so one key
 * can hold many values.
 */
using System.Collections.Generic;

public class MultiSortedDictionary<Key, Value>
{
	SortedDictionary<Key, List<Value>> dic;

	public MultiSortedDictionary(IComparer<Key> comparer)
	{
		dic = new SortedDictionary<Key, List<Value>>(comparer);
	}

	public void Add(Key key, Value value)
	{
		List<Value> list = null;

		if (dic.TryGetValue(key, out list))
		{
			list.Add(value);
		}
		else
		{
			list = new List<Value>();
			list.Add(value);
			dic.Add(key, list);
		}
	}

	public void Clear()
	{
        foreach (Key key in keys)
		{
			dic[key].Clear();
		}

		dic.Clear();
	}

	public bool ContainsKey(Key key)
	{
		return dic.ContainsKey(key);
	}

	/// <summary>
	/// Reading a key that is not present inserts an empty list for it and returns that list, so
	/// ContainsKey reports true for that key afterward.
	/// </summary>
	public List<Value> this[Key key]
	{
		get
		{
			List<Value> list = null;

			if (!dic.TryGetValue(key, out list))
			{
				list = new List<Value>();
				dic.Add(key, list);
			}

			return list;
		}
	}

	public IEnumerable<Key> keys
	{
		get
		{
			return dic.Keys;
		}
	}
}
