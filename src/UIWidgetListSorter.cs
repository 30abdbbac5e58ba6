using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Lays out the child widgets one after another in child order: left to right, or top to bottom,
/// starting at this object's origin.
/// </summary>
public class UIWidgetListSorter : MonoBehaviour
{
	public bool IsHorizontal;

	private List<UIWidget> mWidgets;
	private float mLength;

	/// <summary>
	/// The child widgets in order.
	/// </summary>
	public List<UIWidget> Widgets
	{
		get
		{
			if (null == mWidgets)
			{
				Sort();
			}
			return mWidgets;
		}
	}

	/// <summary>
	/// Extent of the widgets along the list's axis, laying them out anew.
	/// </summary>
	public float Length
	{
		get
		{
			Sort();
			return mLength;
		}
	}

	private void Sort()
	{
		mWidgets = new List<UIWidget>();
		mLength = 0f;
		for (int i = 0; i < transform.childCount; ++i)
		{
			UIWidget widget = transform.GetChild(i).GetComponent<UIWidget>();
			if (null == widget)
			{
				continue;
			}

			Vector2 size = Vector2.Scale(widget.relativeSize, widget.cachedTransform.localScale);
			Vector2 po = widget.pivotOffset;
			Vector3 pos = widget.cachedTransform.localPosition;
			if (IsHorizontal)
			{
				pos.x = mLength + po.x * size.x;
				mLength += size.x;
			}
			else
			{
				pos.y = -mLength - (1f - po.y) * size.y;
				mLength += size.y;
			}
			widget.cachedTransform.localPosition = pos;
			mWidgets.Add(widget);
		}
	}
}
