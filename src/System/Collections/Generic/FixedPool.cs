/*
 * A pool of at most capacity elements, count of them made up front by the allocator. Alloc hands
 * out the next element, making it the first time; Clear hands them all back for reuse.
 */
namespace System.Collections.Generic
{
	public class FixedPool<T>
	{
		private T[] items;
		private int made;
		private Func<FixedPool<T>, T> allocator;

		public int Count { get; private set; }

		public FixedPool(int capacity, int count, Func<FixedPool<T>, T> allocator)
		{
			items = new T[capacity];
			this.allocator = allocator;
			for (; made < count; ++made)
				items[made] = allocator(this);
		}

		public T this[int index]
		{
			get { return items[index]; }
		}

		public T Alloc()
		{
			if (Count == made)
				items[made++] = allocator(this);
			return items[Count++];
		}

		public void Clear()
		{
			Count = 0;
		}
	}
}
