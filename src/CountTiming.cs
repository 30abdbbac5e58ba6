/// <summary>
/// UpdateTiming returns true on every Count-th call. With Count 3 from start 0, it is true on the
/// third and sixth calls. A Count of 0 throws.
/// </summary>
public class CountTiming
{
	public int Count;
	public int Current;
	private bool Timing;

	public CountTiming(int count, int start = 0)
	{
		Count = count;
		Current = start;
	}

	public bool UpdateTiming()
	{
		return Timing = 0 == (++Current % Count);
	}

	public bool IsTiming { get { return Timing; } }
	
	public void Reset()
	{
		Current = 0;
	}
}
