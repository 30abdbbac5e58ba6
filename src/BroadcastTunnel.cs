/*
 * Holds static lists of callbacks per key and calls all of them on Notify, in the order they were
 * added. Each closed generic type BroadcastTunnel<K, V> has its own Map. The Map is created on the
 * first Add and set back to null once its last key is removed.
 */
using System;
using System.Collections.Generic;

public static class BroadcastTunnel<K, V>
{
	private static Dictionary<K, List<Action<V>>> Map = null;

	public static void Notify(K key, V param)
	{
		List<Action<V>> list;
		if (Map != null && Map.TryGetValue(key, out list))
		{
			// Working from a copy means receivers added or removed during Notify take effect only
			// on the next Notify.
			Action<V>[] receivers = list.ToArray();
			for (int i = 0, n = receivers.Length; i < n; ++i)
			{
				receivers[i](param);
			}
		}
	}

	public static void Add(K key, Action<V> receiver)
	{
		if (Map == null)
		{
			Map = new Dictionary<K, List<Action<V>>>();
		}

		List<Action<V>> list;
		if (!Map.TryGetValue(key, out list))
		{
			Map.Add(key, list = new List<Action<V>>(16));
		}

		// Duplicates are not filtered, so a receiver added twice runs twice.
		list.Add(receiver);
	}

	public static void Adds(K key, Action<V>[] receivers)
	{
		if (Map == null)
		{
			Map = new Dictionary<K, List<Action<V>>>();
		}

		List<Action<V>> list;
		if (!Map.TryGetValue(key, out list))
		{
			Map.Add(key, list = new List<Action<V>>(receivers.Length));
		}

		for (int i = 0, n = receivers.Length; i < n; ++i)
		{
			list.Add(receivers[i]);
		}
	}

	public static bool Remove(K key, Action<V> value)
	{
		if (Map == null)
		{
			return false;
		}

		List<Action<V>> list;
		if (!Map.TryGetValue(key, out list))
		{
			return false;
		}

		// List.Remove takes out only the first matching occurrence.
		bool removed = list.Remove(value);
		if (list.Count == 0)
		{
			Map.Remove(key);
			if (Map.Count == 0)
			{
				Map = null;
			}
		}
		return removed;
	}

	public static bool RemoveAllByKey(K key)
	{
		if (Map == null)
		{
			return false;
		}

		bool removed = Map.Remove(key);
		if (Map.Count == 0)
		{
			Map = null;
		}
		return removed;
	}

	/// <summary>
	/// Clears every key; neither argument is used.
	/// </summary>
	public static void RemoveAll(K key, Action<V>[] values)
	{
		if (Map == null)
		{
			return;
		}

		Map.Clear();
		Map = null;
	}
}
