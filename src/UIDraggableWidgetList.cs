/*
 * Fits a UIDraggablePanel to a UIWidgetListSorter. Reset reparents the sorter under the clipping
 * panel and stretches DragObject along the sorter's axis. It then moves the panel to
 * ScrollStartPos. Update enables only the widgets the panel can see, and Set swaps in a new sorter
 * and reruns Reset.
 */
using UnityEngine;

public class UIDraggableWidgetList : MonoBehaviour
{
	public UIDraggablePanel DragPanel;
	public UIWidgetListSorter ListSorter;

	public Transform DragObject;
	public float ScrollStartPos;
	public float ListSorterZ = -10f;
	public bool IsBuiltIn = true;

	private void Start()
	{
		if (IsBuiltIn)
		{
			Reset();
		}
	}

	public void Reset()
	{
		// Without a sorter there is nothing to scroll, so dragging is switched off instead.
		if(ListSorter)
		{
			DragPanel.enabled = true;

			if (ListSorter.transform.parent != DragPanel.panel.cachedTransform)
			{
				ListSorter.transform.parent = DragPanel.panel.cachedTransform;
			}

			ListSorter.transform.localPosition = new Vector3(0f,0f,ListSorterZ);
			ListSorter.transform.localScale = Vector3.one;
			if (ListSorter.IsHorizontal)
			{
				var scale = DragObject.localScale;
				// Drag extent is the content length plus the soft clip margin. For example, Length
				// 500 with softness 20 gives a scale of 520.
				scale.x = ListSorter.Length + DragPanel.panel.clipSoftness.x;
				DragObject.localScale = scale;
				// Called after DragObject is resized and before the panel is moved to
				// ScrollStartPos.
				DragPanel.ResetFirstPosition();

				var pos = DragPanel.transform.localPosition;
				pos.x = ScrollStartPos;
				DragPanel.transform.localPosition = pos;
			}
			else
			{
				var scale = DragObject.localScale;
				scale.y = ListSorter.Length + DragPanel.panel.clipSoftness.y;
				DragObject.localScale = scale;
				DragPanel.ResetFirstPosition();

				var pos = DragPanel.transform.localPosition;
				pos.y = ScrollStartPos;
				DragPanel.transform.localPosition = pos;
			}
		}
		else
		{
			DragPanel.enabled = false;
		}
	}

	private void Update()
	{
		if (ListSorter)
		{
			var count = ListSorter.Widgets.Count;
			for (int i = 0 ; i < count ; ++i)
			{
				var widget = ListSorter.Widgets[i];
				bool isVisible = DragPanel.panel.CheckVisible(widget);
				// Active state changes only when it disagrees with visibility, so widgets that
				// already match are left untouched each frame.
				if (widget.gameObject.activeSelf && !isVisible)
				{
					widget.gameObject.SetActive(false);
				}
				else if (!widget.gameObject.activeSelf && isVisible)
				{
					widget.gameObject.SetActive(true);
				}
			}
		}
	}

	public void Set(UIWidgetListSorter sorter)
	{
		ListSorter = sorter;
		Reset();
	}
}
