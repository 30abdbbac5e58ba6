using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Label font with its own glyph texture: one shared instance per path, size and style.
/// Each new character gets the next square cell of the texture; a full texture is rebuilt twice as wide.
/// </summary>
public class FenmevanFont
{
	static Dictionary<string, FenmevanFont> mFonts = new Dictionary<string, FenmevanFont>();

	/// <summary>
	/// Raised when the texture gets new glyphs (false) or is rebuilt (true).
	/// </summary>
	public event Action<bool> FontCahangeAction;

	public Material material { get; private set; }

	Dictionary<char, int> mGlyphs = new Dictionary<char, int>();
	int mCellSize;
	int mColumns = 16;

	FenmevanFont(int size)
	{
		mCellSize = Mathf.Max(size, 1);
		CreateTexture();
	}

	public static FenmevanFont GetFontInfo(string path, int size, FontStyle style)
	{
		string key = path + "/" + size + "/" + style;
		FenmevanFont font;
		if (!mFonts.TryGetValue(key, out font))
		{
			font = new FenmevanFont(size);
			mFonts.Add(key, font);
		}
		return font;
	}

	void CreateTexture()
	{
		material = new Material(Shader.Find("Unlit/Transparent Colored"));
		material.mainTexture = new Texture2D(mColumns * mCellSize, mColumns * mCellSize, TextureFormat.Alpha8, false);
	}

	/// <summary>
	/// UV rect of the character's cell, adding the glyph to the texture when it is new.
	/// </summary>
	internal Rect GetGlyphUV(char ch)
	{
		int index;
		if (!mGlyphs.TryGetValue(ch, out index))
		{
			index = mGlyphs.Count;
			mGlyphs.Add(ch, index);
			bool rebuild = index >= mColumns * mColumns;
			if (rebuild)
			{
				mColumns *= 2;
				CreateTexture();
			}
			if (null != FontCahangeAction)
			{
				FontCahangeAction(rebuild);
			}
		}
		float cell = 1f / mColumns;
		return new Rect((index % mColumns) * cell, 1f - (index / mColumns + 1) * cell, cell, cell);
	}
}
