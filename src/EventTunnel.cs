/*
 * Maps each key to a single static receiver, one map per closed generic type. Send does nothing
 * when the key has no receiver. The map is created lazily and dropped once it is empty.
 */
using System;
using System.Collections.Generic;

public static class EventTunnel<K, V>
{
	private static Dictionary<K, Action<V>> Map = null;

	public static void Send(K key, V param)
	{
		Action<V> receiver;
		if (Map != null && Map.TryGetValue(key, out receiver))
		{
			receiver(param);
		}
	}

	public static void Regist(K key, Action<V> receiver)
	{
		if (Map == null)
		{
			Map = new Dictionary<K, Action<V>>();
		}
		// Dictionary.Add throws if the key already has a receiver; Unregist it first.
		Map.Add(key, receiver);
	}

	public static bool Unregist(K key)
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
	/// Clears all keys; both arguments are ignored.
	/// </summary>
	public static void UnregistAll(K key, Action<object>[] values)
	{
		if (Map == null)
		{
			return;
		}
		
		Map.Clear();
		Map = null;
	}
}
