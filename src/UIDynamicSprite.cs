/*
 * Sprite drawing one quad whose atlas rectangle is kept twice: mOffsetRect in the atlas's own
 * units and mUV in texture coordinates. The OffsetRect and UV setters keep the two in step,
 * converting through the texture size when the atlas uses pixel coordinates. Padding moves the
 * edges of the drawn rectangle, and RenderingUV feeds OnFill. Unless IsAdvanced is set, every
 * UpdateUVs resets the rectangle to the base sprite's outer rect.
 */
using UnityEngine;


/// <summary>
/// Sprite that draws a single quad from an adjustable rectangle of its atlas.
/// </summary>

[AddComponentMenu("NGUI/UI/Sprite (Dynamic)")]
[ExecuteInEditMode]
public class UIDynamicSprite : UISprite
{

	/// <summary>
	/// Rectangle in atlas units, which are pixels for a pixel-coordinate atlas; both setters keep
	/// it consistent with mUV.
	/// </summary>
	[HideInInspector][SerializeField]
	Rect mOffsetRect = new Rect(0f, 0f, 0f, 0f);

	//　Atlas 内での Rect, from xMin, yMin to xMax, yMax
	[SerializeField]
	[HideInInspector]
	Rect mUV = new Rect(0f, 0f, 0f, 0f);

	/// <summary>
	/// Used as edge offsets: xMin/yMin add to the offset rect's minimums and xMax/yMax to its
	/// maximums in RenderingRect.
	/// </summary>
	[SerializeField]
	[HideInInspector]
	Rect mPadding = new Rect(0f, 0f, 0f, 0f);
	/// <summary>
	/// When true, UpdateUVs leaves OffsetRect alone, so it can be set freely.
	/// </summary>
	[HideInInspector]
	[SerializeField]
	bool mAdvanced = false;


	public bool IsAdvanced
	{
		get{
			return mAdvanced;
		}
		set{
			mAdvanced = value;
		}
	}

	public Rect OffsetRect
	{
		get{
			return mOffsetRect;
		}
		set{
			// The inequality check skips conversion and MarkAsChanged when nothing changed.
			if (mOffsetRect != value)
			{
				mOffsetRect = value;
				mUV = value;
				// Pixel values are divided by the texture size. For example, x 64 in a 512-wide
				// texture becomes 0.125.
				if(UIAtlas.Coordinates.Pixels == atlas.coordinates && null != atlas.texture){
					mUV = NGUIMath.ConvertToTexCoords(mUV, atlas.texture.width, atlas.texture.height);
				}
				MarkAsChanged();
			}
		}
	}

	[SerializeField]
	public Rect UV
	{
		get{
			return mUV;
		}
		set{
			if (mUV != value)
			{
				mUV = value;
				mOffsetRect = value;
				if(UIAtlas.Coordinates.Pixels == atlas.coordinates && null != atlas.texture){
					// Inverse conversion, so OffsetRect stays in pixels for pixel atlases.
					mOffsetRect = NGUIMath.ConvertToPixels(mOffsetRect, atlas.texture.width, atlas.texture.height, true);
				}

				MarkAsChanged();
			}
		}
	}

	public Rect Padding
	{
		get {
			return mPadding;
		}
		set {
			if (mPadding != value)
			{
				mPadding = value;
				MarkAsChanged();
			}
		}
	}

	public Rect RenderingRect{
		get{
			// Edge-wise sum. For example, an offset spanning x 10..60 with padding xMin -2 and
			// xMax 2 renders x 8..62.
			return Rect.MinMaxRect(
				mOffsetRect.xMin + mPadding.xMin,
				mOffsetRect.yMin + mPadding.yMin,
				mOffsetRect.xMax + mPadding.xMax,
				mOffsetRect.yMax + mPadding.yMax);
		}
	}
	
	public Rect RenderingUV{
		get{
			Rect rect = RenderingRect;
			if(UIAtlas.Coordinates.Pixels == atlas.coordinates && null != atlas.texture){
				rect = NGUIMath.ConvertToTexCoords(rect, atlas.texture.width, atlas.texture.height);
			}
			return rect;
		}
	}

	public virtual void ResetUV()
	{
		// Goes through the setter, so mUV is recomputed; Padding is kept.
		OffsetRect = outer;
	}

	public virtual void ResetUV_All()
	{
		OffsetRect = outer;
		Padding = new Rect(0,0,0,0);
	}

	public override void UpdateUVs (bool force)
	{
		base.UpdateUVs (force);
		if (!IsAdvanced)
		{
			// Reapplied on every UV update, which overrides any OffsetRect set from outside while
			// IsAdvanced is false.
			OffsetRect = mOuter;
		}
	}

	public override void MakePixelPerfect ()
	{
		if (sprite == null) return;
		
		Texture tex = mainTexture;
		Vector3 scale = cachedTransform.localScale;

		if (null != tex)
		{
			float pixelSize = atlas.pixelSize;
			// Size comes from OffsetRect rather than the sprite's own rect. For example, width 33
			// with pixelSize 1 gives scale x 33.
			scale.x = Mathf.RoundToInt(OffsetRect.width * pixelSize);
			scale.y = Mathf.RoundToInt(OffsetRect.height * pixelSize);
			scale.z = 1f;
			cachedTransform.localScale = scale;
		}

		// These padded sizes only decide odd or even for the position snapping below.
		int w = Mathf.RoundToInt(scale.x * (1f + mSprite.paddingLeft + mSprite.paddingRight));
		int h = Mathf.RoundToInt(scale.y * (1f + mSprite.paddingTop + mSprite.paddingBottom));

		Vector3 pos = cachedTransform.localPosition;
		pos.z = Mathf.RoundToInt(pos.z);

		// Odd widths with a horizontally centred pivot sit on half pixels. For example, x 10.7
		// becomes 10.5.
		if ((w % 2) == 1 && (pivot == Pivot.Top || pivot == Pivot.Center || pivot == Pivot.Bottom))
		{
			pos.x = Mathf.Floor(pos.x) + 0.5f;
		}
		else
		{
			pos.x = Mathf.Round(pos.x);
		}
		
		if ((h % 2) == 1 && (pivot == Pivot.Left || pivot == Pivot.Center || pivot == Pivot.Right))
		{
			pos.y = Mathf.Ceil(pos.y) - 0.5f;
		}
		else
		{
			pos.y = Mathf.Round(pos.y);
		}
		
		cachedTransform.localPosition = pos;
	}

	public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Rect uvRect = RenderingUV;
		Vector2 uvTL = new Vector2(uvRect.xMin, uvRect.yMin);
		Vector2 uvBR = new Vector2(uvRect.xMax, uvRect.yMax);

		// Unit quad from (0,0) to (1,-1), sized by the transform scale; the top edge takes uv yMax
		// and the bottom edge yMin.
		verts.Add(new Vector3(1f, 0f, 0f));
		verts.Add(new Vector3(1f, -1f, 0f));
		verts.Add(new Vector3(0f, -1f, 0f));
		verts.Add(new Vector3(0f, 0f, 0f));

		uvs.Add(uvBR);
		uvs.Add(new Vector2(uvBR.x, uvTL.y));
		uvs.Add(uvTL);
		uvs.Add(new Vector2(uvTL.x, uvBR.y));

		Color32 col = color;
		cols.Add(col);
		cols.Add(col);
		cols.Add(col);
		cols.Add(col);
	}
}
