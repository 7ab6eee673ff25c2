/*
 * Keeps inactive instances of one prefab in a stock list and tracks the ones handed out in an
 * acquired list, growing the stock by _chunkSize when it runs dry. acquire moves an item from
 * stock to acquired and activates it. release moves it back or destroys it, and clear and collect
 * destroy items outright.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace Rs2
{
	public class ObjectPool
	{
		private GameObject _prefab;

		private int _chunkSize;

		private Transform _parent;

		private bool _isCleared;

		private List<GameObject> _acquired = new List<GameObject>();

		private List<GameObject> _stock = new List<GameObject>();

		/// <summary>
		/// Instantiates preloadAmount items into stock at once; later growth goes by chunkSize.
		/// </summary>
		[MethodImpl(MethodImplOptions.NoInlining)]
		public ObjectPool(GameObject prefab, int preloadAmount, int chunkSize, Transform parent)
		{
			_prefab = prefab;
			_chunkSize = chunkSize;
			_parent = parent;
			populate(preloadAmount);
		}

		public int stockCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _stock.Count;
			}
		}

		public int acquiredCount
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get
			{
				return _acquired.Count;
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public T acquire<T>() where T : Component
		{
			GameObject item = null;
			// An empty stock grows by _chunkSize. If that value is zero or negative, nothing is
			// added and the next check returns null.
			if (stockCount <= 0)
			{
				populate(_chunkSize);
			}
			if (stockCount <= 0)
			{
				return null;
			}
			item = _stock[0];
			_stock.RemoveAt(0);
			_acquired.Add(item);
			item.SetActive(true);
			// The item is reset to the prefab's world position and rotation. If the prefab lacks
			// T, null is returned but the item stays acquired.
			Transform prefabTransform = _prefab.transform;
			Transform itemTransform = item.transform;
			itemTransform.position = prefabTransform.position;
			itemTransform.rotation = prefabTransform.rotation;
			return item.GetComponent<T>();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void release(GameObject item)
		{
			if (null == item)
			{
				return;
			}
			int acquiredIndex = _acquired.IndexOf(item);
			if (acquiredIndex >= 0)
			{
				// An acquired item that is inactive in the hierarchy, such as one under an
				// inactive parent, is destroyed instead of restocked. An item in neither list is
				// destroyed, and one already in stock is left as it is.
				if (item.activeInHierarchy)
				{
					item.SetActive(false);
					_acquired.RemoveAt(acquiredIndex);
					_stock.Add(item);
				}
				else
				{
					_acquired.RemoveAt(acquiredIndex);
					Object.Destroy(item);
				}
			}
			else if (_stock.IndexOf(item) < 0)
			{
				Object.Destroy(item);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void releaseAll()
		{
			// Each pass removes index 0 from _acquired, so this loop ends.
			while (_acquired.Count > 0)
			{
				// A destroyed Unity object compares equal to null. Because release returns early
				// on null, such an entry would never leave index 0, so it is dropped here.
				if (null == _acquired[0])
				{
					_acquired.RemoveAt(0);
					continue;
				}
				release(_acquired[0]);
			}
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void clear()
		{
			_isCleared = true;
			int count = _acquired.Count;
			for (int i = 0; i < count; i++)
			{
				Object.Destroy(_acquired[i]);
			}
			_acquired.Clear();
			int stockedCount = _stock.Count;
			for (int j = 0; j < stockedCount; j++)
			{
				Object.Destroy(_stock[j]);
			}
			_stock.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public void collect()
		{
			// Only the stock is destroyed. Acquired items stay out, and the next acquire on an
			// empty stock instantiates a fresh chunk.
			int count = _stock.Count;
			for (int i = 0; i < count; i++)
			{
				Object.Destroy(_stock[i]);
			}
			_stock.Clear();
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isManaged(GameObject item)
		{
			return isAcquired(item) || isInStock(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isAcquired(GameObject item)
		{
			return _acquired.Contains(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public bool isInStock(GameObject item)
		{
			return _stock.Contains(item);
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		private void populate(int count)
		{
			for (int i = 0; i < count; i++)
			{
				GameObject gameObject = Object.Instantiate(_prefab);
				gameObject.SetActive(false);
				// Instantiate appends "(Clone)" to the name, so the prefab's name is restored
				// here.
				gameObject.name = _prefab.name;
				_stock.Add(gameObject);
				PoolableObject poolableObject = gameObject.GetComponent<PoolableObject>();
				if (null != poolableObject)
				{
					poolableObject.initialize(this);
				}
			}
		}
	}
}
