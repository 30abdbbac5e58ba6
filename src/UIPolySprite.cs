/// <summary>
/// 頂点情報に任意の大きさを指定できるようにした UISprite
/// </summary>
public class UIPolySprite : UISprite
{
    /// <summary> 左上頂点座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 LT;
    /// <summary> 左下頂点座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 LB;
    /// <summary> 右上頂点座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 RT;
    /// <summary> 右下頂点座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 RB;
    /// <summary> 左上頂点UV座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 LTUV;
    /// <summary> 左下頂点UV座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 LBUV;
    /// <summary> 右上頂点UV座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 RTUV;
    /// <summary> 右下頂点UV座標の移動量 </summary>
	[UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Vector2 RBUV;

    /// <summary> 頂点座標 </summary>
	[UnityEngine.HideInInspector]
	public UnityEngine.Vector3[] pos;
    /// <summary> 頂点UV座標 </summary>
	[UnityEngine.HideInInspector]
	public UnityEngine.Vector2[] uvs;

    /// <summary> UVサイズ伸縮量 </summary>
    [UnityEngine.SerializeField, UnityEngine.HideInInspector]
	public UnityEngine.Rect Padding = new UnityEngine.Rect(0, 0, 0, 0);

	/// <summary> 現在の左上頂点位置(ローカル座標) </summary>
	public UnityEngine.Vector2 CurLeftTopPos
	{
		get
		{
            // Each corner getter adds that corner's offset to the transform's local x and y.
            return NGUIExtension2D.xy(cachedTransform.localPosition) + this.LT;
		}
	}

	/// <summary> 現在の左下頂点位置(ローカル座標) </summary>
	public UnityEngine.Vector2 CurLeftBottomPos
	{
		get
		{
            return NGUIExtension2D.xy(cachedTransform.localPosition) + this.LB;
		}
	}

	/// <summary> 現在の右上頂点位置(ローカル座標) </summary>
	public UnityEngine.Vector2 CurRightTopPos
	{
		get
		{
            return NGUIExtension2D.xy(cachedTransform.localPosition) + this.RT;
		}
	}

	/// <summary> 現在の右下頂点位置(ローカル座標) </summary>
	public UnityEngine.Vector2 CurRightBottomPos
	{
		get
		{
            return NGUIExtension2D.xy(cachedTransform.localPosition) + this.RB;
		}
	}

    /// <summary> 
    /// 頂点情報,UV情報の更新
    /// </summary>
    public void UpdatePoly()
    {
        this.UpdateVertices();
        this.UpdateUVs();

        // mChanged marks the geometry dirty so OnUpdate and UpdateUVs(bool) pick the change up.
        this.mChanged = true;
    }

	/// <summary> 
	/// 移動量から大きさを再設定する
	/// </summary>
	public void SetRect()
	{
		// Resets the corner offsets to a rectangle the size of localScale around the origin. For
		// example, scale (100, 50) gives LT (-50, 25) and RB (50, -25). It then resets UVs too.
		UnityEngine.Vector3 scl = cachedTransform.localScale;

        // 中心を原点に思われるように足しておく
        UnityEngine.Vector2 off = new UnityEngine.Vector2(scl.x / 2.0f, scl.y / 2.0f);

        this.LT = new UnityEngine.Vector2(-off.x, off.y);
        this.LB = new UnityEngine.Vector2(-off.x, -off.y);
        this.RT = new UnityEngine.Vector2(off.x, off.y);
        this.RB = new UnityEngine.Vector2(off.x, -off.y);

        this.mChanged = true;

        // UVサイズ更新
        this.SetUV();
    }

	/// <summary> 
    /// 移動量からUVの座標を再設定する
	/// </summary>
	public void SetUV()
	{
        // UV corners come from mOuter: top corners take yMin and bottom corners take yMax.
        UnityEngine.Vector2 min = new UnityEngine.Vector2(this.mOuter.xMin, this.mOuter.yMin);
        UnityEngine.Vector2 max = new UnityEngine.Vector2(this.mOuter.xMax, this.mOuter.yMax);

        this.LTUV = min;
        this.LBUV = new UnityEngine.Vector2(min.x, max.y);
        this.RTUV = new UnityEngine.Vector2(max.x, min.y);
        this.RBUV = max;

		this.mChanged = true;
	}

    protected override void OnApplyTransform(ref UnityEngine.Matrix4x4 worldToPanel, bool generateNormals)
    {
        base.OnApplyTransform(ref worldToPanel, generateNormals);
        
        // Vertices are recomputed after the base transform step so that localScale changes reach
        // the mesh.
        UpdateVertices();
    }

    public override void UpdateUVs( bool force )
	{
		base.UpdateUVs( force );
		// Own UVs are rebuilt only while mChanged is set.
		if ( mChanged )
			this.UpdateUVs();
	}

    /// <summary> 
    /// 更新処理
    /// (頂点情報のみ)
    /// </summary>
    public override bool OnUpdate()
    {
		bool changed = base.OnUpdate();
		// Reports a change whenever mChanged is set, so the mesh is refilled.
		if ( mChanged )
		{
			this.UpdateVertices();
			return true;
		}
		return changed;
    }

    /// <summary> 
    /// 頂点情報の更新
	/// localscaleを変更してもメッシュには伝わらないので、それと連動するためにこの大きさを使用する
    /// </summary>
    public virtual void UpdateVertices()
	{
		// Converts corner offsets into fractions of localScale, because the mesh is later scaled
		// by the transform. Adding off.x and subtracting off.y moves the origin to the top-left.
		// For example, scale (100, 50) after SetRect maps RT (50, 25) to (100, 0), which becomes
		// (1, 0), and LB (-50, -25) to (0, -50), which becomes (0, -1). A zero scale axis yields 0
		// instead of dividing. Vertex order is RT, RB, LB, LT, matching uvs.
		if ( pos == null || pos.Length != 4 )
			pos = new UnityEngine.Vector3[4];
		
        UnityEngine.Vector3 scl = cachedTransform.localScale;

        // 中心を原点に思われるように足しておく
        UnityEngine.Vector2 off = new UnityEngine.Vector2(scl.x / 2.0f, scl.y / 2.0f);

		UnityEngine.Vector2 lt = new UnityEngine.Vector2(LT.x + off.x, LT.y - off.y);
		UnityEngine.Vector2 lb = new UnityEngine.Vector2(LB.x + off.x, LB.y - off.y);
		UnityEngine.Vector2 rt = new UnityEngine.Vector2(RT.x + off.x, RT.y - off.y);
		UnityEngine.Vector2 rb = new UnityEngine.Vector2(RB.x + off.x, RB.y - off.y);
		float z = cachedTransform.localPosition.z;

		// 座標値を localScale に対する比率に直す
		pos[0] = new UnityEngine.Vector3((rt.x == 0 || scl.x == 0) ? 0.0f : rt.x / scl.x,
		                     (rt.y == 0 || scl.y == 0) ? 0.0f : rt.y / scl.y, z);
		pos[1] = new UnityEngine.Vector3((rb.x == 0 || scl.x == 0) ? 0.0f : rb.x / scl.x, 
		                     (rb.y == 0 || scl.y == 0) ? 0.0f : rb.y / scl.y, z);
		pos[2] = new UnityEngine.Vector3((lb.x == 0 || scl.x == 0) ? 0.0f : lb.x / scl.x, 
		                     (lb.y == 0 || scl.y == 0) ? 0.0f : lb.y / scl.y, z);
		pos[3] = new UnityEngine.Vector3((lt.x == 0 || scl.x == 0) ? 0.0f : lt.x / scl.x,
		                     (lt.y == 0 || scl.y == 0) ? 0.0f : lt.y / scl.y, z);
    }

    /// <summary> 
    /// UV情報の更新
    /// </summary>
    public virtual void UpdateUVs()
    {
		// Returns without touching uvs when there is no atlas or texture.
		if ( null == atlas )
			return;
		
		UnityEngine.Texture tex = mainTexture;
		if ( null == tex )
			return;
		
		if ( uvs == null || uvs.Length != 4 )
			uvs = new UnityEngine.Vector2[4];

		// Each edge adds OuterOffset and Padding. Pixel-space atlases are then converted to 0-1
		// texture coordinates.
		uvs[0] = new UnityEngine.Vector2(RTUV.x + OuterOffset.xMax + Padding.xMax, RTUV.y + OuterOffset.yMax + Padding.yMax);
		uvs[1] = new UnityEngine.Vector2(RBUV.x + OuterOffset.xMax + Padding.xMax, RBUV.y + OuterOffset.yMin + Padding.yMin);
		uvs[2] = new UnityEngine.Vector2(LBUV.x + OuterOffset.xMin + Padding.xMin, LBUV.y + OuterOffset.yMin + Padding.yMin);
		uvs[3] = new UnityEngine.Vector2(LTUV.x + OuterOffset.xMin + Padding.xMin, LTUV.y + OuterOffset.yMax + Padding.yMax);


		if (atlas.coordinates == UIAtlas.Coordinates.Pixels)
		{
			uvs[0] = NGUIMath.ConvertToTexCoords(uvs[0], tex.width, tex.height);
			uvs[1] = NGUIMath.ConvertToTexCoords(uvs[1], tex.width, tex.height);
			uvs[2] = NGUIMath.ConvertToTexCoords(uvs[2], tex.width, tex.height);
			uvs[3] = NGUIMath.ConvertToTexCoords(uvs[3], tex.width, tex.height);
		}
    }

    /// <summary> 
    /// 描画頂点、UVを設定
    /// </summary>
	public override void OnFill(BetterList<UnityEngine.Vector3> verts, BetterList<UnityEngine.Vector2> uvs, BetterList<UnityEngine.Color32> cols)
	{
		// Lazily builds both arrays. Each of the four vertices gets the same widget colour.
		if ( null == pos || pos.Length != 4 )
			UpdateVertices();
		if ( null == this.uvs || this.uvs.Length != 4 )
			UpdateUVs();

		verts.Add(pos[0]);
		verts.Add(pos[1]);
		verts.Add(pos[2]);
		verts.Add(pos[3]);
		
		uvs.Add(this.uvs[0]);
		uvs.Add(this.uvs[1]);
		uvs.Add(this.uvs[2]);
		uvs.Add(this.uvs[3]);
		
        UnityEngine.Color32 col = color;
		cols.Add (col);
		cols.Add (col);
		cols.Add (col);
		cols.Add (col);
	}
}
