/*
 * Draws the quads collected from UIBatchSprite as one NGUI widget using the atlas material.
 * BeginUpdate empties the render list and UpdateRenderingOrder exposes that list for sprites to be
 * appended. EndUpdate optionally sorts it by Order, and OnFill emits four vertices, UVs and colors
 * per quad. The geometry is in this widget's local space and is moved into panel space by
 * OnApplyTransform.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class UIBatchSpriteSorter : UIWidget
{
    public override Material material
    {
        get {
            var ret = base.material;
            if (null == ret)
            {
                // When no material is set yet, it is taken from the atlas and stored, so later
                // reads skip this branch.
                ret = null != Atlas ? Atlas.spriteMaterial : null;
                this.material = ret;
            }
            return ret;
        }
    }

    public override Vector2 relativeSize { get { return this.ClippingSize; } }

    public UIAtlas Atlas;
	public bool IsSorting;
    public Vector2 ClippingSize = Vector2.one;
    public int RectangleMaxNum;

    protected BetterList<UIBatchSprite.IBatchSpritable> SpriteRenderOrder;

    public Comparer cp = new Comparer();

    public void SetAtlas(UIAtlas atlas)
    {
        this.Atlas = atlas;
        this.material = null != this.Atlas ? this.Atlas.spriteMaterial : null;
    }

    public BetterList<UIBatchSprite.IBatchSpritable> UpdateRenderingOrder()
    {
        // Marks the geometry dirty on every call, since the caller is about to change the list's
        // contents.
        mChanged = true;
        return this.SpriteRenderOrder;
    }

    protected override void OnStart()
    {
		this.material = null != this.Atlas ? this.Atlas.spriteMaterial : null;
        // Scale is forced to one so that quad coordinates are used at their stated size in local
        // space.
        cachedTransform.localScale = Vector3.one;
        this.SpriteRenderOrder = new BetterList<UIBatchSprite.IBatchSpritable>(this.RectangleMaxNum);
    }

    public void BeginUpdate()
    {
        // Only a non-empty list marks a change; clearing an already empty list leaves the geometry
        // untouched.
        if (0 != this.SpriteRenderOrder.size)
        {
            mChanged = true;
            this.SpriteRenderOrder.Clear();
        }
    }

    public void EndUpdate()
    {
        if (0 == this.SpriteRenderOrder.size)
        {
            return;
        }

        if (this.IsSorting)
        {
            // Only the first size elements are sorted, because the backing buffer can be larger
            // than the used range. Array.Sort is not stable, so entries with equal Order may swap.
            Array.Sort(this.SpriteRenderOrder.buffer, 0, this.SpriteRenderOrder.size, this.cp);
        }
    }

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
    {
        if (null == this.SpriteRenderOrder)
            return;
        for (int i = 0; i < this.SpriteRenderOrder.size; ++i)
        {
            var spr = this.SpriteRenderOrder[i];
            // Each entry contributes quads Start to Count-1; an entry whose Start is not below
            // Count adds nothing.
            if (spr.Start >= spr.Count)
                continue;
            for (int j = spr.Start; j < spr.Count; ++j)
            {
                var vi = j * 4;
                verts.Add(spr.GetPosition(vi + 0));
                verts.Add(spr.GetPosition(vi + 1));
                verts.Add(spr.GetPosition(vi + 2));
                verts.Add(spr.GetPosition(vi + 3));
                uvs.Add(spr.GetUV(vi + 0));
                uvs.Add(spr.GetUV(vi + 1));
                uvs.Add(spr.GetUV(vi + 2));
                uvs.Add(spr.GetUV(vi + 3));
                cols.Add(spr.GetColor(vi + 0));
                cols.Add(spr.GetColor(vi + 1));
                cols.Add(spr.GetColor(vi + 2));
                cols.Add(spr.GetColor(vi + 3));
            }
        }
    }

    public override int CalcVertexCapacity()
    {
        // Four vertices per rectangle; for example RectangleMaxNum 100 reserves 400.
        return this.RectangleMaxNum * 4;
    }

    // transform local points to world points which are panel clip position points.
    protected override void OnApplyTransform(ref Matrix4x4 worldToPanel, bool generateNormals)
    {
        // Combines this widget's local-to-world matrix with world-to-panel, so local quad
        // positions land directly in panel coordinates.
        mGeom.ApplyTransform(worldToPanel * cachedTransform.localToWorldMatrix, generateNormals);
    }

    public class Comparer : IComparer<UIBatchSprite.IBatchSpritable>
    {
        public int Compare(UIBatchSprite.IBatchSpritable x, UIBatchSprite.IBatchSpritable y)
        {
            // Explicit comparisons avoid the overflow that subtracting two large Order values
            // could cause; the result is ascending Order.
            return x.Order < y.Order ? -1 : x.Order > y.Order ? 1 : 0;
        }
    }
}
