/*
 * Forwards NGUI press and drag events from this object to a UIDraggableCircularPanel. Awake
 * resolves the panel from a serialized UIPanel reference, adding the component if it is absent,
 * and Start falls back to searching the parents. While dragging, the touch's pressed object is
 * handed to the panel and a synthetic release is sent to this object.
 */
using UnityEngine;

/// <summary>
/// Attaching this script to a child of a UIDraggableCircularPanel forwards its press and drag events to that panel.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Drag Circular Panel Contents")]
[ExecuteInEditMode]
public class UIDraggableCircularPanelContents : MonoBehaviour
{
	public UIDraggableCircularPanel draggableCircularPanel;

	/// <summary>
	/// Read only in Awake to resolve draggableCircularPanel, then cleared so the lookup happens
	/// once.
	/// </summary>
	[SerializeField][HideInInspector]
	UIPanel panel;


	/// <summary>
	/// True only while OnDrag sends its own OnPress(false), so that release is not forwarded to the
	/// panel as well.
	/// </summary>
	bool block = false;

	void Awake ()
	{
		if (panel != null) {
			if (draggableCircularPanel == null) {
				draggableCircularPanel = panel.GetComponent<UIDraggableCircularPanel> ();
				if (draggableCircularPanel == null)
					draggableCircularPanel = panel.gameObject.AddComponent<UIDraggableCircularPanel> ();
			}
			panel = null;
		}
	}

	void Start ()
	{
		// Runs after every Awake, so the parent search applies only when neither the inspector nor
		// Awake supplied a panel.
		if (draggableCircularPanel == null)
			draggableCircularPanel = NGUITools.FindInParents<UIDraggableCircularPanel> (gameObject);
	}

	void OnPress (bool pressed)
	{
		if (block)
			return;

		if (enabled && NGUITools.GetActive (gameObject) && draggableCircularPanel != null)
			draggableCircularPanel.Press (pressed);
	}

	void OnDrag (Vector2 delta)
	{
		if (enabled && NGUITools.GetActive (gameObject) && draggableCircularPanel != null) {
			draggableCircularPanel.Drag (delta);
			// ボタンを潰す
			UICamera.currentTouch.pressed = draggableCircularPanel.gameObject;
			block = true;
			gameObject.SendMessage ("OnPress", false, SendMessageOptions.DontRequireReceiver);
			block = false;
		}
	}
}
