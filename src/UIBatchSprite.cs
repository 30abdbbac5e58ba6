/*
 * Batches many small atlas sprites into plain quad records that another component can draw in one
 * pass. Reset builds a pool of DefaultSpriteCache entries. It then turns SpriteNames, with the
 * optional prefix, into atlas sprite indexes and precomputes the UV rectangles of UVSets. Each
 * update, BeginUpdate empties the pool and RenderSprite hands out one entry per sprite with a draw
 * order. The caller fills that entry's corners, UVs and color, and EndUpdate appends the
 * handed-out entries to a BetterList of IBatchSpritable. Every UV lookup goes through
 * SpriteIndexes, so the name list and atlas must be loaded before any UV is requested.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIBatchSprite : MonoBehaviour
{
    // Datas
    public UIAtlas Atlas;
	public int SpriteMaxCount;
	public string[] SpriteNames;
	public string SpriteNamePrefix;
	/// <summary>
	/// Rectangles computed once by ResetUVSets; each entry's Index is a position in SpriteNames,
	/// not an atlas index.
	/// </summary>
	public UIBatchSprite.UVSet[] UVSets;
    /// <summary>
    /// SpriteNames with SpriteNamePrefix prepended, in the same order, so position i here matches
    /// position i in SpriteNames and SpriteIndexes.
    /// </summary>
    public FixedArray<string> SpriteNamesFinished { get; protected set; }
    /// <summary>
    /// Atlas sprite index for each entry of SpriteNamesFinished; the sprIdx arguments of the UV
    /// methods are positions in this array.
    /// </summary>
    public FixedValueArray<int> SpriteIndexes { get; protected set; }

	// Caches
    protected FixedPool<UIBatchSprite.IBatchSpritable> Pool;
    /// <summary>
    /// Number of entries handed out by RenderSprite since the last Clear, read from the pool.
    /// </summary>
    public int SpriteRenderCount { get { return Pool.Count; } }

    public UIWidget.Pivot SpriteDefaultPivot = UIWidget.Pivot.Center;

    /// <summary>
    /// Factory given to the pool; new entries start with no sprite assigned (sprIdx -1) and order
    /// 0.
    /// </summary>
    protected static UIBatchSprite.IBatchSpritable AllocateSprite(FixedPool<UIBatchSprite.IBatchSpritable> p)
    {
        return new DefaultSpriteCache()
            { Order = 0, deltaTime = 0f, sprIdx = -1 };
    }

    // Functions

    protected virtual void OnMakePool()
    {
        // SpriteMaxCount is passed as both size arguments, so the pool is sized by the inspector
        // value set before Reset runs.
        Pool = new FixedPool<UIBatchSprite.IBatchSpritable>(
            SpriteMaxCount, SpriteMaxCount, AllocateSprite);
    }

    /// <summary>
    /// Rebuilds the full names; for example prefix "fx_" and name "spark" give "fx_spark", while a
    /// null or empty prefix keeps the name unchanged.
    /// </summary>
    public void ChangeSpriteNames()
    {
        SpriteNamesFinished = new FixedArray<string>(SpriteNames.Length);
        for (int i = 0, iImax = SpriteNames.Length; i < iImax; ++i)
        {
            if (null != SpriteNamePrefix && 0 < SpriteNamePrefix.Length)
            {
                SpriteNamesFinished.Add(SpriteNamePrefix + SpriteNames[i]);
            }
            else
            {
                SpriteNamesFinished.Add(SpriteNames[i]);
            }
        }

        // Indexes depend on the names, so they are reloaded here; ChangeAtlas relies on
        // SpriteNamesFinished already existing.
        LoadIndexes();
    }

    /// <summary>
    /// Uses SpriteIndexes, so it must run after ChangeSpriteNames; ChangeAtlas does not call it, so
    /// UVSet rectangles keep the old atlas's values until this runs again.
    /// </summary>
    public void ResetUVSets()
    {
        if (null == UVSets)
            return;
        for (int i = 0; i < UVSets.Length; ++i)
            UVSets[i].Reset(this);
    }

	/// <summary>
	/// Swaps the atlas, remaps every name to the new atlas's indexes and returns the previous atlas
	/// to the caller.
	/// </summary>
	public UIAtlas ChangeAtlas(UIAtlas atlas)
	{
		UIAtlas oldAtlas = Atlas;
		this.Atlas = atlas;

        LoadIndexes();
        return oldAtlas;
	}

    protected void LoadIndexes()
    {
        // Reuses the existing array by clearing it when it is large enough, otherwise allocates a
        // new one.
        if (null == SpriteIndexes || SpriteIndexes.Capacity < SpriteNamesFinished.Capacity)
            SpriteIndexes = new FixedValueArray<int>(SpriteNamesFinished.Count);
        else
            SpriteIndexes.Clear();
        for (int i = 0, iImax = SpriteNamesFinished.Count; i < iImax; ++i)
        {
            string spriteName = SpriteNamesFinished[i];
            // Stores -1 when no atlas is set; the UV methods treat -1 as "no sprite" and return an
            // empty rectangle.
            SpriteIndexes.Add(null != Atlas ? Atlas.FindSpriteIndex(spriteName) : -1);
        }
    }

    /// <summary>
    /// Skips setup when Reset already ran, so calling Reset from other code before Start does not
    /// build everything twice.
    /// </summary>
    void Start()
    {
        if (null == Pool)
            Reset();
    }

    public void Reset()
    {
        if (null == Pool)
            OnMakePool();
        // Order matters: names must exist before indexes, and indexes before UV sets; the final
        // Clear leaves no entries handed out.
        ChangeSpriteNames();
        ResetUVSets();
        Clear();
    }

    public void Clear()
    {
        Pool.Clear();
    }

    public virtual void BeginUpdate()
    {
        Clear();
    }

    /// <summary>
    /// Appends entries 0 to Count-1 in allocation order; sorting by Order is left to whoever
    /// consumes the buffer.
    /// </summary>
    public virtual void EndUpdate(BetterList<UIBatchSprite.IBatchSpritable> buffer)
    {
        if (0 >= Pool.Count)
            return;
        for (int idx = 0, idxMax = Pool.Count; idx < idxMax; ++idx)
            buffer.Add(Pool[idx]);
    }

    /// <summary>
    /// Order is only stored here; the caller must still set position, UV and color on the returned
    /// entry.
    /// </summary>
    public virtual UIBatchSprite.IBatchSpritable RenderSprite(int order)
    {
        var r = Pool.Alloc();
        r.Order = order;
        return r;
    }

	/// <summary>
	/// Offsets are added to the atlas rectangle before conversion, so with pixel coordinates they
	/// are pixels; for example xMin 10 with xMinOffset 2 becomes 12. A -1 index or one past the
	/// atlas sprite list yields a zero rectangle.
	/// </summary>
	public Rect CalcSpriteUV(int sprIdx, int xMinOffset, int xMaxOffset, int yMinOffset, int yMaxOffset)
	{
        var idx = SpriteIndexes[sprIdx];
        if (-1 == idx || Atlas.spriteList.Count <= idx)
            return Rect.MinMaxRect(0f, 0f, 0f, 0f);
        Rect outer = Atlas.spriteList[idx].outer;
        outer.xMin += xMinOffset;
        outer.xMax += xMaxOffset;
        outer.yMin += yMinOffset;
        outer.yMax += yMaxOffset;
		var tx = Atlas.texture;
        // Pixel rectangles are converted to normalized texture coordinates using the atlas texture
        // size; rectangles already in texture coordinates are returned as they are.
        if (UIAtlas.Coordinates.Pixels == Atlas.coordinates)
            outer = NGUIMath.ConvertToTexCoords(outer, tx.width, tx.height);
        return outer;
	}

    public Rect GetSpriteUV(int sprIdx)
    {
        var idx = SpriteIndexes[sprIdx];
        if (-1 == idx || Atlas.spriteList.Count <= idx)
            return Rect.MinMaxRect(0f, 0f, 0f, 0f);
        Rect outer = Atlas.spriteList[idx].outer;
        var tx = Atlas.texture;
        if (UIAtlas.Coordinates.Pixels == Atlas.coordinates)
            outer = NGUIMath.ConvertToTexCoords(outer, tx.width, tx.height);
        return outer;
    }


    /// <summary>
    /// Returns the shift of the left-top corner as fractions of width and height: x is 0, -0.5 or
    /// -1 for left, middle or right pivots, and y is 0, +0.5 or +1 for top, middle or bottom
    /// pivots. Center gives (-0.5, +0.5).
    /// </summary>
    public static Vector2 CalcPivotOffset(UIWidget.Pivot pivot)
    {
        var offsetedLeftTop = Vector2.zero;
        if (pivot == UIWidget.Pivot.Top ||
            pivot == UIWidget.Pivot.Center ||
            pivot == UIWidget.Pivot.Bottom)
        {
            offsetedLeftTop.x = -0.5f;
        }
        else if (pivot == UIWidget.Pivot.TopRight ||
            pivot == UIWidget.Pivot.Right ||
            pivot == UIWidget.Pivot.BottomRight)
        {
            offsetedLeftTop.x = -1.0f;
        }
        if (pivot == UIWidget.Pivot.Left ||
            pivot == UIWidget.Pivot.Center ||
            pivot == UIWidget.Pivot.Right)
        {
            offsetedLeftTop.y = +0.5f;
        }
        else if (pivot == UIWidget.Pivot.BottomLeft ||
            pivot == UIWidget.Pivot.Bottom ||
            pivot == UIWidget.Pivot.BottomRight)
        {
            offsetedLeftTop.y = +1.0f;
        }
        return offsetedLeftTop;
    }

    /// <summary>
    /// Index offsettable uv. (do not offset when resetting ordinal uv)
    /// </summary>
	[System.Serializable]
	public class UVSet
	{
        public int Index;
        public int xMinOffset;
        public int xMaxOffset;
        public int yMinOffset;
        public int yMaxOffset;
        public Rect UV { get; private set; }

        public void Reset(UIBatchSprite bspr)
        {
            UV = bspr.CalcSpriteUV(Index, xMinOffset, xMaxOffset, yMinOffset, yMaxOffset);
        }
	}

    /// <summary>
    /// One sprite can be rendered once per frame.
    /// </summary>
    public class DefaultSpriteCache : IBatchSpritable
    {
        /// <summary>
        /// Corners run top-right, bottom-right, bottom-left, top-left, with y decreasing downward;
        /// uv uses the same order.
        /// </summary>
        public Vector2[] pos = new Vector2[4];
        public Vector2[] uv = new Vector2[4];
        public Color32 color = Color.white;
        public int Order { get; set; }
        /// <summary>
        /// Each entry is exactly one quad, so OnFill reads corners 0 to 3 only.
        /// </summary>
        public int Count { get { return 1; } }
        public int Start { get { return 0; } }

        // インターフェイス実装
        public Vector2 GetPosition(int idx) { return this.pos[idx]; }
        public Vector2 GetUV(int idx) { return this.uv[idx]; }
        /// <summary>
        /// One color is used for all four corners; idx is ignored.
        /// </summary>
        public Color32 GetColor(int idx) { return this.color; }

        public float deltaTime;
        public int sprIdx;

        public void UpdatePosition(Vector2 localPosition, Vector2 localScale, UIWidget.Pivot pivot)
        {
            UpdatePosition(localPosition.x, localPosition.y, localScale.x, localScale.y, pivot);
        }
        public void UpdatePosition(float x, float y, Vector2 localScale, UIWidget.Pivot pivot)
        {
            UpdatePosition(x, y, localScale.x, localScale.y, pivot);
        }
        public void UpdatePosition(Vector2 localPosition, float w, float h, UIWidget.Pivot pivot)
        {
            UpdatePosition(localPosition.x, localPosition.y, w, h, pivot);
        }
        /// <summary>
        /// Example: Center pivot, x=0, y=0, w=10, h=20 gives left-top (-5, 10), so the corners are
        /// (5,10), (5,-10), (-5,-10), (-5,10).
        /// </summary>
        public void UpdatePosition(float x, float y, float w, float h, UIWidget.Pivot pivot)
        {
            var offsetedLeftTop = UIBatchSprite.CalcPivotOffset(pivot);
            offsetedLeftTop.x *= w;
            offsetedLeftTop.y *= h;

            x += offsetedLeftTop.x;
            y += offsetedLeftTop.y;

            this.pos[0].x = x + w; this.pos[0].y = y;
            this.pos[1].x = x + w; this.pos[1].y = y - h;
            this.pos[2].x = x; this.pos[2].y = y - h;
            this.pos[3].x = x; this.pos[3].y = y;
        }


        public void UpdatePositionAndRotation(Vector2 localPosition, Vector2 localScale, UIWidget.Pivot pivot, Quaternion localRotation)
        {
            UpdatePositionAndRotation(localPosition.x, localPosition.y, localScale.x, localScale.y, pivot, localRotation);
        }
        public void UpdatePositionAndRotation(float x, float y, Vector2 localScale, UIWidget.Pivot pivot, Quaternion localRotation)
        {
            UpdatePositionAndRotation(x, y, localScale.x, localScale.y, pivot, localRotation);
        }
        public void UpdatePositionAndRotation(Vector2 localPosition, float w, float h, UIWidget.Pivot pivot, Quaternion localRotation)
        {
            UpdatePositionAndRotation(localPosition.x, localPosition.y, w, h, pivot, localRotation);
        }
        /// <summary>
        /// Builds the corners relative to the pivot point, rotates them about it, and only then
        /// adds x and y, so the quad spins around its pivot and not around the origin.
        /// </summary>
        public void UpdatePositionAndRotation(float x, float y, float w, float h, UIWidget.Pivot pivot, Quaternion localRotation)
        {
            var offsetedLeftTop = UIBatchSprite.CalcPivotOffset(pivot);

            this.pos[0].x = (1f + offsetedLeftTop.x) * w; this.pos[0].y = (0f + offsetedLeftTop.y) * h;
            this.pos[1].x = (1f + offsetedLeftTop.x) * w; this.pos[1].y = (-1f + offsetedLeftTop.y) * h;
            this.pos[2].x = (0f + offsetedLeftTop.x) * w; this.pos[2].y = (-1f + offsetedLeftTop.y) * h;
            this.pos[3].x = (0f + offsetedLeftTop.x) * w; this.pos[3].y = (0f + offsetedLeftTop.y) * h;

            // rotate
            this.pos[0] = localRotation * this.pos[0];
            this.pos[1] = localRotation * this.pos[1];
            this.pos[2] = localRotation * this.pos[2];
            this.pos[3] = localRotation * this.pos[3];

            // Translation comes after rotation; doing it first would rotate the quad around the
            // parent origin instead.
            this.pos[0].x += x; this.pos[0].y += y;
            this.pos[1].x += x; this.pos[1].y += y;
            this.pos[2].x += x; this.pos[2].y += y;
            this.pos[3].x += x; this.pos[3].y += y;
        }

        /// <summary>
        /// UV corners follow the position order, with xMax,yMax paired with the top-right corner,
        /// so the texture is not mirrored.
        /// </summary>
        public void UpdateUV(UIBatchSprite batchSprite, int sprIdx)
        {
            this.sprIdx = sprIdx;
            var rt = batchSprite.GetSpriteUV(sprIdx);
            this.uv[0].x = rt.xMax; this.uv[0].y = rt.yMax;
            this.uv[1].x = rt.xMax; this.uv[1].y = rt.yMin;
            this.uv[2].x = rt.xMin; this.uv[2].y = rt.yMin;
            this.uv[3].x = rt.xMin; this.uv[3].y = rt.yMax;
        }

        public void UpdateUV(UIBatchSprite batchSprite, int sprIdx, int xMinOffset, int xMaxOffset, int yMinOffset, int yMaxOffset)
        {
            this.sprIdx = sprIdx;
            var rt = batchSprite.CalcSpriteUV(sprIdx, xMinOffset, xMaxOffset, yMinOffset, yMaxOffset);
            this.uv[0].x = rt.xMax; this.uv[0].y = rt.yMax;
            this.uv[1].x = rt.xMax; this.uv[1].y = rt.yMin;
            this.uv[2].x = rt.xMin; this.uv[2].y = rt.yMin;
            this.uv[3].x = rt.xMin; this.uv[3].y = rt.yMax;
        }

        public void UpdateColor(Color32 color)
        {
            this.color = color;
        }
    }

    public interface IBatchSpritable
    {
        int Order { get; set; }
        int Count { get; }
        int Start { get; }
        Vector2 GetPosition(int idx);
        Vector2 GetUV(int idx);
        Color32 GetColor(int idx);
    }
}
