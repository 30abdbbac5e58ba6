using UnityEngine;

public partial class UILabel {
    #region internal extension fuctions
    /// <summary>
    /// Calculate the character index offset necessary to end up with the text fitting on the specified line.
    /// </summary>
    public int CalculateOffsetToFit (string text) {
        UpdateNGUIText(false);
        NGUIText.encoding = false;
        NGUIText.symbolStyle = NGUIText.SymbolStyle.None;
        int offset = NGUIText.CalculateOffsetToFit(text);
        NGUIText.fenmevanFont = null;
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;
        return offset;
    }

    /// <summary>
    /// Text that can fit within one line.
    /// </summary>
    public string GetEndOfLineThatFits (string text) {
        UpdateNGUIText(false);
        string value = NGUIText.GetEndOfLineThatFits(text);
        NGUIText.fenmevanFont = null;
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;
        return value;
    }

    /// <summary>
    /// Wrap the specified text using the current label settings.
    /// </summary>
    public bool Wrap (string text, out string final) { return Wrap(text, out final, 1000000); }

    /// <summary>
    /// Wrap the specified text using the current label settings.
    /// </summary>
    public bool Wrap (string text, out string final, int height) {
        UpdateNGUIText(false);
        NGUIText.rectHeight = height;
        bool retVal = NGUIText.WrapText(text, out final);
        NGUIText.fenmevanFont = null;
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;
        return retVal;
    }

    /// <summary>
    /// Copy the label's settings into NGUIText.
    /// </summary>
    public void UpdateNGUIText(bool isCalcSize) {
        Font ttf = null;

        if (isFenmevanFont) {
        } else {
            ttf = trueTypeFont;
        }

        bool resizeTexture = ttf != null || mFenmevanFont != null;
        Vector2 size = actualSize;

        NGUIText.fontSize = mPrintedSize;
        NGUIText.fontStyle = mFontStyle;

        if (isCalcSize == false) {
            NGUIText.rectWidth = width;
            NGUIText.rectHeight = height;
        } else {
            NGUIText.rectWidth = mMaxLineWidth == 0 ? 100000 : mMaxLineWidth;
            NGUIText.rectHeight = 100000;
        }

        NGUIText.gradient = mApplyGradient;
        NGUIText.gradientTop = mGradientTop;
        NGUIText.gradientBottom = mGradientBottom;
        NGUIText.encoding = mEncoding;
        NGUIText.premultiply = false;
        NGUIText.symbolStyle = mSymbolStyle;
        NGUIText.maxLines = mMaxLineCount;
        NGUIText.spacingX = mSpacingX;
        NGUIText.spacingY = mSpacingY;
        NGUIText.fontScale = mInternalScale;
        if (isFenmevanFont) {
            NGUIText.fenmevanFont = mFenmevanFont;
        } else {
            NGUIText.dynamicFont = ttf;
        }
        NGUIText.bitmapFont = null;

        if (resizeTexture && keepCrisp) {
            UIRoot rt = root;
            if (rt != null) NGUIText.pixelDensity = (rt != null) ? rt.pixelSizeAdjustment : 1f;
        }  else NGUIText.pixelDensity = 1f;
        if (mDensity != NGUIText.pixelDensity) {
            ProcessText(false);
            NGUIText.rectWidth = width;
            NGUIText.rectHeight = height;
        }

        NGUIText.pivot = pivot;
        NGUIText.Update();
    }
    #endregion

    /// <summary>
    /// Calculation of printed size and scale, in local coordinates.
    /// </summary>
    public Vector2 printedSize { get {
        if (IsImageLabel) return mImageData.Size;
        if (shouldBeProcessed) ProcessText();
        return mCalculatedSize;
    }}

    /// <summary>
    /// Actual label dimensions, in pixels.
    /// </summary>
    public Vector2 actualSize { get {
        if (IsImageLabel) return Vector2.one;
        Vector2 size = relativeSize;
            size.x = Mathf.Max(size.x, mMaxLineWidth);
            return size;
        }
    }

    /// <summary>
    /// Get the size based on the current label
    /// </summary>
    public override Vector2 relativeSize { get {
        if (IsImageLabel) return Vector2.one;

        if (shouldBeProcessed) ProcessAndRequest();
        return mSize;
    } }

    /// <summary>
    /// Convert the legacy single-line setting and process the text.
    /// </summary>
    protected override void OnStart() {
        if (!mMultiline) {
            mMaxLineCount = 1;
            mMultiline = true;
        }
        ProcessAndRequest();
    }

    /// <summary>
    /// Prepare the text and draw it.
    /// </summary>
    public override void OnFill (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) {
        if (!isValid) return;

        if (IsImageLabel) {
            mImageData.OnFill(verts, uvs, cols);
            return;
        }

        int offset = verts.size;

        Color col = color;

        string t = processedText;
        int start = verts.size;

        UpdateNGUIText(false);
        NGUIText.tint = col;
        NGUIText.Print(t, verts, uvs, cols);

        // We don't need to keep these parameters around in order to maintain best possible quality
        NGUIText.fenmevanFont = null;
        NGUIText.bitmapFont = null;
        NGUIText.dynamicFont = null;

        // Center the content within the label vertically
        Vector2 pos = ApplyOffset(verts, start);

        // Apply an effect if one was requested
        if (mEffectStyle != Effect.None) {
            int end = verts.size;
            pos.x = mEffectDistance.x;
            pos.y = mEffectDistance.y;
            ApplyShadow (verts, uvs, cols, offset, end, pos.x, -pos.y);

            if (mEffectStyle == Effect.Outline) {
                offset = end;
                end = verts.size;
                ApplyShadow(verts, uvs, cols, offset, end, -pos.x, pos.y);
                offset = end;
                end = verts.size;
                ApplyShadow(verts, uvs, cols, offset, end, pos.x, pos.y);
                offset = end;
                end = verts.size;
                ApplyShadow(verts, uvs, cols, offset, end, -pos.x, -pos.y);
            }
        }
    }

    /// <summary>
    /// Keep text clear when a scroll view is dragged.
    /// </summary>
    public void MakePositionPerfect() {
        float adjustment = 1f;
        Vector3 ls = cachedTransform.localScale;
        if (1 == Mathf.RoundToInt( ls.x / adjustment) &&  1 == Mathf.RoundToInt(ls.y / adjustment) && cachedTransform.localRotation == Quaternion.identity) {

            // Actual printed dimensions
            Vector2 actual = actualSize;

            // Report these dimensions
            int aw = Mathf.RoundToInt(width / adjustment);
            int ah = Mathf.RoundToInt(height / adjustment);

            Vector3 lp = cachedTransform.localPosition;
            lp.x = Mathf.FloorToInt(lp.x / adjustment);
            lp.y = Mathf.CeilToInt(lp.y / adjustment);
            lp.z = Mathf.RoundToInt(lp.z);

            if (aw % 2 == 1) {
                if (pivot == UIWidget.Pivot.Top || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Bottom)
                     lp.x += 0.5f;
            }
            if (ah % 2 == 1) {
                if (pivot == UIWidget.Pivot.Left || pivot == UIWidget.Pivot.Center || pivot == UIWidget.Pivot.Right)
                    lp.y -= 0.5f;
            }
            lp.x *= adjustment;
            lp.y *= adjustment;

            if (cachedTransform.localPosition != lp) cachedTransform.localPosition = lp;
        }
    }

    /// <summary>
    /// Make sure that there are no "in-between" pixels as this would make it blurry.
    /// Ensure that the sprite's scale is an integer in order to avoid blurriness.
    /// </summary>
    public override void MakePixelPerfect() {
        if (IsImageLabel) {
            mImageData.MakePixelPerfect();
            base.MakePixelPerfect();
            return;
        }

        if (font != null) {
            Vector3 v = cachedTransform.localPosition;
            v.x = Mathf.RoundToInt(v.x);
            v.y = Mathf.RoundToInt(v.y);
            v.z = Mathf.RoundToInt(v.z);
            cachedTransform.localPosition = v;
            cachedTransform.localScale = Vector3.one;

            if (0 < mMaxLineWidth) {
                int w = this.width;
                int h = this.height;

                // Actual printed dimensions
                ProcessText(true);

                // Report these dimensions
                int cw = Mathf.RoundToInt(mCalculatedSize.x);
                int ch = Mathf.RoundToInt(mCalculatedSize.y);

                this.width = Mathf.Max(w, cw);
                this.height = Mathf.Max(h, ch);

                // Also update the mesh
                MarkAsChanged();

            } else AssumeNaturalSize();
        } else base.MakePixelPerfect();
    }

    /// <summary>
    /// Make the label assume a natural size.
    /// </summary>
    public void AssumeNaturalSize() {
        if (isValid) {
            if (IsImageLabel) {
                mImageData.MakePixelPerfect();
                return;
            }
            width = 100000;
            height = 100000;
            ProcessText(true);
            width = Mathf.RoundToInt(mCalculatedSize.x);
            height = Mathf.RoundToInt(mCalculatedSize.y);
            if ((width & 1) == 1) ++width;
            if ((height & 1) == 1) ++height;
            MarkAsChanged();
        }
    }

    void ApplyShadow (BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols, int start, int end, float x, float y) {
        Color c = mEffectColor;
        c.a = c.a * color.a;
        Color32 col = c;

        for (int i = start; i < end; ++i) {
            verts.Add(verts[i]);
            uvs.Add(uvs[i]);
            cols.Add(cols[i]);

            Vector3 v = verts[i];
            v.x += x;
            v.y += y;
            verts[i] = v;
            cols[i] = col;
        }
    }

    protected Vector2 ApplyOffset (BetterList<Vector3> verts, int start) {
        Vector2 po = pivotOffset;

        float fx = Mathf.Lerp(0f, -width, po.x);
        float fy = Mathf.Lerp(height, 0f, po.y) + Mathf.Lerp(mCalculatedSize.y - height, 0f, po.y);

        // Round to the nearest pixel when aligning vertices to avoid the same blur as stated above
        fx = Mathf.Round(fx);
        fy = Mathf.Round(fy);

        for (int i = start; i < verts.size; ++i) {
            verts.buffer[i].x += fx;
            verts.buffer[i].y += fy;
        }
        return new Vector2(fx, fy);
    }
}
