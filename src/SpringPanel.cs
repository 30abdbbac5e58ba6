/*
 * Springs a panel toward a target using unscaled time, shifting its clip range by the opposite
 * offset so the visible area stays put, and refreshes any draggable panel's scrollbars. Begin sets
 * the target, the strength and the starting simulated position. The unrounded simulated position
 * is kept apart so that pixel rounding never feeds back into the spring.
 */
using UnityEngine;

[AddComponentMenu("NGUI/Internal/Spring Panel")]
[RequireComponent(typeof(UIPanel))]
public class SpringPanel : IgnoreTimeScale
{
	public Vector3 target = Vector3.zero;
	public float strength = 10f;

	UIPanel mPanel;
	Transform mTrans;
    float mThreshold = 0f;
    UIDraggablePanel mDrag;
    private bool pixelAnim;
    private Vector3 simulate;

	void Start ()
	{
		mPanel = GetComponent<UIPanel>();
        this.mDrag = base.GetComponent<UIDraggablePanel>();
		mTrans = transform;
	}

	void Update ()
	{
		float delta = this.UpdateRealTimeDelta();
		Vector3 pos = this.simulate;
		// Set once per run to 0.5% of the starting distance, so a distance of 200 gives 1.
		if (mThreshold == 0f) mThreshold = (target - pos).magnitude * 0.005f;
        this.simulate = NGUIMath.SpringLerp(simulate, target, strength, delta);
		Vector3 distance = this.simulate - pos;
		const float slow = 0.55f;
		// Steps under 0.55 are lengthened to 0.55, never past the target, so the slow tail of the spring still ends.
		if (slow > distance.magnitude)
		{
			this.simulate = pos + distance.normalized * Mathf.Min(slow, (target - pos).magnitude);
		}
		if (mThreshold >= (this.simulate - target).magnitude)
		{
			this.simulate = target;
			enabled = false;
		}
		Vector3 pixelEffect = this.simulate;
		if (this.pixelAnim)
		{
			// Rounds half away from zero: 2.5 becomes 3, and -2.5 becomes -3.
			pixelEffect.x = (int)(pixelEffect.x + ((0f < pixelEffect.x) ? 0.5f : -0.5f));
			pixelEffect.y = (int)(pixelEffect.y + ((0f < pixelEffect.y) ? 0.5f : -0.5f));
			pixelEffect.z = (int)(pixelEffect.z + ((0f < pixelEffect.z) ? 0.5f : -0.5f));
		}
        Vector3 lastPos = mTrans.localPosition;
        mTrans.localPosition = pixelEffect;
        Vector3 offset = pixelEffect - lastPos;
        Vector4 clipRange = mPanel.clipRange;
        // Moving the panel by +10 moves the clip centre by -10.
        clipRange.x -= offset.x;
        clipRange.y -= offset.y;
        mPanel.clipRange = clipRange;
        if (mDrag != null) mDrag.UpdateScrollbars(false);
	}

	/// <summary>
	/// Start the tweening process.
	/// </summary>

	static public SpringPanel Begin (GameObject go, Vector3 pos, float strength, bool pixelAnim)
	{
		SpringPanel sp = go.GetComponent<SpringPanel>();
		if (sp == null) sp = go.AddComponent<SpringPanel>();
		sp.pixelAnim = pixelAnim;
		if (pixelAnim)
		{
			pos.x = (int)(pos.x + ((0f < pos.x) ? 0.5f : -0.5f));
			pos.y = (int)(pos.y + ((0f < pos.y) ? 0.5f : -0.5f));
			pos.z = (int)(pos.z + ((0f < pos.z) ? 0.5f : -0.5f));
		}
		sp.target = pos;
		sp.strength = strength;
		sp.simulate = go.transform.localPosition;

		if (!sp.enabled)
		{
			// Only a stopped spring recomputes its threshold; a running one keeps it.
			sp.mThreshold = 0f;
			sp.enabled = true;
		}
		return sp;
	}
}
