using UnityEngine;

/// <summary>
/// 2D helpers for NGUI positions.
/// </summary>
public static class NGUIExtension2D
{
	public static Vector2 xy(this Vector3 v)
	{
		return new Vector2(v.x, v.y);
	}
}
