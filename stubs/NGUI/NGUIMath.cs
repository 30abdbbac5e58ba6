// Stand-in for the NGUI library: its math and object helpers.
using UnityEngine;

public static class NGUIMath
{
	// Moves strength * deltaTime of the way from from to to, at most all of it.
	public static Vector3 SpringLerp(Vector3 from, Vector3 to, float strength, float deltaTime) { return Vector3.Lerp(from, to, strength * deltaTime); }

	// Pixels run down from the texture's top, texture coordinates up from its bottom.
	public static Rect ConvertToTexCoords(Rect r, int width, int height)
	{
		return Rect.MinMaxRect(r.xMin / width, 1f - r.yMax / height, r.xMax / width, 1f - r.yMin / height);
	}

	public static Vector2 ConvertToTexCoords(Vector2 p, int width, int height) { return new Vector2(p.x / width, 1f - p.y / height); }

	public static Rect ConvertToPixels(Rect r, int width, int height, bool round)
	{
		Rect p = Rect.MinMaxRect(r.xMin * width, (1f - r.yMax) * height, r.xMax * width, (1f - r.yMin) * height);
		return round ? Rect.MinMaxRect(Mathf.Round(p.xMin), Mathf.Round(p.yMin), Mathf.Round(p.xMax), Mathf.Round(p.yMax)) : p;
	}

	// Bounds of widgets[start .. start+count) in root's local space, each widget spanning its
	// relativeSize around its pivot.
	public static Bounds CalculateRelativeWidgetBounds(Transform root, UIWidget[] widgets, int start, int count)
	{
		Bounds b = new Bounds();
		Matrix4x4 toRoot = root.worldToLocalMatrix;
		for (int i = start; i < start + count; ++i)
		{
			Vector2 size = widgets[i].relativeSize, po = widgets[i].pivotOffset;
			Matrix4x4 m = toRoot * widgets[i].cachedTransform.localToWorldMatrix;
			for (int c = 0; c < 4; ++c)
			{
				Vector3 p = m.MultiplyPoint3x4(new Vector3(((c & 1) - po.x) * size.x, ((c >> 1) - po.y) * size.y));
				if (i == start && c == 0) b = new Bounds(p, Vector3.zero); else b.Encapsulate(p);
			}
		}
		return b;
	}
}

public static class NGUITools
{
	public static bool GetActive(GameObject go) { return go && go.activeInHierarchy; }

	// The first T on go or above it.
	public static T FindInParents<T>(GameObject go) where T : Component
	{
		for (Transform t = go != null ? go.transform : null; t != null; t = t.parent)
		{
			T c = t.GetComponent<T>();
			if (c != null) return c;
		}
		return null;
	}
}
