// Stand-in for the NGUI library: a list whose buffer and size are open to the caller.
public class BetterList<T>
{
	public T[] buffer;
	public int size;

	public BetterList() : this(8) { }
	public BetterList(int capacity) { buffer = new T[capacity > 0 ? capacity : 8]; }

	public T this[int i] { get { return buffer[i]; } set { buffer[i] = value; } }

	public void Add(T item)
	{
		if (size == buffer.Length) System.Array.Resize(ref buffer, size * 2);
		buffer[size++] = item;
	}

	public bool Remove(T item)
	{
		int i = System.Array.IndexOf(buffer, item, 0, size);
		if (i < 0) return false;
		System.Array.Copy(buffer, i + 1, buffer, i, --size - i);
		buffer[size] = default(T);
		return true;
	}

	public void Clear() { size = 0; }
}
