/*
 * Wraps a cancel flag that can also be driven by a polled callback. Check it through IsCanceled,
 * which treats a null signal as never canceled, and set it with Cancel or the public IsCancel
 * field.
 */
using System;

public class CancellableSignal
{
	public delegate bool BooleanFunction();

	/// <summary>
	/// func		nullを渡せば IsCancel=true 以外の方法で取り消せない。
	/// </summary>
	public CancellableSignal(BooleanFunction func = null, string comment = null, int skipStackFrame = 1)
	{
		Func = func;
		if (string.IsNullOrEmpty(comment))
		{
			// Keeps Comment non-null so that ToString returns an empty string.
			Comment = string.Empty;
		}
		else
		{
			Comment = comment;
		}
	}

	public static bool IsCanceled(CancellableSignal signal)
	{
		if (signal == null)
		{
			return false;
		}

		bool canceled = false;
		// IsCancel wins over the callback. Func runs again on every check, and its true result is
		// not written back to IsCancel.
		if (signal.IsCancel)
		{
			canceled = true;
		}
		else if (signal.Func != null)
		{
			canceled = signal.Func.Invoke();
		}
		return canceled;
	}

	public static void Cancel(CancellableSignal signal)
	{
		if (signal == null)
		{
			return;
		}
		signal.IsCancel = true;
	}

	private BooleanFunction Func;
	private string Comment;

	public bool IsCancel;

	public override string ToString()
	{
		return (Comment == null) ? string.Empty : Comment;
	}

}
