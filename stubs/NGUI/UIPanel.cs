// Stand-in for the NGUI library: the panel that clips its widgets and fills their geometry, and the UI root.
using System.Collections.Generic;
using UnityEngine;

public class UIPanel : MonoBehaviour
{
	public UIDrawCall.Clipping clipping = UIDrawCall.Clipping.None;
	// Centre (x, y) and size (z, w) of the clip area in the panel's space.
	public Vector4 clipRange;
	public Vector2 clipSoftness;

	List<UIWidget> mWidgets = new List<UIWidget>();
	Transform mTrans;

	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	Rect clipRect { get { return new Rect(clipRange.x - clipRange.z * 0.5f, clipRange.y - clipRange.w * 0.5f, clipRange.z, clipRange.w); } }

	// Whether the current touch's hit point lies inside the clip area.
	public bool isHit
	{
		get { return clipping == UIDrawCall.Clipping.None || clipRect.Contains(cachedTransform.InverseTransformPoint(UICamera.lastHit.point)); }
	}

	// Whether the widget's bounds overlap the clip area.
	public bool CheckVisible(UIWidget w)
	{
		if (clipping == UIDrawCall.Clipping.None) return true;
		Bounds b = NGUIMath.CalculateRelativeWidgetBounds(cachedTransform, new UIWidget[] { w }, 0, 1);
		return clipRect.Overlaps(Rect.MinMaxRect(b.min.x, b.min.y, b.max.x, b.max.y));
	}

	internal void AddWidget(UIWidget w) { if (!mWidgets.Contains(w)) mWidgets.Add(w); }

	// Index -1 looks the widget up; markChanged makes it refill wherever it is drawn next.
	public void RemoveWidget(UIWidget w, int index, bool markChanged)
	{
		if (index < 0) mWidgets.Remove(w); else mWidgets.RemoveAt(index);
		if (markChanged) w.MarkAsChanged();
	}

	// Like NGUI's, the pass draws only widgets that have a material.
	void LateUpdate()
	{
		Matrix4x4 worldToPanel = cachedTransform.worldToLocalMatrix;
		foreach (UIWidget w in mWidgets.ToArray()) if (w.material != null) w.UpdateGeometry(worldToPanel);
	}
}

public class UIDrawCall
{
	public enum Clipping { None, HardClip, AlphaClip, SoftClip }
}

public class UIRoot : MonoBehaviour
{
	public float pixelSizeAdjustment = 1f;
}
