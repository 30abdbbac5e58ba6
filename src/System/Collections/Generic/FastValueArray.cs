/*
 * A growable list of values; Reserve makes room for n of them at once.
 */
namespace System.Collections.Generic
{
	public class FastValueArray<T> : FastArray<T> where T : struct
	{
		public FastValueArray(int capacity) : base(capacity)
		{
		}

		public void Reserve(int n)
		{
			if (items.Length < n)
				Array.Resize(ref items, n);
		}
	}
}
