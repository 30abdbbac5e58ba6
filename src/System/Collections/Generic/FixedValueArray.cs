/*
 * A fixed capacity list of values.
 */
namespace System.Collections.Generic
{
	public class FixedValueArray<T> : FixedArray<T> where T : struct
	{
		public FixedValueArray(int capacity) : base(capacity)
		{
		}
	}
}
