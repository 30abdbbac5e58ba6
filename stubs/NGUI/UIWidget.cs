// Stand-in for the NGUI library: the widget base class and the geometry a panel fills from it.
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public enum Pivot { TopLeft, Top, TopRight, Left, Center, Right, BottomLeft, Bottom, BottomRight }

	// Slots for the callers' own data.
	public object[] uiTag = new object[2];

	protected bool mChanged = true;
	protected Material mMat;
	protected Texture mTex;
	protected UIPanel mPanel;
	protected UIGeometry mGeom = new UIGeometry();
	Color mColor = Color.white;
	Pivot mPivot = Pivot.Center;
	Transform mTrans;

	public Color color { get { return mColor; } set { if (mColor != value) { mColor = value; mChanged = true; } } }
	public float alpha { get { return mColor.a; } set { Color c = mColor; c.a = value; color = c; } }
	public Pivot pivot { get { return mPivot; } set { if (mPivot != value) { mPivot = value; mChanged = true; } } }
	// Share of the width left of the pivot (x) and of the height below it (y): TopLeft is (0, 1).
	public Vector2 pivotOffset { get { int p = (int)mPivot; return new Vector2(p % 3 * 0.5f, 1f - p / 3 * 0.5f); } }
	public Transform cachedTransform { get { if (mTrans == null) mTrans = transform; return mTrans; } }
	public UIRoot root { get { return NGUITools.FindInParents<UIRoot>(gameObject); } }
	// What the panel's last pass filled.
	public UIGeometry geometry { get { return mGeom; } }

	public virtual Material material { get { return mMat; } set { if (mMat != value) { mMat = value; mChanged = true; } } }
	public virtual Texture mainTexture
	{
		get { Material m = material; return mTex != null ? mTex : (m != null ? m.mainTexture : null); }
		set { if (mTex != value) { mTex = value; mChanged = true; } }
	}
	// Size of the drawn area in local units before the transform's scale.
	public virtual Vector2 relativeSize { get { return Vector2.one; } }
	protected virtual bool OnKeepMaterial { get { return false; } }

	public virtual void MarkAsChanged() { mChanged = true; }

	public virtual void MakePixelPerfect()
	{
		Vector3 p = cachedTransform.localPosition;
		cachedTransform.localPosition = new Vector3(Mathf.Round(p.x), Mathf.Round(p.y), Mathf.Round(p.z));
	}

	// Joins the nearest panel at or above this object.
	public void CreatePanel()
	{
		if (mPanel != null || !enabled || !gameObject.activeInHierarchy) return;
		mPanel = NGUITools.FindInParents<UIPanel>(gameObject);
		if (mPanel != null) { mPanel.AddWidget(this); mChanged = true; }
	}

	protected virtual void OnEnable() { mChanged = true; CreatePanel(); }

	protected virtual void OnDisable()
	{
		if (mPanel != null) mPanel.RemoveWidget(this, -1, true);
		mPanel = null;
	}

	void Start() { OnStart(); }
	protected virtual void OnStart() { }

	// A widget placed under a panel after it was enabled joins it here.
	void Update() { if (mPanel == null) CreatePanel(); }

	public virtual bool OnUpdate() { return false; }
	public virtual void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) { }
	public virtual int CalcVertexCapacity() { return 4; }

	protected virtual void OnApplyTransform(ref Matrix4x4 worldToPanel, bool generateNormals)
	{
		mGeom.ApplyTransform(worldToPanel * cachedTransform.localToWorldMatrix, generateNormals);
	}

	// The panel's pass: refill when changed, then place the vertices in the panel's space.
	internal void UpdateGeometry(Matrix4x4 worldToPanel)
	{
		if (OnUpdate() || mChanged)
		{
			mGeom.Clear();
			OnFill(mGeom.verts, mGeom.uvs, mGeom.cols);
			mChanged = false;
		}
		OnApplyTransform(ref worldToPanel, false);
	}

	// The unit quad (0,0)-(1,-1) with the texture rect uv, in the widget's colour.
	protected void FillQuad(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, Rect uv)
	{
		verts.Add(new Vector3(1f, 0f)); verts.Add(new Vector3(1f, -1f)); verts.Add(new Vector3(0f, -1f)); verts.Add(Vector3.zero);
		uvs.Add(new Vector2(uv.xMax, uv.yMax)); uvs.Add(new Vector2(uv.xMax, uv.yMin));
		uvs.Add(new Vector2(uv.xMin, uv.yMin)); uvs.Add(new Vector2(uv.xMin, uv.yMax));
		Color32 c = color;
		for (int i = 0; i < 4; ++i) cols.Add(c);
	}

	// Places a unit quad so that the pivot sits at the transform's origin.
	protected void ApplyQuadTransform(ref Matrix4x4 worldToPanel, bool generateNormals)
	{
		Vector2 po = pivotOffset;
		mGeom.ApplyTransform(worldToPanel * cachedTransform.localToWorldMatrix, generateNormals, new Vector3(-po.x, 1f - po.y));
	}
}

public class UIGeometry
{
	public BetterList<Vector3> verts = new BetterList<Vector3>();
	public BetterList<Vector2> uvs = new BetterList<Vector2>();
	public BetterList<Color32> cols = new BetterList<Color32>();
	// The vertices in the panel's space.
	public BetterList<Vector3> rtpVerts = new BetterList<Vector3>();

	public void Clear() { verts.Clear(); uvs.Clear(); cols.Clear(); rtpVerts.Clear(); }

	// The stand-in keeps no normals, so generateNormals changes nothing.
	public void ApplyTransform(Matrix4x4 widgetToPanel, bool generateNormals, Vector3 offset = default(Vector3))
	{
		rtpVerts.Clear();
		for (int i = 0; i < verts.size; ++i) rtpVerts.Add(widgetToPanel.MultiplyPoint3x4(verts[i] + offset));
	}
}
