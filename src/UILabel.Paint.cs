/*
 * Lays out the label's text: ProcessText turns mText into mProcessedText by expanding escaped line
 * breaks, masking passwords, wrapping to lineWidth, optionally shrinking the font until the text
 * fits and optionally trimming it with a ".." suffix, then stores the resulting pixel size in
 * mSize. A dirty flag, set through shouldBeProcessed by setters and read lazily by processedText
 * and the size properties, decides when this work runs again. NGUIText is shared static state, so
 * ProcessText either fills it itself through UpdateNGUIText(true) or relies on its caller having
 * done so.
 */
using System;
using System.Text;
using UnityEngine;

public partial class UILabel {
    /// <summary>
    /// Layout dirty flag; it is read and written through shouldBeProcessed, which keeps image
    /// labels from ever being laid out.
    /// </summary>
    bool mShouldBeProcessed = true;

    Vector3 mLastScale = Vector3.one;

    string mLastText = string.Empty;

    bool mLastEncoding = true;

    /// <summary>
    /// One buffer shared by every label for the ".." trimming loop; it is cleared with Length = 0
    /// before each use.
    /// </summary>
    static protected StringBuilder SB = new StringBuilder(1024);

    /// <summary>
    /// Width and height of the laid-out text; relativeSize returns it, and the width and height
    /// properties below truncate its components to int.
    /// </summary>
    Vector3 mSize = Vector3.zero;

    /// <summary>
    /// Ratio of the tried size to mPrintedSize when reduction works by scaling instead of changing
    /// the font size; 1 means unscaled.
    /// </summary>
    float mInternalScale = 1.0f;

    private bool shouldBeProcessed {
        get {
            if (IsImageLabel) return false;
            return mShouldBeProcessed;
        }
        set {
            // Image labels only need a redraw, so true just sets mChanged and the layout flag is
            // left alone.
            if (IsImageLabel) { mChanged |= value; return; }
            if (value) {
                mChanged = true;
                mShouldBeProcessed = true;
            } else mShouldBeProcessed = false;
        }
    }

    private int width {
        get { return (int)mSize.x; }
        set { mSize.x = value; }
    }

    private int height {
        get { return (int)mSize.y; }
        set { mSize.y = value; }
    }

    /// <summary>
    /// Lower bound that ProcessText applies to width and height, so even empty text gets a 2 by 2
    /// size.
    /// </summary>
    public int minWidth { get { return 2; } }
    public int minHeight { get { return 2; } }

    /// <summary>
    /// Process the label's text, making it fit with the specified constraints.
    /// </summary>
    private void ProcessText() { ProcessText(true); }

    /// <summary>
    /// Text after wrapping, password masking and width limiting.
    /// </summary>
    public string processedText {
        get {
            if (IsImageLabel) return mText;
            // A changed transform scale forces a relayout before the text is returned.
            if (mLastScale != cachedTransform.localScale) { mLastScale = cachedTransform.localScale; mShouldBeProcessed = true; }
            if (shouldBeProcessed) ProcessText();
            return mProcessedText;
        }
    }

    /// <summary>
    /// With full false the caller must already have configured NGUIText, as UpdateNGUIText does
    /// when it calls ProcessText(false) after a density change.
    /// </summary>
    private void ProcessText (bool full) {
        if (!isValid) return;

        if (IsImageLabel) return;

        mChanged = true;
        // Cleared before any work because actualSize below reads relativeSize, which would start
        // another ProcessText while the flag was still set.
        shouldBeProcessed = false;
        mLastText = mText;

        // Turns the two characters backslash and n, as typed into the text, into a real line
        // break.
        string value = mText.Replace("\\n", "\n");

        // Example: "abc" becomes "***", or "**c" when showLastPasswordChar is on.
        if (mPassword) {
            string s = string.Empty;

            if (mShowLastChar) {
                for (int i = 1, imax = value.Length; i < imax; ++i)
                    s += "*";
                if (value.Length > 0)
                    s += value[value.Length - 1];
            }
            else for (int i = 0, imax = value.Length; i < imax; ++i)
                    s += "*";
            value = s;
        }

        Vector2 size = actualSize;
        // A lineWidth of 0 means unlimited, approximated by 100000 pixels; height never constrains
        // the layout here.
        NGUIText.rectWidth = mMaxLineWidth == 0 ? 100000 : mMaxLineWidth;
        NGUIText.rectHeight = 100000;

        // 최초 설정 크기부터 시작함 MakePixperfect 값이 있다면 이미 설정되어 있을 것임
        mPrintedSize = Mathf.Abs(fontSize);
        if (NGUIText.rectWidth < 1 || NGUIText.rectHeight < 0) {
            mProcessedText = string.Empty;
            return;
        }

        if (keepCrisp) {
            UIRoot rt = root;
            if (rt != null) mDensity = (rt != null) ? rt.pixelSizeAdjustment : 1f;
        }
        else mDensity = 1f;

        if (full) UpdateNGUIText(true);

        if (mPrintedSize > 0) {
            bool keepCrisp = this.keepCrisp;

            // Each pass tries a size one smaller; a pass only continues when the text does not
            // fit, reduction is on and the size is above 1, so otherwise the first pass ends the
            // loop.
            for (int potentialSize = mPrintedSize; potentialSize > 0; --potentialSize) {
                // Only keep this crisp if it's the original size. Otherwise O(n) garbage is generated.
                if (keepCrisp) {
                    // Crisp mode lowers the real font size so glyphs are rasterized at the size
                    // they are shown.
                    mPrintedSize = potentialSize;
                    NGUIText.fontSize = mPrintedSize;
                } else {
                    // Example: a size of 20 tried at 15 gives a scale of 0.75.
                    mInternalScale = (float)potentialSize / mPrintedSize;
                    NGUIText.fontScale = mInternalScale;
                }

                // Update the font settings
                NGUIText.Update(false);

                // Wrap the text
                bool fits = NGUIText.WrapText(value, out mProcessedText, true);

                if (!fits) {
                    // If it doesn't fit and we're allowed to resize then keep reducing the text size
                    if (automaticSizeReduction) {
                        if (potentialSize > 1) continue;
                    }

                    // Runs only when wrapping cut the text; characters are removed from the end
                    // until the rest plus ".." fits within lineWidth, keeping at least the first
                    // character, and if nothing fits the text becomes just "..".
                    if (showLimitWidth && !mProcessedText.Equals(value)) {
                        Vector2 limitSize = NGUIText.CalculatePrintedSize(STR_LIMIT_WIDTH_CHAR);
                        SB.Length = 0;
                        SB.Append(mProcessedText);
                        bool isfits = false;
                        for (int i = SB.Length - 1; i > 0; --i) {
                            SB.Remove(i, 1);
                            if (NGUIText.CalculatePrintedSize(SB.ToString()).x + limitSize.x <= lineWidth) {
                                isfits = true;
                                mProcessedText = SB.Append(STR_LIMIT_WIDTH_CHAR).ToString();
                                break;
                            }
                        }
                        if (!isfits) mProcessedText = STR_LIMIT_WIDTH_CHAR;
                    }
                }

                // Calculate the final size
                mCalculatedSize = NGUIText.CalculatePrintedSize(mProcessedText);

                // Store the final dimensions
                width = Mathf.Max(minWidth, Mathf.RoundToInt(mCalculatedSize.x));
                height = Mathf.Max(minHeight, Mathf.RoundToInt(mCalculatedSize.y));
                break;
            }
        } else {
            // A font size of 0 leaves the label with empty text and an unscaled transform.
            cachedTransform.localScale = Vector3.one;
            mProcessedText = string.Empty;
            mInternalScale = 1.0f;
        }

        // Font references are dropped only when this call set them up itself.
        if (full) {
            // We don't need to keep these parameters around in order to maintain best possible quality
            NGUIText.fenmevanFont = null;
            NGUIText.bitmapFont = null;
            NGUIText.dynamicFont = null;
        }
    }
}
