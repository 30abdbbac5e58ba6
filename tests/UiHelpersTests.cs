/*
 * Exercises the UI widgets on objects built fresh in each test: a badge that shows a count or
 * text, the animation cache, drag and drop with and without a hold distance, a draggable list that
 * switches off widgets outside its panel clip, label layout, effects and wrapping, a label
 * printing from a shared glyph texture, and a four-corner sprite. Host.Reset in both the
 * constructor and Dispose clears the engine's static state. Host.Frame advances frames so that
 * deferred updates, animations and destruction take effect before the assertions. The static
 * helpers parent each new object and set its scale before adding the component under test.
 */
using System;
using UnityEngine;
using Xunit;

public class UiHelpersTests : IDisposable
{
	public UiHelpersTests() { Host.Reset(); }
	public void Dispose() { Host.Reset(); }

	static T Add<T>(string name, Transform parent, Vector3 scale) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		go.transform.localScale = scale;
		return go.AddComponent<T>();
	}

	static UIPanel Panel() { return new GameObject("panel").AddComponent<UIPanel>(); }

	/// <summary>
	/// Every label built here uses a dynamic font at size 10, and the width checks below count on
	/// it: each glyph is 10 wide, so "hello" is 50.
	/// </summary>
	static UILabel Label(Transform parent, string text, int lineWidth = 0)
	{
		var label = Add<UILabel>("label", parent, Vector3.one);
		label.trueTypeFont = new Font("dyn");
		label.material = new Material(Shader.Find("dyn"));
		label.fontSize = 10;
		label.lineWidth = lineWidth;
		label.text = text;
		return label;
	}

	/// <summary>
	/// One atlas sprite "s" covers 64 x 32 pixels at the origin of a 256 x 256 texture, and the
	/// poly sprite UV checks are fractions of that texture.
	/// </summary>
	static UIAtlas Atlas()
	{
		var atlas = new GameObject("atlas").AddComponent<UIAtlas>();
		atlas.spriteMaterial = new Material(Shader.Find("s")) { mainTexture = new Texture2D(256, 256) };
		atlas.spriteList.Add(new UIAtlas.Sprite { name = "s", outer = new Rect(0, 0, 64, 32) });
		return atlas;
	}

	[Fact]
	public void BadgeShowsCountOrTextAndHidesOnZeroOrEmpty()
	{
		var badge = new GameObject("badge").AddComponent<UIBadge>();
		// Width is StartWidth plus AddWidth per digit: 42 gives 10 + 2 × 5 = 20, and 7 gives 10 +
		// 5 = 15.
		badge.StartWidth = 10; badge.AddWidth = 5;
		badge.Bg = Add<UISprite>("bg", badge.transform, new Vector3(1, 20, 1));
		badge.Number = Add<UINumber>("number", badge.transform, Vector3.one);
		// The number gets no comma or sign caches, and three sprite children are placed under it.
		badge.Number.Commas = new UICache[0]; badge.Number.Signs = new UICache[0];
		for (int i = 0; i < 3; ++i) Add<UISprite>(i.ToString(), badge.Number.transform, Vector3.one);
		badge.Label = Label(badge.transform, "");
		Host.Frame();

		badge.NumberValue = 42;
		Assert.Equal(42u, badge.NumberValue);
		Assert.Equal(20f, badge.Width);
		Assert.False(badge.Label.gameObject.activeSelf);
		// Setting text switches the badge to text mode, so the number reads back 0 and the width
		// follows the label.
		badge.TextValue = "new!";
		Assert.Equal("new!", badge.TextValue);
		Assert.Equal(0u, badge.NumberValue);
		Assert.Equal(41f, badge.Width);	// 4 glyphs of 10 + 1
		// An empty text or a zero number deactivates the whole badge object, not just its label.
		badge.TextValue = "";
		Assert.False(badge.gameObject.activeSelf);
		Assert.Equal("", badge.TextValue);
		badge.NumberValue = 7;
		Assert.Equal(15f, badge.Width);
		badge.NumberValue = 0;
		Assert.False(badge.gameObject.activeSelf);
	}

	[Fact]
	public void CacheChangesPlaysAutoHidesAndDestroysItsWidgetAnimation()
	{
		// Each Host.Frame advances 0.25 s, so the two frames below cover the whole 0.5 s clip.
		Host.FrameStep = 0.25f;
		var sprite = Add<UISprite>("w", null, Vector3.one);
		var anim = sprite.gameObject.AddComponent<Animation>();
		anim.AddClip(new AnimationClip { name = "a", length = 0.5f }, "a");
		anim.AddClip(new AnimationClip { name = "b", length = 0.5f }, "b");
		anim.clip = anim.GetClip("a");
		sprite.gameObject.SetActive(false);
		// The cache is built on an inactive object, yet it still finds the widget and takes the
		// animation's current clip as its default state.
		var cache = new UICache(sprite.gameObject);
		Assert.Same(sprite, cache.widget);
		Assert.Same(anim["a"], cache.defaultAnimState);
		var label = Add<UILabel>("l", null, Vector3.one);
		var reassigned = new UICache(label.gameObject);
		Assert.Same(label, reassigned.widget);
		// Reassigning a cache to an object that has no label clears the label it found before.
		reassigned.Assign(sprite.gameObject);
		Assert.Null(reassigned.label);

		// ChangeAnim switches the default state, so the play and auto-hide calls below use clip b.
		cache.ChangeAnim("b");
		Assert.Same(anim["b"], cache.defaultAnimState);
		cache.AnimationPlayAndShow(true);
		Assert.True(sprite.gameObject.activeSelf && anim.isPlaying);
		// AutoHide reports false while the clip still plays; once the clip has ended it reports
		// true and deactivates the object.
		Assert.False(cache.AnimationAutoHide());
		Host.Frame(2);
		Assert.True(cache.AnimationAutoHide());
		Assert.False(sprite.gameObject.activeSelf);

		// The extra argument is a start time: 0.25 s into a 0.5 s clip is a normalized time of
		// 0.5.
		cache.AnimationPlayAndShow(true, 0.25f);
		Assert.Equal(0.5f, anim["b"].normalizedTime);
		UICache.Destroy(cache);
		// Destruction only takes effect after a frame, and Unity's overloaded == then reports the
		// object as null.
		Host.Frame();
		Assert.True(sprite.gameObject == null);
	}

	[Fact]
	public void DragMovesTargetByTheFingerInsideBoundsFromItsContents()
	{
		// The target is 0.2 units square, so its centre can travel to within 0.1 of each screen
		// edge.
		var target = Add<UIDragAndDrop>("target", null, new Vector3(0.2f, 0.2f, 1));
		var contents = Add<UIDragAndDropContents>("contents", target.transform, Vector3.one);
		string events = "";
		target.OnEventDragStart = d => events += "start ";
		target.OnEventDragging = d => events += "drag ";
		target.OnEventDrop = d => events += "drop";
		Host.Frame();

		// The press lands on the contents child, yet it is the parent target that moves.
		UICamera.Press(contents.gameObject, new Vector2(480, 320));
		UICamera.Drag(new Vector2(544, 288));	// 64 px right, 32 down: the screen is 640 px = 2 units high
		Assert.Equal(0.2f, target.transform.position.x, 4);
		Assert.Equal(-0.1f, target.transform.position.y, 4);
		// A finger far off screen clamps the target at the right bound, which NormalizedPos
		// reports as 1.
		UICamera.Drag(new Vector2(2000, 288));
		Assert.Equal(1.4f, target.transform.position.x, 4);	// 1.5 (aspect) - half the width
		Assert.Equal(1f, target.NormalizedPos.x, 4);
		Assert.True(target.IsPressed);
		UICamera.Release(new Vector2(2000, 288));
		Assert.False(target.IsPressed);
		// The start event fires once, the dragging event fires once per Drag call, and drop fires
		// on release.
		Assert.Equal("start drag drag drop", events);

		// NormalizedPos places the centre within the bounds: x 0.5 is the middle, and y 0 is the
		// bottom, at -1 + 0.1 = -0.9.
		target.NormalizedPos = new Vector2(0.5f, 0f);
		Assert.Equal(new Vector3(0, -0.9f, 0), target.transform.position);
	}

	[Fact]
	public void DragHoldsUntilTheFingerLeavesTheHoldDistance()
	{
		var target = Add<UIDragAndDrop>("target", null, new Vector3(0.2f, 0.2f, 1));
		target.DragHoldDistance = 50;
		target.UseY = false;
		Host.Frame();
		UICamera.Press(target.gameObject, new Vector2(480, 320));
		// This first move is about 42 px from the press, inside the 50 px hold, so the target
		// stays put and IsDragHold is set.
		UICamera.Drag(new Vector2(510, 350));
		Assert.Equal(Vector3.zero, target.transform.position);
		Assert.True(target.IsDragHold);
		UICamera.Drag(new Vector2(560, 380));	// 100 px from the press: the first 50 are held
		// Worked: the finger is 100 px off along (0.8, 0.6). The 50 px past the hold give 40 px in
		// x, and 40 / 320 = 0.125; the 30 px in y are dropped because UseY is false.
		Assert.Equal(0.125f, target.transform.position.x, 4);
		Assert.Equal(0f, target.transform.position.y);

		// A disabled target ignores further drags and keeps its position.
		target.IsEnabled = false;
		UICamera.Drag(new Vector2(800, 320));
		Assert.Equal(0.125f, target.transform.position.x, 4);
	}

	static UIWidgetListSorter Sorter(bool horizontal)
	{
		var sorter = new GameObject("sorter").AddComponent<UIWidgetListSorter>();
		sorter.IsHorizontal = horizontal;
		// Five 40 x 40 widgets sit in a vertical or horizontal sorter.
		for (int i = 0; i < 5; ++i) Add<UIWidget>("w" + i, sorter.transform, new Vector3(40, 40, 1));
		return sorter;
	}

	[Fact]
	public void WidgetListFitsDragPanelAndSwitchesOffWidgetsOutsideTheClip()
	{
		var drag = new GameObject("panel").AddComponent<UIDraggablePanel>();
		drag.panel.clipping = UIDrawCall.Clipping.SoftClip;
		drag.panel.clipRange = new Vector4(0, 0, 100, 100);
		drag.panel.clipSoftness = new Vector2(4, 6);
		var list = new GameObject("list").AddComponent<UIDraggableWidgetList>();
		list.DragPanel = drag;
		list.DragObject = new GameObject("drag").transform;
		list.ListSorter = Sorter(false);
		Host.Frame();

		// Once the sorter is assigned, the list moves it under the drag panel, sizes the drag
		// object and lays the second widget out at y -60.
		Assert.Same(drag.transform, list.ListSorter.transform.parent);
		Assert.Equal(206f, list.DragObject.localScale.y);
		Assert.Equal(new Vector3(0, -60, 0), list.ListSorter.Widgets[1].transform.localPosition);
		// With the clip centred on 0 and 100 high, only the first two widgets stay active.
		Assert.Equal(new[] { true, true, false, false, false }, Array.ConvertAll(list.ListSorter.Widgets.ToArray(), w => w.gameObject.activeSelf));

		drag.transform.localPosition = new Vector3(0, 100, 0);	// dragged up: the clip moves down
		drag.panel.clipRange = new Vector4(0, -100, 100, 100);
		// A frame runs so that the list re-checks which widgets fall inside the moved clip.
		Host.Frame();
		Assert.Equal(new[] { false, true, true, true, false }, Array.ConvertAll(list.ListSorter.Widgets.ToArray(), w => w.gameObject.activeSelf));

		list.ScrollStartPos = 30;
		// Set replaces the sorter: the horizontal one sizes the drag object in x, and
		// ScrollStartPos 30 becomes the panel's starting x.
		list.Set(Sorter(true));
		Assert.Equal(204f, list.DragObject.localScale.x);
		Assert.Equal(new Vector3(30, 0, 0), drag.transform.localPosition);
		// Set(null) leaves nothing to scroll, and the drag panel is disabled.
		list.Set(null);
		Assert.False(drag.enabled);
	}

	[Fact]
	public void LabelWrapsToWidthAndPrintsAQuadPerCharacter()
	{
		var label = Label(Panel().transform, "hello world", 50);
		Host.Frame();
		Assert.Equal("hello\nworld", label.processedText);
		Assert.Equal(new Vector2(50, 20), label.relativeSize);
		Assert.Equal(40, label.geometry.verts.size);
		Assert.Equal(new Vector3(-25, 10, 0), label.geometry.rtpVerts[3]);	// centred on the pivot

		// maxLineCount cuts the text to its first line; showLimitWidth then trims it with two dots
		// to fit inside the 50 width.
		label.maxLineCount = 1;
		Assert.Equal("hello", label.processedText);
		label.showLimitWidth = true;
		Assert.Equal("hel..", label.processedText);
		label.showLimitWidth = false;
		// Size reduction steps the font down until the single line fits: 11 glyphs fit at size 4,
		// which makes 44 wide.
		label.automaticSizeReduction = true;
		Assert.Equal("hello world", label.processedText);
		Assert.Equal(44f, label.relativeSize.x);
		label.text = "hello worl";	// fits at size 5, one step down at a time
		// Ten glyphs at size 5 are exactly 10 × 5 = 50 wide.
		Assert.Equal(50f, label.relativeSize.x);
		label.text = new string('x', 80);	// fits at no size: sized at the smallest
		Assert.Equal(50f, label.relativeSize.x);
		Assert.Equal(2f, label.relativeSize.y);
		label.automaticSizeReduction = false;
		// Password mode masks every character except the last, which stays visible because
		// showLastPasswordChar is set.
		label.password = true;
		label.showLastPasswordChar = true;
		label.text = "abc";
		Assert.Equal("**c", label.processedText);
		// More distinct characters than the dynamic font's texture holds fit after one rebuild.
		var kana = new char[300];
		for (int i = 0; i < kana.Length; ++i) kana[i] = (char)(0x3041 + i);
		label.password = false;
		// The line limits are cleared so the whole run prints unbroken.
		label.maxLineCount = 0;
		label.lineWidth = 0;
		label.text = new string(kana);
		Host.Frame();
		Assert.Equal(label.text, label.processedText);
	}

	[Fact]
	public void LabelEffectsGradientAndColourCodes()
	{
		var label = Label(Panel().transform, "[ff0000]ab[-]c");
		Host.Frame();
		// Colour codes print nothing: three glyphs give 12 vertices, the first glyph is red, and c
		// is white again after [-].
		Assert.Equal(12, label.geometry.verts.size);
		Assert.Equal(new Color32(255, 0, 0, 255), label.geometry.cols[0]);
		Assert.Equal(new Color32(255, 255, 255, 255), label.geometry.cols[8]);

		label.applyGradient = true;
		label.gradientBottom = Color.black;
		label.effectStyle = UILabel.Effect.Shadow;
		Host.Frame();
		// The shadow doubles the vertices to 24, with the shadow copy first; the outline later
		// gives 60, five copies of the 12.
		Assert.Equal(24, label.geometry.verts.size);
		Assert.Equal(new Color32(0, 0, 0, 255), label.geometry.cols[9]);	// c's bottom right
		Assert.Equal(new Color32(0, 0, 0, 255), label.geometry.cols[0]);	// the shadow
		label.effectStyle = UILabel.Effect.Outline;
		Host.Frame();
		Assert.Equal(60, label.geometry.verts.size);
	}

	[Fact]
	public void LabelOffsetToFitAndWrapCalls()
	{
		var label = Label(Panel().transform, "hello");
		// Dropping 3 characters leaves the last five, "defgh", which is what GetEndOfLineThatFits
		// returns.
		Assert.Equal(3, label.CalculateOffsetToFit("abcdefgh"));
		Assert.Equal("defgh", label.GetEndOfLineThatFits("abcdefgh"));
		string final;
		Assert.True(label.Wrap("aaa bbb cc", out final));
		Assert.Equal("aaa\nbbb\ncc", final);
		// Wrap returns false when the text had to be cut to the given limit, and it keeps only the
		// lines or characters that fit.
		Assert.False(label.Wrap("aaa bbb cc", out final, 25));
		Assert.Equal("aaa\nbbb", final);
		Assert.False(label.Wrap("abcdefg", out final, 10));
		Assert.Equal("abcde", final);
	}

	[Fact]
	public void FenmevanLabelPrintsFromItsSharedGlyphTexture()
	{
		var go = new GameObject("label");
		go.transform.parent = Panel().transform;
		go.SetActive(false);
		var label = go.AddComponent<UILabel>();
		label.isFenmevanFont = true;
		// A fresh font path on each run keeps the shared glyph texture from carrying over between
		// tests.
		label.fenmevanFontPath = "fonts/f" + Guid.NewGuid();
		go.SetActive(true);
		// Asking for the same path at size 16 returns the font the label uses, with the same
		// material.
		var font = FenmevanFont.GetFontInfo(label.fenmevanFontPath, 16, FontStyle.Normal);
		Assert.Same(font.material, label.material);
		label.text = "ab a";
		Host.Frame();
		// Four characters of 16 give 64 x 16. The space has no quad, so three glyphs make 12
		// vertices; both a quads share UVs, while b's differ.
		Assert.Equal(new Vector2(64, 16), label.relativeSize);
		Assert.Equal(12, label.geometry.verts.size);
		Assert.Equal(label.geometry.uvs[0], label.geometry.uvs[8]);
		Assert.NotEqual(label.geometry.uvs[0], label.geometry.uvs[4]);

		Material old = font.material;
		var text = new char[300];
		for (int i = 0; i < text.Length; ++i) text[i] = (char)(0x100 + i);
		// 300 distinct characters overflow the glyph texture, so the font gets a new material and
		// the label picks it up.
		label.text = new string(text);
		Host.Frame();
		Assert.NotSame(old, font.material);
		Assert.Same(font.material, label.material);
	}

	[Fact]
	public void PolySpriteMovesItsCornersAndUVs()
	{
		var sprite = Add<UIPolySprite>("poly", Panel().transform, new Vector3(64, 32, 1));
		// The sprite is 64 x 32 and centred at x 100, so its corners start at x 68..132 and y
		// -16..16.
		sprite.transform.localPosition = new Vector3(100, 0, 0);
		sprite.atlas = Atlas();
		sprite.spriteName = "s";
		sprite.SetRect();
		// Only the right-top corner moves by (16, 8), from (132, 16) to (148, 24); the left-bottom
		// corner stays at (68, -16).
		sprite.RT += new Vector2(16, 8);
		// UVs move in atlas pixels: 64 + 32 = 96 of 256 gives u 0.375, and the 32 px sprite height
		// takes v from 1 down to 1 - 32 / 256 = 0.875.
		sprite.RTUV += new Vector2(32, 0);
		// UpdatePoly applies the corner edits, and the frame then rebuilds the geometry.
		sprite.UpdatePoly();
		Host.Frame();

		Assert.Equal(new Vector2(148, 24), sprite.CurRightTopPos);
		Assert.Equal(new Vector3(148, 24, 0), sprite.geometry.rtpVerts[0]);
		Assert.Equal(new Vector3(68, -16, 0), sprite.geometry.rtpVerts[2]);
		Assert.Equal(new Vector2(0.375f, 1f), sprite.geometry.uvs[0]);
		Assert.Equal(new Vector2(0f, 0.875f), sprite.geometry.uvs[2]);
	}
}
