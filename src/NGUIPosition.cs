using UnityEngine;

/// <summary>
/// Conversions between screen, NGUI local and world positions of the UI camera
/// (orthographic size 1: world y runs -1..1, x -AspectRatio..AspectRatio; one NGUI local unit is one screen pixel).
/// </summary>
public static class NGUIPosition
{
	/// <summary>
	/// Screen width over height.
	/// </summary>
	public static float AspectRatio
	{
		get { return (float)Screen.width / Screen.height; }
	}

	/// <summary>
	/// NGUI local units per world unit: half the screen width spans AspectRatio world units.
	/// </summary>
	public static float ManualHalfW
	{
		get { return Screen.width * 0.5f / AspectRatio; }
	}

	public static Vector2 ConvertNGUILocalPosToWorldPos(Vector2 localPos)
	{
		return localPos / ManualHalfW;
	}

	/// <summary>
	/// Screen position (origin bottom left) to NGUI local position (origin at the screen centre).
	/// </summary>
	public static Vector2 GamePosToNGUILocalPos(Vector2 screenPos)
	{
		return new Vector2(screenPos.x - Screen.width * 0.5f, screenPos.y - Screen.height * 0.5f);
	}
}
