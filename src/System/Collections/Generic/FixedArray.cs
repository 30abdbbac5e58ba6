/*
 * A list of fixed capacity. Resize and Clear change the count only: the stored elements stay and
 * are read again when the count grows back.
 */
namespace System.Collections.Generic
{
	public class FixedArray<T>
	{
		protected T[] items;

		public int Count { get; protected set; }
		public int Capacity { get { return items.Length; } }

		public FixedArray(int capacity) : this(capacity, 0)
		{
		}

		public FixedArray(int capacity, int count)
		{
			items = new T[capacity];
			Count = count;
		}

		public T this[int index]
		{
			get { return items[index]; }
			set { items[index] = value; }
		}

		public void Add(T item)
		{
			items[Count++] = item;
		}

		public void Clear()
		{
			Count = 0;
		}

		public void Resize(int count)
		{
			Count = count;
		}

		public void RemoveAt(int index)
		{
			Array.Copy(items, index + 1, items, index, --Count - index);
		}

		public void Fill(int start, int count, Func<int, T> create)
		{
			for (int i = start; i < start + count; ++i)
				items[i] = create(i);
		}

		public void Sort(Comparison<T> comparison)
		{
			Array.Sort(items, 0, Count, Comparer<T>.Create(comparison));
		}
	}
}
