// Stand-in for the NGUI library: NGUIText, a plain monospace text engine (every glyph a fontSize * fontScale square).
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class NGUIText
{
	public enum SymbolStyle { None, Normal, Colored }

	public static int fontSize = 16;
	public static FontStyle fontStyle = FontStyle.Normal;
	public static float fontScale = 1f;
	public static int rectWidth = 1000000;
	public static int rectHeight = 1000000;
	public static int maxLines = 0;
	public static int spacingX = 0;
	public static int spacingY = 0;
	public static bool encoding = false;
	public static SymbolStyle symbolStyle = SymbolStyle.Normal;
	public static bool premultiply = false;
	public static bool gradient = false;
	public static Color gradientTop = Color.white;
	public static Color gradientBottom = Color.white;
	public static float pixelDensity = 1f;
	public static UIWidget.Pivot pivot = UIWidget.Pivot.TopLeft;
	public static Color tint = Color.white;
	public static Font dynamicFont;
	public static UIFont bitmapFont;
	public static FenmevanFont fenmevanFont;

	static float mGlyph = 16f, mAdvance = 16f, mLineHeight = 16f;

	/// <summary>Takes the glyph size, advance and line height from the settings (glyphs are requested as Print meets them).</summary>
	public static void Update(bool request = true)
	{
		mGlyph = fontSize * fontScale;
		mAdvance = mGlyph + spacingX;
		mLineHeight = mGlyph + spacingY;
	}

	// Length of the [rrggbb] or [-] colour code at i, 0 when there is none or encoding is off.
	static int CodeLength(string text, int i)
	{
		if (!encoding || text[i] != '[') return 0;
		if (i + 2 < text.Length && text[i + 1] == '-' && text[i + 2] == ']') return 3;
		int rgb;
		return i + 7 < text.Length && text[i + 7] == ']' && int.TryParse(text.Substring(i + 1, 6), System.Globalization.NumberStyles.HexNumber, null, out rgb) ? 8 : 0;
	}

	/// <summary>Width of the widest line and height of all lines.</summary>
	public static Vector2 CalculatePrintedSize(string text)
	{
		if (string.IsNullOrEmpty(text)) return Vector2.zero;
		float x = 0f, w = 0f;
		int lines = 1;
		for (int i = 0; i < text.Length; ++i)
		{
			int code = CodeLength(text, i);
			if (code > 0) { i += code - 1; continue; }
			if (text[i] == '\n') { ++lines; x = 0f; continue; }
			x += mAdvance;
			w = Mathf.Max(w, x);
		}
		return new Vector2(w, lines * mLineHeight);
	}

	/// <summary>Index of the first character from which the rest of the text fits in rectWidth.</summary>
	public static int CalculateOffsetToFit(string text)
	{
		int offset = 0;
		while (offset < text.Length && CalculatePrintedSize(text.Substring(offset)).x > rectWidth) ++offset;
		return offset;
	}

	/// <summary>The end of the text that fits in rectWidth.</summary>
	public static string GetEndOfLineThatFits(string text)
	{
		return text.Substring(CalculateOffsetToFit(text));
	}

	/// <summary>
	/// Breaks lines wider than rectWidth at their last space (the space becomes the break) or else before the
	/// character that overflows; false with the lines that fitted when rectHeight or maxLines cuts the text.
	/// </summary>
	public static bool WrapText(string text, out string finalText, bool keepCharCount = false)
	{
		int lineLimit = Mathf.FloorToInt(rectHeight / mLineHeight);
		if (maxLines > 0) lineLimit = Mathf.Min(lineLimit, maxLines);
		StringBuilder sb = new StringBuilder();
		int lines = 1, space = -1;
		float x = 0f, xSpace = 0f;
		for (int i = 0; i < text.Length; ++i)
		{
			int code = CodeLength(text, i);
			if (code > 0) { sb.Append(text, i, code); i += code - 1; continue; }
			char ch = text[i];
			int cut = ch == '\n' ? sb.Length : -1;
			if (cut < 0 && x > 0f && x + mAdvance > rectWidth)
			{
				if (ch == ' ') { ch = '\n'; cut = sb.Length; }
				else if (space < 0) { cut = sb.Length; sb.Append('\n'); x = 0f; }
				else { cut = space; sb[space] = '\n'; x -= xSpace; }
			}
			if (cut >= 0)
			{
				if (++lines > lineLimit) { finalText = sb.ToString(0, cut); return false; }
				space = -1;
			}
			if (ch == '\n') x = 0f;
			else
			{
				if (ch == ' ') { space = sb.Length; xSpace = x + mAdvance; }
				x += mAdvance;
			}
			sb.Append(ch);
		}
		finalText = sb.ToString();
		return true;
	}

	/// <summary>
	/// One quad per printed character (top right, bottom right, bottom left, top left), lines going down from y 0;
	/// [rrggbb] colours the text that follows, [-] goes back to the colour before.
	/// </summary>
	public static void Print(string text, BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols)
	{
		if (dynamicFont != null) dynamicFont.RequestCharactersInTexture(text, fontSize, fontStyle);
		List<Color> colors = new List<Color>();
		colors.Add(tint);
		float x = 0f, y = 0f;
		for (int i = 0; i < text.Length; ++i)
		{
			int code = CodeLength(text, i);
			if (code == 3 && colors.Count > 1) colors.RemoveAt(colors.Count - 1);
			if (code == 8)
			{
				int rgb = int.Parse(text.Substring(i + 1, 6), System.Globalization.NumberStyles.HexNumber);
				colors.Add(new Color((rgb >> 16) / 255f, ((rgb >> 8) & 255) / 255f, (rgb & 255) / 255f, tint.a));
			}
			if (code > 0) { i += code - 1; continue; }
			char ch = text[i];
			if (ch == '\n') { x = 0f; y -= mLineHeight; continue; }
			if (ch != ' ')
			{
				Rect uv = fenmevanFont != null ? fenmevanFont.GetGlyphUV(ch) : new Rect(0f, 0f, 0f, 0f);
				verts.Add(new Vector3(x + mGlyph, y, 0f));
				verts.Add(new Vector3(x + mGlyph, y - mGlyph, 0f));
				verts.Add(new Vector3(x, y - mGlyph, 0f));
				verts.Add(new Vector3(x, y, 0f));
				uvs.Add(new Vector2(uv.xMax, uv.yMax));
				uvs.Add(new Vector2(uv.xMax, uv.yMin));
				uvs.Add(new Vector2(uv.xMin, uv.yMin));
				uvs.Add(new Vector2(uv.xMin, uv.yMax));
				Color c = colors[colors.Count - 1];
				Color top = gradient ? gradientTop * c : c, bottom = gradient ? gradientBottom * c : c;
				cols.Add(top);
				cols.Add(bottom);
				cols.Add(bottom);
				cols.Add(top);
			}
			x += mAdvance;
		}
	}
}
