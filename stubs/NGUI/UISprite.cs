// Stand-in for the NGUI library: atlas sprites, textures, the atlas and the bitmap font.
using System.Collections.Generic;
using UnityEngine;

public class UIAtlas : MonoBehaviour
{
	public enum Coordinates { Pixels, TexCoords }

	public class Sprite
	{
		public string name;
		// In the atlas's coordinates: pixels down from the texture's top, or texture coordinates up from its bottom.
		public Rect outer;
		public float paddingLeft, paddingRight, paddingTop, paddingBottom;
	}

	public Material spriteMaterial;
	public List<Sprite> spriteList = new List<Sprite>();
	public Coordinates coordinates = Coordinates.Pixels;
	public float pixelSize = 1f;

	public Texture texture { get { return spriteMaterial != null ? spriteMaterial.mainTexture : null; } }

	public int FindSpriteIndex(string name) { return spriteList.FindIndex(s => s.name == name); }
}

public class UISprite : UIWidget
{
	UIAtlas mAtlas;
	string mSpriteName;
	protected UIAtlas.Sprite mSprite;
	protected Rect mOuter;
	// Added to the edges of the outer rect (xMin, yMin, xMax, yMax) by those who draw it.
	public Rect OuterOffset;

	public UIAtlas atlas { get { return mAtlas; } set { if (mAtlas != value) { mAtlas = value; mSprite = null; UpdateUVs(true); } } }
	public override Material material { get { return mAtlas != null ? mAtlas.spriteMaterial : mMat; } }

	public UIAtlas.Sprite sprite
	{
		get
		{
			if (mSprite == null && mAtlas != null)
			{
				int i = mAtlas.FindSpriteIndex(mSpriteName);
				if (i >= 0) mSprite = mAtlas.spriteList[i];
			}
			return mSprite;
		}
		set { if (mSprite != value) { mSprite = value; mSpriteName = value != null ? value.name : null; UpdateUVs(true); } }
	}

	public string spriteName { get { return mSpriteName; } set { if (mSpriteName != value) { mSpriteName = value; mSprite = null; UpdateUVs(true); } } }

	public Rect outer { get { return mOuter; } }

	// Takes the sprite's outer rect when it changed or when forced.
	public virtual void UpdateUVs(bool force)
	{
		UIAtlas.Sprite s = sprite;
		if (s != null && (force || mOuter != s.outer)) { mOuter = s.outer; mChanged = true; }
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		Texture tex = mainTexture;
		if (sprite == null || tex == null) return;
		FillQuad(verts, uvs, cols, mAtlas.coordinates == UIAtlas.Coordinates.Pixels ? NGUIMath.ConvertToTexCoords(mOuter, tex.width, tex.height) : mOuter);
	}

	protected override void OnApplyTransform(ref Matrix4x4 worldToPanel, bool generateNormals) { ApplyQuadTransform(ref worldToPanel, generateNormals); }
}

public class UITexture : UIWidget
{
	// A texture set without a material gets a plain one to draw with.
	public override Material material
	{
		get { if (mMat == null && mTex != null) mMat = new Material(Shader.Find("Unlit/Texture")); return mMat; }
		set { base.material = value; }
	}

	// Scales the widget to the texture's size in pixels.
	public override void MakePixelPerfect()
	{
		Texture tex = mainTexture;
		if (tex != null) cachedTransform.localScale = new Vector3(tex.width, tex.height, 1f);
		base.MakePixelPerfect();
	}

	public override void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (mainTexture != null) FillQuad(verts, uvs, cols, new Rect(0f, 0f, 1f, 1f));
	}

	protected override void OnApplyTransform(ref Matrix4x4 worldToPanel, bool generateNormals) { ApplyQuadTransform(ref worldToPanel, generateNormals); }
}

public class UIFont
{
	public enum SymbolStyle { None, Uncolored, Colored }
}
