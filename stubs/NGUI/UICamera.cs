// Stand-in for the NGUI library: its event system's touch state and the host's touch calls, the scroll bar, draggable panel and real-time behaviour.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	public enum ClickNotification { None, Always, BasedOnDelta }

	public class MouseOrTouch
	{
		public Vector2 pos;
		public GameObject pressed;
		public ClickNotification clickNotification = ClickNotification.Always;
	}

	public static int currentTouchID = -1;
	public static MouseOrTouch currentTouch = new MouseOrTouch();
	public static RaycastHit lastHit;
	public static Camera currentCamera;

	void Awake() { currentCamera = GetComponent<Camera>(); }

	// Host: a touch goes down on go at a screen position; go gets OnPress(true).
	public static void Press(GameObject go, Vector2 pos, int id = 0)
	{
		currentTouch = new MouseOrTouch();
		currentTouch.pressed = go;
		currentTouchID = id;
		Aim(pos);
		go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
	}

	// Host: the touch moves to pos; the pressed object gets OnDrag with the move in pixels.
	public static void Drag(Vector2 pos)
	{
		Vector2 delta = pos - currentTouch.pos;
		Aim(pos);
		currentTouch.pressed.SendMessage("OnDrag", delta, SendMessageOptions.DontRequireReceiver);
	}

	// Host: the touch lifts at pos; the pressed object gets OnPress(false).
	public static void Release(Vector2 pos)
	{
		GameObject go = currentTouch.pressed;
		Aim(pos);
		currentTouch.pressed = null;
		go.SendMessage("OnPress", false, SendMessageOptions.DontRequireReceiver);
	}

	// The touch's hit point lies on the pressed object's plane, along the camera's ray.
	static void Aim(Vector2 pos)
	{
		currentTouch.pos = pos;
		float d;
		if (currentCamera == null) return;
		Ray ray = currentCamera.ScreenPointToRay(pos);
		if (new Plane(Vector3.back, currentTouch.pressed.transform.position).Raycast(ray, out d)) lastHit.point = ray.GetPoint(d);
	}
}

public class UIScrollBar : MonoBehaviour
{
	public delegate void OnScrollBarChange(UIScrollBar sb);
	public OnScrollBarChange onChange;
	public OnScrollBarChange onEnd;
	float mValue, mAlpha = 1f;

	// 0..1; a new value raises onChange.
	public float scrollValue
	{
		get { return mValue; }
		set { value = Mathf.Clamp01(value); if (mValue != value) { mValue = value; if (onChange != null) onChange(this); } }
	}

	// Fades the widgets that draw the bar.
	public float alpha
	{
		get { return mAlpha; }
		set { mAlpha = value; foreach (UIWidget w in GetComponentsInChildren<UIWidget>(true)) w.alpha = value; }
	}

	void OnPress(bool pressed) { if (!pressed && onEnd != null) onEnd(this); }
}

[RequireComponent(typeof(UIPanel))]
public class UIDraggablePanel : MonoBehaviour
{
	Vector3 mFirstPos;

	public UIPanel panel { get; private set; }

	void Awake() { panel = GetComponent<UIPanel>(); mFirstPos = transform.localPosition; }

	// The stand-in has no scroll bars of its own to update.
	public void UpdateScrollbars(bool recalculateBounds) { }

	// Moves the panel back to where it started, its clip area moving the other way so it stays put.
	public void ResetFirstPosition()
	{
		Vector3 d = mFirstPos - transform.localPosition;
		Vector4 c = panel.clipRange;
		c.x -= d.x;
		c.y -= d.y;
		panel.clipRange = c;
		transform.localPosition = mFirstPos;
	}
}

public class IgnoreTimeScale : MonoBehaviour
{
	float mTime;

	void OnEnable() { mTime = Time.realtimeSinceStartup; }

	// Real seconds since the last call or since enabled.
	protected float UpdateRealTimeDelta()
	{
		float d = Time.realtimeSinceStartup - mTime;
		mTime = Time.realtimeSinceStartup;
		return d;
	}
}
