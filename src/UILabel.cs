/*
 * Draws text with either a Unity dynamic Font or a FenmevanFont, or an image when the text is an
 * "img?" query naming a url and a file. Most setters only flag a relayout through
 * shouldBeProcessed, while font, size and style setters also call ProcessAndRequest so the new
 * layout is computed at once. A static list of enabled labels and a per-font usage count make sure
 * each dynamic font has one texture rebuild callback, which asks every label to request its
 * characters again. Image mode is held in an ImageLabelData that loads a texture through WWWFile
 * into its own material and, on Close, restores the material and scale the label had before.
 */
using UnityEngine;
using System.Collections.Generic;

[AddComponentMenu("NGUI/UI/Label")]
[ExecuteInEditMode]
public partial class UILabel : UIWidget {
    /// <summary>
    /// Read by keepCrisp: Never turns crisp shrinking off, Always turns it on, and OnDesktop turns
    /// it on except on Android and iPhone players.
    /// </summary>
    public enum Crispness {
        Never = 0,
        OnDesktop = 1,
        Always = 2,
    }

    /// <summary>
    /// OnFill draws Shadow as one offset copy of the glyph vertices and Outline as four copies, one
    /// per diagonal direction.
    /// </summary>
    public enum Effect {
        None = 0,
        Shadow = 1,
        Outline = 2,
    }

    public enum SymbolStyle {
        None = 0,
        Uncolored = 1,
        Colored = 2,
    }

    /// <summary>
    /// Suffix that ProcessText appends after trimming text cut off by lineWidth; it is also the
    /// whole text when no trimmed prefix fits.
    /// </summary>
    public const string STR_LIMIT_WIDTH_CHAR = ".."; // limit width suffix character
    /// <summary>
    /// Every enabled label, added in OnEnable and removed in OnDisable; OnFontTextureChanged walks
    /// it.
    /// </summary>
    private static BetterList<UILabel> mList = new BetterList<UILabel>();
    /// <summary>
    /// Number of active labels per dynamic font; an entry exists while SetActiveFont has that
    /// font's rebuild callback installed.
    /// </summary>
    private static Dictionary<Font,int> mFontUsage = new Dictionary<Font, int>();
    // Dynamic font that's being used
    [SerializeField] [HideInInspector]
    Font mTrueTypeFont;

    // Dynamic font that's being used
    [System.NonSerialized]
    Font mActiveTTF;
    /// <summary>
    /// When true, trueTypeFont's setter and SetActiveFont do nothing and the font is loaded from
    /// fenmevanFontPath.
    /// </summary>
    public bool isFenmevanFont;
    /// <summary>
    /// The text setter resets the counter to this value and the time to now plus the interval on
    /// every non-image assignment.
    /// </summary>
    private const int UPDATE_COUNT_INITIAL = 6;
    private const float UPDATE_TIME_INTERVAL = 0.25f;

    private int UpdateCount;
    private float UpdateTimeNext = 0;
    private Color UpdateKeepColor;

    public Crispness keepCrispWhenShrunk = Crispness.OnDesktop;

    /// <summary>
    /// Pixel density used by the last ProcessText; UpdateNGUIText compares it with
    /// NGUIText.pixelDensity and lays the text out again when they differ.
    /// </summary>
    float mDensity = 1f;
    FenmevanFont mFenmevanFont;
    public string fenmevanFontPath = string.Empty;

    /// <summary>
    /// Size actually used for layout; ProcessText starts it from the absolute fontSize and lowers
    /// it while shrinking in crisp mode.
    /// </summary>
    int mPrintedSize;

    [HideInInspector] [SerializeField] UIFont mFont;
    [HideInInspector] [SerializeField] FontStyle mFontStyle;
    [HideInInspector] [SerializeField] int mMaxLineWidth;
    [HideInInspector] [SerializeField] int mMaxLineCount;
    [HideInInspector] [SerializeField] bool mPassword;
    [HideInInspector] [SerializeField] bool mShowLastChar;
    [HideInInspector] [SerializeField] bool mShowLimitWidth;
    [HideInInspector] [SerializeField] bool mAutomaticSizeReduction;
    [HideInInspector] [SerializeField] Effect mEffectStyle;

    string mProcessedText;
    int mLastWidth;
    int mLastCount;
    bool mLastPass;
    bool mLastShow;
    Effect mLastEffect;

    [HideInInspector] [SerializeField] bool mApplyGradient;
    [HideInInspector] [SerializeField] int mSpacingX;
    [HideInInspector] [SerializeField] int mSpacingY;
    [HideInInspector] [SerializeField] string mTrueTypeFontPath;

    /// <summary>
    /// Non-null exactly while the label is in image mode; IsImageLabel tests it.
    /// </summary>
    ImageLabelData mImageData;

    [HideInInspector] [SerializeField] string mText = string.Empty;
    /// <summary>
    /// The fontSize setter clamps this to 0 through 256.
    /// </summary>
    [HideInInspector] [SerializeField] int mFontSize = 16;
    [HideInInspector] [SerializeField] bool mEncoding = true;
    [HideInInspector] [SerializeField] Color mEffectColor = Color.black;
    [HideInInspector] [SerializeField] UIFont.SymbolStyle mSymbols = UIFont.SymbolStyle.Uncolored;
    [HideInInspector] [SerializeField] NGUIText.SymbolStyle mSymbolStyle = NGUIText.SymbolStyle.Normal;
    [HideInInspector] [SerializeField] Vector2 mEffectDistance = Vector2.one;
    /// <summary>
    /// Legacy flag; OnStart turns a false value into a one-line limit and then sets it to true.
    /// </summary>
    [HideInInspector] [SerializeField] bool mMultiline = true;
    [HideInInspector] [SerializeField] Color mGradientTop = Color.white;
    [HideInInspector] [SerializeField] Color mGradientBottom = new Color(0.7f, 0.7f, 0.7f);

    // Text shown by the label; an image query switches the label into image mode
    public string text {
        get { return mText; }
        set {
            // Example: "img?url=a&file=b" qualifies; if SetImage accepts it the method returns
            // before any counters or text layout change.
            if (IsImageTextType(value)) {
                if (SetImage(value)) return;
            } else SetImage(null);

            UpdateCount = UPDATE_COUNT_INITIAL;
            UpdateTimeNext = Time.time + UPDATE_TIME_INTERVAL;

            if (string.IsNullOrEmpty(value)) {
                if (!string.IsNullOrEmpty(mText)) {
                    mText = string.Empty;
                    MarkAsChanged();
                    ProcessAndRequest();
                }
                // Relayout is flagged even when the text was already empty.
                shouldBeProcessed = true;
            } else if (mText != value) {
                mText = value;
                MarkAsChanged();
                ProcessAndRequest();
            }
        }
    }

    // Whether the label supports multiple symbols per character
    public bool supportEncoding { get { return mEncoding; } set { if (mEncoding != value) { mEncoding = value; shouldBeProcessed = true; if (value) mPassword = false; } } }

    // Style for symbols
    public NGUIText.SymbolStyle symbolStyle { get { return mSymbolStyle; } set { if (mSymbolStyle != value) { mSymbolStyle = value; shouldBeProcessed = true; } } }

    // Maximum width of the label in pixels
    public int lineWidth { get { return mMaxLineWidth; } set { if (mMaxLineWidth != value) { mMaxLineWidth = value; shouldBeProcessed = true; } } }

    // Whether the label will support multiple lines
    public bool multiLine { get { return mMaxLineCount != 1; } set { if ((mMaxLineCount != 1) != value) { mMaxLineCount = value ? 0 : 1; shouldBeProcessed = true; if (value) mPassword = false; } } }

    // Maximum number of lines allowed in this label. 0 means unlimited.
    public int maxLineCount { get { return mMaxLineCount; } set { if (mMaxLineCount != value) { mMaxLineCount = Mathf.Max(value, 0); shouldBeProcessed = true; if (value != 1) { mPassword = false; mShowLimitWidth = false; } if (automaticSizeReduction) MakePixelPerfect(); } } }

    // Whether to show... if the label's text gets cut off due to box size restrictions.
    public bool showLimitWidth { get { return mShowLimitWidth; } set { if (mShowLimitWidth != value) { mShowLimitWidth = value; shouldBeProcessed = true; } } }

    // Whether to replace symbols with a password field
    public bool password { get { return mPassword; } set { if (mPassword != value) { mPassword = value; if (value) { mMaxLineCount = 1; mEncoding = false; } shouldBeProcessed = true; } } }

    // Whether the last character is shown or a symbol when the password style is enabled
    public bool showLastPasswordChar { get { return mShowLastChar; } set { if (mShowLastChar != value) { mShowLastChar = value; shouldBeProcessed = true; } } }

    // Effect applied to the label
    public Effect effectStyle { get { return mEffectStyle; } set { if (mEffectStyle != value) { mEffectStyle = value; shouldBeProcessed = true; } } }

    // Color of the outline or shadow effects
    public Color effectColor { get { return mEffectColor; } set { if (!mEffectColor.Equals(value)) { mEffectColor = value; if (mEffectStyle != Effect.None) shouldBeProcessed = true; } } }

    // Distance of the effect's shadow. The larger the value, the bolder the effect will be.
    public Vector2 effectDistance { get { return mEffectDistance; } set { if (mEffectDistance != value) { mEffectDistance = value; shouldBeProcessed = true; } } }

    #region setting features
    // Whether the font size should be trimmed or not.
    public bool automaticSizeReduction { get { return mAutomaticSizeReduction; } set { if (mAutomaticSizeReduction != value) { mAutomaticSizeReduction = value; shouldBeProcessed = true; ProcessAndRequest(); } } }

    // Whether to use gradients
    public bool applyGradient { get { return mApplyGradient; } set { if (mApplyGradient != value) { mApplyGradient = value; MarkAsChanged(); } } }

    /// <summary>
    /// Gradient colors only dirty the widget while the gradient is applied.
    /// </summary>
    public Color gradientTop { get { return mGradientTop; } set { if (mGradientTop != value) { mGradientTop = value; if (mApplyGradient) MarkAsChanged(); } } }

    public Color gradientBottom { get { return mGradientBottom; } set { if (mGradientBottom != value) { mGradientBottom = value; if (mApplyGradient) MarkAsChanged(); } } }

    // Font style
    public FontStyle fontStyle {
        get { return mFontStyle; }
        set {
            if (mFontStyle != value) {
                mFontStyle = value;
                shouldBeProcessed = true;
                ProcessAndRequest();
            }
        }
    }

    // Font size
    public int fontSize {
        get { return mFontSize; }
        set {
            // Example: 300 becomes 256 and -5 becomes 0; a size of 0 makes ProcessText clear the
            // text.
            value = Mathf.Clamp(value, 0, 256);
            if (mFontSize != value) {
                mFontSize = value;
                shouldBeProcessed = true;
                ProcessAndRequest();
            }
        }
    }

    // Extra spacing in pixels between adjacent characters
    public int spacingX { get { return mSpacingX; } set { if (mSpacingX != value) { mSpacingX = value; MarkAsChanged(); } } }

    // Extra spacing in pixels between adjacent lines
    public int spacingY { get { return mSpacingY; } set { if (mSpacingY != value) { mSpacingY = value; MarkAsChanged(); } } }

    bool mMarkKeepOriginalSettings = false;
    Material mOriginalFontMaterial;
    Vector3 mOriginalFontScale;
    #endregion

    /// <summary>
    /// Function used on all labels in the scene is voked by native texture rebuild event.
    /// </summary>
    static void OnFontTextureChanged() {
        // Installed as a font's textureRebuildCallback; each dynamic-font label requests its own
        // text at its printed size and style again so its glyphs are present in the rebuilt
        // texture, then redraws.
        for (int i = 0; i < mList.size; ++i) {
            UILabel lbl = mList[i];

            if (lbl != null) {
                // Labels with a FenmevanFont never registered this callback and are skipped with
                // an error.
                if (lbl.isFenmevanFont) {
                    Debug.LogError("FenmevanFont is not useed OnFontTextureChanged");
                    continue;
                }

                Font fnt = lbl.trueTypeFont;

                if (fnt != null) {
                    fnt.RequestCharactersInTexture(lbl.mText, lbl.mPrintedSize, lbl.mFontStyle);
                    lbl.MarkAsChanged();
                }
            }
        }
    }

    /// <summary>
    /// Every change also flags a text relayout before the base widget is marked.
    /// </summary>
    public override void MarkAsChanged() {
        shouldBeProcessed = true;
        base.MarkAsChanged();
    }

    /// <summary>
    /// Alias of trueTypeFont.
    /// </summary>
    public Font font { get { return trueTypeFont; } set { trueTypeFont = value; } }

    // Dynamic font associated with the label
    public Font trueTypeFont {
        get {
            return mTrueTypeFont;
        }
        set {
            // Ignored for FenmevanFont labels.
            if (isFenmevanFont) return;
            if (mTrueTypeFont != value) {
                // The old font's usage count is released and the label leaves its panel before the
                // font changes; CreatePanel then places it again with the new font.
                SetActiveFont(null);

                if (mPanel) {
                    mPanel.RemoveWidget(this, -1, true);
                    this.mPanel = null;
                }
                mTrueTypeFont = value;
                shouldBeProcessed = true;
                // Choosing a dynamic font clears the UIFont reference.
                mFont = null;
                SetActiveFont(value);
                ProcessAndRequest();
                CreatePanel();
                if (mActiveTTF != null) base.MarkAsChanged();
            }
        }
    }

    /// <summary>
    /// Unsubscribes from the old font before fetching one for the current path, size and style, so
    /// the handler is never attached twice, then takes the new font's material.
    /// </summary>
    public void resetFenmevanFont() {

        if (isFenmevanFont) {
            if (mFenmevanFont != null)
                mFenmevanFont.FontCahangeAction -= FontChangeHandler;

            mFenmevanFont = FenmevanFont.GetFontInfo(fenmevanFontPath, mFontSize, mFontStyle);
            mFenmevanFont.FontCahangeAction += FontChangeHandler;

            material = mFenmevanFont.material;
        }
    }

    /// <summary>
    /// Register this label so it is refreshed when the font texture is rebuilt.
    /// </summary>

    protected override void OnEnable () {
        base.OnEnable();
        mList.Add(this);
        // Registers this label's dynamic font usage; a FenmevanFont label returns early from
        // SetActiveFont.
        SetActiveFont(trueTypeFont);
        if (isFenmevanFont) {
            // The font is fetched only once; later enables reuse it and only resubscribe to its
            // change event.
            if (mFenmevanFont == null) {
                mFenmevanFont = FenmevanFont.GetFontInfo(fenmevanFontPath, mFontSize, mFontStyle);
                material = mFenmevanFont.material;
            }
            mFenmevanFont.FontCahangeAction += FontChangeHandler;

            // A FenmevanFont label lays out pending text as soon as it is enabled.
            if (shouldBeProcessed)
                ProcessText(true);
        }
    }

    /// <summary>
    /// Unregister this label and release its font.
    /// </summary>

    protected override void OnDisable () {
        // Releases the font usage and stops font change events so a disabled label is not updated.
        SetActiveFont(null);
        mList.Remove(this);
        if (isFenmevanFont) {
            if (mFenmevanFont != null)
                mFenmevanFont.FontCahangeAction -= FontChangeHandler;
        }
        base.OnDisable();
    }

    /// <summary>
    /// Change the currently assigned font, cleaning up as necessary.
    /// </summary>

    protected void SetActiveFont (Font fnt) {
        // Reference counting example: two labels on one font give a count of 2; disabling one
        // leaves 1 and keeps the callback, disabling the other reaches 0, clears the callback and
        // removes the entry.
        if (isFenmevanFont) return;
        if (mActiveTTF != fnt) {
            // Clear the current font
            if (mActiveTTF != null) {
                int val;

                if (mFontUsage.TryGetValue(mActiveTTF, out val)) {
                    val = Mathf.Max(0, --val);

                    if (val == 0) {
                        // We no longer need this font
                        mActiveTTF.textureRebuildCallback = null;
                        mFontUsage.Remove(mActiveTTF);
                    } else mFontUsage[mActiveTTF] = val;
                } else mActiveTTF.textureRebuildCallback = null;
            }

            mActiveTTF = fnt;

            if (mActiveTTF != null) {
                int val = 0;

                // Only the first label to use a font installs the rebuild callback.
                if (!mFontUsage.TryGetValue(mActiveTTF, out val))
                    mActiveTTF.textureRebuildCallback = OnFontTextureChanged;

                mFontUsage[mActiveTTF] = ++val;
            }
        }
    }

    /// <summary>
    /// True only for dynamic fonts and decided by keepCrispWhenShrunk, where OnDesktop excludes
    /// Android and iPhone players.
    /// </summary>
    bool keepCrisp { get { return trueTypeFont != null && keepCrispWhenShrunk != Crispness.Never && (keepCrispWhenShrunk == Crispness.Always || (Application.platform != RuntimePlatform.Android && Application.platform != RuntimePlatform.IPhonePlayer)); } }

    Vector2 mCalculatedSize = Vector2.zero;

    /// <summary>
    /// Process the label's text, making it fit with the specified constraints.
    /// </summary>

    private void ProcessAndRequest () {
        // Without any font there is nothing to lay out, so image labels and font-less labels skip
        // processing.
        if (mFenmevanFont != null || mTrueTypeFont != null) ProcessText();
    }

    /// <summary>
    /// A full change replaced the font's material, which the label must pick up before redrawing.
    /// </summary>
    void FontChangeHandler(bool isFull) {
        if (isFull) material = mFenmevanFont.material;
        MarkAsChanged();
    }

    /// <summary>
    /// Labels without either font and not in image mode skip filling and processing.
    /// </summary>
    bool isValid { get { return mFenmevanFont != null || mTrueTypeFont != null || IsImageLabel; } }

    /// <summary>
    /// Saves the material and scale once, guarded by the flag, so loading a second image cannot
    /// overwrite the saved values with image mode settings; the material is then cleared.
    /// </summary>
    void SetDynamicSettings() {
        if (mMarkKeepOriginalSettings) return;
        mMarkKeepOriginalSettings = true;
        mOriginalFontMaterial = mMat;
        mOriginalFontScale = cachedTransform.localScale;
        material = null;
    }

    /// <summary>
    /// Restores what SetDynamicSettings saved; does nothing if nothing was saved.
    /// </summary>
    void RepairFontSettings() {
        if (!mMarkKeepOriginalSettings) return;
        mMarkKeepOriginalSettings = false;
        cachedTransform.localScale = mOriginalFontScale;
        material = mOriginalFontMaterial;
    }

    public override Material material {
        get { return mMat; }
        // The main texture follows the material, or becomes null when the material is removed.
        set {
            if (material != value) {
                MarkAsChanged();
                base.material = value;
                mainTexture = (value != null) ? value.mainTexture : null;
                MarkAsChanged();
            }
        }
    }

    public override Texture mainTexture {
        get {
            // In image mode the loaded image is the texture and assigned values are ignored.
            if (IsImageLabel) return mImageData.Texture;
            return mTex;
        }
        set {
            if (IsImageLabel) return;
            mTex = value;
            mChanged = true;
        }
    }

    protected override bool OnKeepMaterial { get { return true; } }

    #region imagetext
    /// <summary>
    /// Whether the label currently shows an image instead of text.
    /// </summary>
    public bool IsImageLabel {
        get { return (null != mImageData); }
    }

    public const string STR_IMAGETEXT_QUERY = "img?";

    public const string STR_IMAGETEXT_URL = "url=";

    public const string STR_IMAGETEXT_FILE = "file=";

    /// <summary>
    /// The text must start with "img?" and contain both "url=" and "file=" anywhere in it.
    /// </summary>
    public static bool IsImageTextType(string value) {
        return !string.IsNullOrEmpty(value) && 0 == value.IndexOf(STR_IMAGETEXT_QUERY) && value.Contains(STR_IMAGETEXT_URL) && value.Contains(STR_IMAGETEXT_FILE);
    }

    /// <summary>
    /// Returns true only when the query parses into at least one key, and the parsed keys must then
    /// include url and file because the dictionary indexer throws for a missing key; a query equal
    /// to the current text returns false without changes.
    /// </summary>
    public bool SetImage(string query) {
        if (mText != query) {
            if (!string.IsNullOrEmpty(query)) {
                Dictionary<string, string> keyValues = UriQuery.ExtractKeyValues(query);

                if (null != keyValues && 0 < keyValues.Count) {
                    // The image data and its material are created once and reused when the query
                    // changes.
                    if (null == mImageData) {
                        mImageData = new ImageLabelData();
                        mImageData.Open(this, null, null);
                    }

                    mImageData.SetTexture(keyValues["url"], keyValues["file"]);
                    mText = query;
                    return true;
                }
            }
            // Any other text closes image mode, which restores the saved font settings.
            if (null != mImageData)  mImageData.Close();
        }
        return false;
    }

    /// <summary>
    /// Image mode state: a dynamic material, the loaded texture and the pending load request; the
    /// label's transform scale holds the image size in pixels.
    /// </summary>
    class ImageLabelData {
        Rect mUV = new Rect(0, 0, 1, 1);

        UILabel mLabel;

        Shader mShader;

        Material mDynamicMat;

        Texture2D mTexture;

        WWWFile.Result mReference;

        public bool IsDone { get; private set; }

        public bool IsSucceed { get { return null != mTexture; } }

        public ImageLabelData() {

        }

        public void Open(UILabel lb, Shader shader, Material mat) {
            mLabel = lb;
            mLabel.SetDynamicSettings();
            // Without a shader the material uses the "Unlit/Transparent Colored" shader; a given
            // shader without a material gets a new material.
            if (null == shader) {
                shader = Shader.Find("Unlit/Transparent Colored");
                mat = new Material(shader);
            }
            else if (null == mat) {
                mat = new Material(shader);
            }
            mShader = shader;
            mDynamicMat = mat;
            // The material is created at run time and is not saved with the scene.
            mDynamicMat.hideFlags = HideFlags.DontSave;
        }

        /// <summary>
        /// Destroys the material, cancels any pending load and detaches from the label, which
        /// leaves image mode before RepairFontSettings runs.
        /// </summary>
        public void Close() {
            if (mDynamicMat)
                mDynamicMat.Destroy();
            mDynamicMat = null;
            mShader = null;
            mTexture = null;
            if (null != mReference) mReference.Cancel();
            mReference = null;
            mLabel.mImageData = null;
            
            mLabel.RepairFontSettings();
        }

        public void SetTexture(string url, string file) {
            IsDone = false;

            // The label draws nothing until the new texture arrives.
            mLabel.material = null;
            mDynamicMat.mainTexture = mTexture = null;

            // A previous request is cancelled before a new one starts.
            if (null != mReference) mReference.Cancel();
            WWWFile.Location[] paths = WWWFile.Location.CreateNet(url, null);
            mReference = WWWFile.LoadFrom_File_or_Location(WWWFile.TYPE.Texture, file, url, paths, 0x10, WWWFile.ORDER.Solo, SetTextureDone);
        }

        void SetTextureDone(WWWFile.Result result) {
            IsDone = true;
            // On failure IsDone is still set, but the texture stays null, so OnFill draws nothing.
            if (result.Value.IsSucceed) {
                mTexture = result.Value.Texture;
                mDynamicMat.mainTexture = mTexture;
                mLabel.material = mDynamicMat;

                // Resizes the label to the texture's pixel size.
                mLabel.MakePixelPerfect();
                mLabel.MarkAsChanged();
            }
        }

        public Texture2D Texture { get { return mTexture; } }

        public Rect UVRect { get { return mUV; } set { if (mUV != value) { mUV = value; mLabel.MarkAsChanged(); } } }

        /// <summary>
        /// The image size is read from the transform scale, which MakePixelPerfect sets to pixel
        /// dimensions.
        /// </summary>
        public Vector2 Size { get { return mLabel.cachedTransform.localScale; } }

        public Shader Shader { get { return mShader; } }

        public Material Material { get { return IsDone ? mDynamicMat : null; } }

        /// <summary>
        /// Example: a 256 by 128 texture with the full UV rect gives a scale of (256, 128, 1); a UV
        /// width of 0.5 makes it (128, 128, 1). Without a texture only a redraw is requested.
        /// </summary>
        public void MakePixelPerfect() {
            if (null != mTexture) {
                float w = mTexture.width * mUV.width;
                float h = mTexture.height * mUV.height;
                mLabel.cachedTransform.localScale = new Vector3(w, h, 1);        
            }
            mLabel.MarkAsChanged();
        }

        /// <summary>
        /// Adds a unit quad from (0,0) to (1,-1), scaled by the transform, with each corner matched
        /// to the UV rect corner in the same order and tinted with the label color.
        /// </summary>
        public void OnFill(BetterList<Vector3> verts, BetterList<Vector2> uvs, BetterList<Color32> cols) {
            if (null == mTexture) return;

            verts.Add(new Vector3(1, 0f, 0f));
            verts.Add(new Vector3(1, -1f, 0f));
            verts.Add(new Vector3(0f, -1f, 0f));
            verts.Add(new Vector3(0f, 0f, 0f));

            uvs.Add(new Vector2(mUV.xMax, mUV.yMax));
            uvs.Add(new Vector2(mUV.xMax, mUV.yMin));
            uvs.Add(new Vector2(mUV.xMin, mUV.yMin));
            uvs.Add(new Vector2(mUV.xMin, mUV.yMax));

            cols.Add(mLabel.color);
            cols.Add(mLabel.color);
            cols.Add(mLabel.color);
            cols.Add(mLabel.color);
        }
    }
    #endregion
}
