/*
 * A list that grows as elements are added, over an array of which Count are in use.
 */
namespace System.Collections.Generic
{
	public class FastArray<T>
	{
		protected T[] items;

		public int Count { get; protected set; }

		public FastArray(int capacity)
		{
			items = new T[capacity];
		}

		public T this[int index]
		{
			get { return items[index]; }
		}

		public void Add(T item)
		{
			// A full array grows to Count * 2 + 1, so even a capacity of 0 grows: 0, then 1, then
			// 3, then 7.
			if (Count == items.Length)
				Array.Resize(ref items, Count * 2 + 1);
			items[Count++] = item;
		}

		public void Clear()
		{
			// Only the count resets; the old elements stay in the array until they are
			// overwritten.
			Count = 0;
		}

		public void Sort(Comparison<T> comparison)
		{
			Array.Sort(items, 0, Count, Comparer<T>.Create(comparison));
		}

		public T[] ToArray()
		{
			T[] r = new T[Count];
			Array.Copy(items, r, Count);
			return r;
		}

		public static FastArray<T> Copy(FastArray<T> src)
		{
			return (FastArray<T>)src.ToArray();
		}

		public static explicit operator FastArray<T>(T[] array)
		{
			// Wraps the given array itself without copying it, and its whole length counts as in
			// use.
			return new FastArray<T>(0) { items = array, Count = array.Length };
		}
	}
}
