/// <summary>
/// Destroys an engine object through its own reference.
/// </summary>
public static class ObjectExtension
{
	public static void Destroy(this UnityEngine.Object obj)
	{
		UnityEngine.Object.Destroy(obj);
	}
}
