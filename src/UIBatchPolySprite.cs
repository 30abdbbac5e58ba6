/*
 * Fills the base class's pool with PolyCache entries, all built up front by the factory below.
 * Each entry holds four corner positions per quad up to QuadCapacity, four texture coordinates per
 * UVCapacity, and one colour. Sprites read these through the index getters, with count and start
 * exposed for the part in use.
 */
using UnityEngine;
using System.Collections.Generic;

using UIBatchSpritable  = UIBatchSprite.IBatchSpritable;

public class   UIBatchPolySprite : UIBatchSprite
{
    public int QuadCapacity = 16;
    public int UVCapacity = 1;

    protected override void OnMakePool()
    {
        Pool    = new FixedPool<UIBatchSpritable>(SpriteMaxCount, SpriteMaxCount,
            (p) =>
            {
                PolyCache   cache = new PolyCache();
                cache.Order     = 0;
                cache.deltaTime = 0f;
                cache.sprIdx    = -1;
                // Four corners per quad, sized once when the entry is created.
                cache.pos       = new Vector2[QuadCapacity * 4];
                cache.uv        = new Vector2[UVCapacity * 4];

                return cache;
            }
        );
    }

    public class   PolyCache : UIBatchSpritable
    {
        public int              Order       {get; set; }
        public float            deltaTime;
        public int              sprIdx;
        public Vector2[]        pos;
        public Vector2[]        uv;
        public Color32          color       = Color.white;
        public int              count;
        public int              Count {get{return count;}}
        public int              start;
        public int              Start {get{return start;}}

        public Vector2      GetPosition(int idx)
        {
            return pos[idx];
        }
        public Vector2      GetUV(int idx)
        {
            // Texture coordinates repeat every UVCapacity * 4 indices, so with UVCapacity 1 every
            // quad reuses the same four; index 6 reads uv[2].
            return uv[idx % uv.Length];
        }
        public Color32      GetColor(int idx)
        {
            // The index is ignored: every vertex gets the one colour, white by default.
            return color;
        }
    }
}
