/*
 * Tests UI components under a Host that steps frames: a spring that moves a clipped panel, batched
 * and polygon sprites drawn through a sorter, a circular list that recycles five items, dynamic
 * and animated sprites, color propagation, a frame-animated gauge, digit displays and rect
 * culling. Each test builds its scene with the small static helpers below, drives it with
 * Host.Frame and simulated UICamera press, drag and release, then asserts positions, UVs, vertex
 * data, active flags or callback records. Geometry is only checked after a frame has run, so most
 * asserts follow a Host.Frame call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using Algo = UIDraggableCircularPanel.LIST_ALGORITHM;

public class NguiTests : IDisposable
{
	/// <summary>
	/// xUnit makes a new instance for every test, so resetting in the constructor and in Dispose
	/// puts a fresh Host around each test.
	/// </summary>
	public NguiTests() { Host.Reset(); }
	public void Dispose() { Host.Reset(); }

	/// <summary>
	/// Creates a named GameObject and, when parent is given, reparents it, so the helpers can build
	/// a hierarchy one call per node.
	/// </summary>
	static GameObject Go(string name, GameObject parent = null)
	{
		var go = new GameObject(name);
		if (parent != null) go.transform.parent = parent.transform;
		return go;
	}

	// A 64x64 pixel atlas whose sprites are 16x8, side by side along the top.
	static UIAtlas Atlas(params string[] names)
	{
		var a = Go("atlas").AddComponent<UIAtlas>();
		a.spriteMaterial = new Material(Shader.Find("t")) { mainTexture = new Texture2D(64, 64) };
		for (int i = 0; i < names.Length; ++i)
			a.spriteList.Add(new UIAtlas.Sprite { name = names[i], outer = new Rect(i * 16, 0, 16, 8) });
		return a;
	}

	static UIPanel Panel() { return Go("panel").AddComponent<UIPanel>(); }

	[Fact]
	public void SpringPanelMovesToItsRoundedTargetWhileTheClipStaysPut()
	{
		var panel = Panel();
		panel.clipRange = new Vector4(0, 0, 200, 100);
		// The target is fractional and pixel rounding is on; the spring must settle on (100, -21)
		// while the clip offset always moves opposite to the panel, keeping the visible area fixed
		// in the parent.
		var sp = SpringPanel.Begin(panel.gameObject, new Vector3(100.4f, -20.5f, 0), 10f, true);
		// After three frames the panel is only partway there, but already on a whole pixel, and
		// the clip x equals minus the panel x.
		Host.Frame(3);
		Vector3 p = panel.transform.localPosition;
		Assert.True(p.x > 0 && p.x < 100 && p.x == Mathf.Round(p.x), p.ToString());
		Assert.Equal(-p.x, panel.clipRange.x, 3);
		Host.Frame(60);
		Assert.False(sp.enabled);
		Assert.Equal(new Vector3(100, -21, 0), panel.transform.localPosition);
		Assert.Equal(new Vector4(-100, 21, 200, 100), panel.clipRange);
		// A stopped spring starts again; without pixel rounding it ends on the exact target.
		SpringPanel.Begin(panel.gameObject, new Vector3(210.25f, -21, 0), 10f, false);
		Host.Frame(60);
		Assert.Equal(new Vector3(210.25f, -21, 0), panel.transform.localPosition);
		Assert.Equal(-210.25f, panel.clipRange.x, 3);
		// A short spring's lengthened slow steps stop on the target instead of passing it.
		SpringPanel.Begin(panel.gameObject, new Vector3(218.25f, -21, 0), 10f, false);
		Host.Frame(60);
		Assert.False(sp.enabled);
		Assert.Equal(new Vector3(218.25f, -21, 0), panel.transform.localPosition);
	}

	/// <summary>
	/// The sorter sits on a child of a fresh panel, shifted 5 along x; that shift shows up in every
	/// emitted vertex, so the early 4x2 top-left sprite at x 100 spans x 105 to 109.
	/// </summary>
	static UIBatchSpriteSorter Sorter(UIAtlas atlas, out GameObject go)
	{
		go = Go("batch", Panel().gameObject);
		go.transform.localPosition = new Vector3(5, 0, 0);
		var sorter = go.AddComponent<UIBatchSpriteSorter>();
		sorter.Atlas = atlas;
		sorter.RectangleMaxNum = 4;
		sorter.IsSorting = true;
		return sorter;
	}

	[Fact]
	public void BatchSpritesFillThePanelInOrder()
	{
		var atlas = Atlas("a", "b");
		GameObject go;
		var sorter = Sorter(atlas, out go);
		var batch = go.AddComponent<UIBatchSprite>();
		batch.Atlas = atlas;
		batch.SpriteMaxCount = 4;
		batch.SpriteNames = new[] { "a", "b" };
		Host.Frame();
		Assert.Same(atlas.spriteMaterial, sorter.material);
		sorter.BeginUpdate();
		batch.BeginUpdate();
		// Sprites are requested out of order, index 2 before index 1. The render order from the
		// sorter puts index 1 first, so the early sprite fills vertex slots 0 to 3 and the rotated
		// late sprite fills 4 to 7, eight vertices in all.
		var late = (UIBatchSprite.DefaultSpriteCache)batch.RenderSprite(2);
		late.UpdatePositionAndRotation(0, 0, 10, 10, UIWidget.Pivot.Center, Quaternion.Euler(0, 0, 90));
		late.UpdateUV(batch, 1);
		var early = (UIBatchSprite.DefaultSpriteCache)batch.RenderSprite(1);
		early.UpdatePosition(100, 0, 4, 2, UIWidget.Pivot.TopLeft);
		early.UpdateUV(batch, 0);
		batch.EndUpdate(sorter.UpdateRenderingOrder());
		sorter.EndUpdate();
		Host.Frame();
		var g = sorter.geometry;
		Assert.Equal(8, g.rtpVerts.size);
		Assert.Equal(new Vector3(109, 0, 0), g.rtpVerts[0]);
		Assert.Equal(new Vector3(105, -2, 0), g.rtpVerts[2]);
		Assert.Equal(new Vector3(0, 5, 0), g.rtpVerts[4]);
		// The early sprite uses UV index 0, sprite a with u 0 to 0.25, so its first UV is (0.25,
		// 1); the late one uses sprite b with u 0.25 to 0.5, and its slot 6 holds (0.25, 0.875).
		Assert.Equal(new Vector2(0.25f, 1f), g.uvs[0]);
		Assert.Equal(new Vector2(0.25f, 0.875f), g.uvs[6]);
		Assert.Equal(2, batch.SpriteRenderCount);
		// The next frame's sprites come from the same pool.
		batch.BeginUpdate();
		// The first cache handed out last frame, the one for index 2, comes back for index 0, so
		// caches are reused in request order and are not tied to an index.
		Assert.Same(late, batch.RenderSprite(0));
	}

	[Fact]
	public void PolySpritesRepeatTheirUVsAndMissingSpritesHaveNone()
	{
		var atlas = Atlas("a");
		GameObject go;
		var sorter = Sorter(atlas, out go);
		var poly = go.AddComponent<UIBatchPolySprite>();
		poly.Atlas = atlas;
		poly.SpriteMaxCount = 1;
		poly.QuadCapacity = 3;
		poly.UVCapacity = 2;
		// The prefix x plus the name gone matches no sprite in the atlas, so after a frame the UV
		// set resolves to an all-zero rect.
		poly.SpriteNamePrefix = "x";
		poly.SpriteNames = new[] { "gone" };
		poly.UVSets = new[] { new UIBatchSprite.UVSet { Index = 0, xMinOffset = 4 } };
		Host.Frame();
		Assert.Equal(new Rect(0, 0, 0, 0), poly.UVSets[0].UV);
		poly.SpriteNamePrefix = "";
		poly.SpriteNames = new[] { "a" };
		// Reset recomputes the UV sets from sprite a: u 0 to 16/64 = 0.25 and v 0.875 to 1, with
		// xMinOffset 4 moving the left edge to 4/64.
		poly.Reset();
		Assert.Equal(Rect.MinMaxRect(4 / 64f, 0.875f, 0.25f, 1f), poly.UVSets[0].UV);
		sorter.BeginUpdate();
		poly.BeginUpdate();
		var c = (UIBatchPolySprite.PolyCache)poly.RenderSprite(0);
		// Three quads take twelve positions, but UVCapacity 2 leaves eight UV slots, so the third
		// quad's UVs wrap around to the first quad's: output uv 6 comes from c.uv[6] and uv 10
		// from c.uv[2]. Vertex 7 is pos (7, -7) plus the sorter's 5 along x, giving (12, -7).
		c.count = 3;
		for (int i = 0; i < 12; ++i) c.pos[i] = new Vector2(i, -i);
		c.uv[2] = new Vector2(0.5f, 0.5f);
		c.uv[6] = new Vector2(0.25f, 0.75f);
		poly.EndUpdate(sorter.UpdateRenderingOrder());
		sorter.EndUpdate();
		Host.Frame();
		Assert.Equal(12, sorter.geometry.verts.size);
		Assert.Equal(new Vector3(12, -7, 0), sorter.geometry.rtpVerts[7]);
		Assert.Equal(new Vector2(0.25f, 0.75f), sorter.geometry.uvs[6]);
		Assert.Equal(new Vector2(0.5f, 0.5f), sorter.geometry.uvs[10]);
	}

	// Five items under a panel in a root that makes a pixel 1/320 of a world unit, with the UI camera.
	static UIDraggableCircularPanel List(Algo algo, out GameObject[] items)
	{
		var cam = Go("camera");
		cam.transform.localPosition = new Vector3(0, 0, -10);
		cam.AddComponent<Camera>();
		cam.AddComponent<UICamera>();
		var root = Go("root");
		var go = Go("panel", root);
		go.AddComponent<UIPanel>();
		var bas = Go("base", go);
		items = new GameObject[5];
		for (int i = 0; i < 5; ++i)
		{
			items[i] = Go(i.ToString(), bas);
			items[i].AddComponent<UIDraggableCircularPanelContents>();
		}
		var list = go.AddComponent<UIDraggableCircularPanel>();
		list.BasePositionTransfrom = bas.transform;
		list.ViewSize = 300;
		list.ItemSize = 100;
		list.ListAlgorithm = algo;
		// Ten data indices are shown through five recycled items; with ItemSize 100 and ViewSize
		// 300 the Limit end is 10 × 100 − 300 = 700, which later asserts rely on.
		list.testItemCount = 10;
		root.transform.localScale = new Vector3(1 / 320f, 1 / 320f, 1);
		return list;
	}

	static int ActiveCount(GameObject[] items) { int n = 0; foreach (var go in items) if (go.activeSelf) ++n; return n; }

	[Fact]
	public void CircularPanelRecyclesItsItemsUnderADrag()
	{
		GameObject[] items;
		var list = List(Algo.Limit, out items);
		var shown = new List<int>();
		// Records the data index each time an item is given new data; the first frame fills all
		// five items with indices 0 to 4.
		list.OnEventUpdateData = e => shown.Add(e.index);
		Host.Frame();
		Assert.Equal(new[] { 0, 1, 2, 3, 4 }, shown);
		shown.Clear();
		// A 150-pixel drag to the left leaves the scroll at 149, one short of the drag. Index i is
		// then placed at 100i − 149, so item 1 sits at −49 and item 2 at 51, and item 0, scrolled
		// off the left, is renamed and reused for index 5 at 351.
		UICamera.Press(items[1], new Vector2(480, 320));
		UICamera.Drag(new Vector2(380, 320));
		UICamera.Drag(new Vector2(330, 320));
		Assert.Equal(149f, list.CurrentScrollPosition, 2);
		Assert.Equal(1, list.CurrentFirstIndex);
		Assert.Equal(new[] { 5 }, shown);
		Assert.Equal("5", items[0].name);
		Assert.Equal(351f, items[0].transform.localPosition.x);
		Assert.Equal(51f, items[2].transform.localPosition.x);
		Assert.Equal(-49f, items[1].transform.localPosition.x);
		UICamera.Release(new Vector2(330, 320));
		// After the release the scroll keeps going until it stops at the Limit end, 700; only
		// three items stay active, since indices 7 to 9 are the last ones that exist.
		Host.Frame(60);
		Assert.False(list.IsMoving);
		Assert.Equal(700f, list.CurrentScrollPosition);
		Assert.Equal(3, ActiveCount(items));
	}

	[Fact]
	public void CircularPanelWrapsAroundOrSpringsBackFromItsEnds()
	{
		GameObject[] items;
		var list = List(Algo.Circular, out items);
		Host.Frame();
		// Circular mode wraps the scroll into the 1000-pixel loop: −150 becomes 850, the first
		// index is 8, and all five items stay active, one of them showing index 0 again.
		list.SetScroll(-150, true);
		Assert.Equal(850f, list.CurrentScrollPosition);
		Assert.Equal(8, list.CurrentFirstIndex);
		Assert.Equal(5, ActiveCount(items));
		Assert.Contains(items, go => go.name == "0");
		Host.Reset();
		list = List(Algo.LimitSpring, out items);
		Host.Frame();
		// LimitSpring allows an overscroll to −50 and springs it back to 0 over the following
		// frames.
		list.SetScroll(-50, false);
		Assert.Equal(-50f, list.CurrentScrollPosition);
		Host.Frame(60);
		Assert.Equal(0f, list.CurrentScrollPosition);
		// With drag bounds the panel takes no drag whose touch lies outside its clip area.
		list.UseDragBounds = true;
		var panel = list.GetComponent<UIPanel>();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		// A clip 300 wide: the press at screen x 900 falls outside it and its drag is ignored,
		// while the press at 500 is inside and its 20-pixel drag moves the scroll 19.
		panel.clipRange = new Vector4(0, 0, 300, 100);
		UICamera.Press(list.gameObject, new Vector2(900, 320));
		UICamera.Drag(new Vector2(800, 320));
		UICamera.Release(new Vector2(800, 320));
		Assert.Equal(0f, list.CurrentScrollPosition);
		UICamera.Press(list.gameObject, new Vector2(500, 320));
		UICamera.Drag(new Vector2(480, 320));
		Assert.Equal(19f, list.CurrentScrollPosition, 2);
	}

	[Fact]
	public void CircularPanelFollowsItsScrollBarAndSnapsToPages()
	{
		GameObject[] items;
		var list = List(Algo.Limit, out items);
		var bar = Go("bar").AddComponent<UIScrollBar>();
		list.ScrollBar = bar;
		list.DragAlgorithm = UIDraggableCircularPanel.DRAG_ALGORITHM.Page;
		var stops = new List<bool>();
		var pages = new List<int>();
		list.OnScrollStartAndStop = s => stops.Add(s);
		list.OnEventUpdatePage = e => pages.Add(e.pageIndex);
		Host.Frame();
		// Half the bar is half of the 700-pixel range.
		bar.scrollValue = 0.5f;
		Assert.Equal(350f, list.CurrentScrollPosition);
		// Pressing and releasing the bar reports false and then true through OnScrollStartAndStop.
		UICamera.Press(bar.gameObject, new Vector2(480, 320));
		UICamera.Release(new Vector2(480, 320));
		Assert.Equal(new[] { false, true }, stops);
		// Page mode snaps 350 to the page edge at 400.
		Host.Frame(60);
		Assert.Equal(400f, list.CurrentScrollPosition);
		// Index 7 puts the scroll at 700, the end of the range, so the bar reads 1; this set
		// raises no further start or stop reports.
		list.SetFirstIndex(7, false);
		Assert.Equal(1f, bar.scrollValue);
		Assert.Equal(new[] { false, true }, stops);
		// A short drag back flips to the previous page.
		UICamera.Press(items[2], new Vector2(480, 320));
		UICamera.Drag(new Vector2(490, 320));
		UICamera.Drag(new Vector2(570, 320));
		Assert.Equal(611f, list.CurrentScrollPosition, 2);
		UICamera.Release(new Vector2(570, 320));
		Host.Frame(60);
		Assert.Equal(600f, list.CurrentScrollPosition);
		Assert.Equal(6, pages[pages.Count - 1]);
	}

	[Fact]
	public void DynamicSpriteDrawsItsAnimatedAtlasRect()
	{
		var atlas = Atlas("s");
		var panel = Panel();
		Go("no atlas", panel.gameObject).AddComponent<UIDynamicSprite>();	// has no material: not drawn
		var go = Go("sprite", panel.gameObject);
		go.transform.localScale = new Vector3(16, 8, 1);
		var spr = go.AddComponent<UIDynamicSprite>();
		spr.atlas = atlas;
		spr.spriteName = "s";
		// The 8 in yMax grows the sampled area from 8 to 16 pixels tall, so v runs from 1 down to
		// 0.75 (16/64), while the quad stays 16x8 from the scale, with its first corner at (8, 4).
		spr.Padding = Rect.MinMaxRect(0, 0, 0, 8);
		var anim = go.AddComponent<UIDynamicSpriteUVAnimation>();
		Host.Frame();
		var g = spr.geometry;
		Assert.Equal(new Vector2(0.25f, 1f), g.uvs[0]);
		Assert.Equal(new Vector2(0f, 0.75f), g.uvs[2]);
		Assert.Equal(new Vector3(8, 4, 0), g.rtpVerts[0]);
		// Moving the rect one sprite width to the right shifts u by 16/64 = 0.25 on the next
		// frame; the padding still applies.
		anim.OffsetRect = new Rect(16, 0, 16, 8);
		Host.Frame();
		Assert.Equal(new Vector2(0.5f, 1f), g.uvs[0]);
		Assert.Equal(new Vector2(0.25f, 0.75f), g.uvs[2]);
	}

	[Fact]
	public void DynamicSpriteRectRulesAndPixelPlacement()
	{
		var spr = Go("sprite").AddComponent<UIDynamicSprite>();
		spr.atlas = Atlas("s", "t");
		spr.spriteName = "s";
		// OffsetRect starts as the sprite's pixel rect; setting UV in fractions of the 64-pixel
		// texture converts back to pixels, 0.25 × 64 = 16.
		Assert.Equal(new Rect(0, 0, 16, 8), spr.OffsetRect);
		spr.UV = new Rect(0.25f, 0.5f, 0.25f, 0.25f);
		Assert.Equal(new Rect(16, 16, 16, 16), spr.OffsetRect);
		// In advanced mode, changing spriteName keeps the current rect until ResetUV copies sprite
		// t's rect, at x 16.
		spr.IsAdvanced = true;
		spr.spriteName = "t";
		Assert.Equal(new Rect(16, 16, 16, 16), spr.OffsetRect);
		spr.ResetUV();
		Assert.Equal(new Rect(16, 0, 16, 8), spr.OffsetRect);
		// MakePixelPerfect sets the scale to the 15x8 rect with z 1 and snaps the position: with
		// the odd width x 3.2 ends at 3.5, with the even height y 4.7 ends at 5, and z goes to 0.
		spr.OffsetRect = new Rect(0, 0, 15, 8);
		spr.transform.localPosition = new Vector3(3.2f, 4.7f, 0.4f);
		spr.MakePixelPerfect();
		Assert.Equal(new Vector3(15, 8, 1), spr.transform.localScale);
		Assert.Equal(new Vector3(3.5f, 5f, 0f), spr.transform.localPosition);
	}

	[Fact]
	public void SpriteColorReachesItsWidgetsAndReadsBackTheirChanges()
	{
		var atlas = Atlas("s");
		var panel = Panel();
		var a = Go("a", panel.gameObject).AddComponent<UISprite>();
		a.atlas = atlas;
		a.spriteName = "s";
		var extra = Go("b", panel.gameObject).AddComponent<UISprite>();
		var sc = a.gameObject.AddComponent<UISpriteColor>();
		// The extra widget is colored together with the sprite on the same object.
		sc.AdditionalWidgets = new UIWidget[] { extra };
		Host.Frame();
		sc.Color = Color.red;
		// Two frames are run before the checks, which also cover the vertex colors in a's
		// geometry.
		Host.Frame(2);
		Assert.Equal(Color.red, a.color);
		Assert.Equal(Color.red, extra.color);
		Assert.Equal((Color32)Color.red, a.geometry.cols[0]);
		// A color set on the widget itself is read back into sc.Color and passed on to the extra
		// widget on the next frame.
		a.color = Color.blue;
		Host.Frame();
		Assert.Equal(Color.blue, sc.Color);
		Assert.Equal(Color.blue, extra.color);
		// Alpha-only with ForceAlpha 0.5 keeps blue's RGB and changes only the alpha.
		sc.IsAlphaOnly = true;
		sc.ForceAlpha = 0.5f;
		Host.Frame();
		Assert.Equal(new Color(0, 0, 1, 0.5f), a.color);
	}

	[Fact]
	public void SpriteColorGroupSkipsIgnoresAndOnlyLowersAlphaWhenHiding()
	{
		var root = Go("root");
		var w1 = Go("1", root).AddComponent<UISprite>();
		var w2 = Go("2", root).AddComponent<UISprite>();
		var ignored = Go("3", root).AddComponent<UISprite>();
		var group = root.AddComponent<UISpriteColorGroup>();
		// The ignored widget keeps its default white while the others turn green.
		group.Ignores = new UIWidget[] { ignored };
		Host.Frame();
		group.Color = Color.green;
		Host.Frame();
		Assert.Equal(Color.green, w1.color);
		Assert.Equal(Color.green, w2.color);
		Assert.Equal(Color.white, ignored.color);
		// With AlphaHideAnim set, the group color's black RGB is not applied and alpha only goes
		// down: w1 falls from 1 to 0.5, while w2 keeps its lower 0.2.
		group.AlphaHideAnim = true;
		w2.alpha = 0.2f;
		group.Color = new Color(0, 0, 0, 0.5f);
		Host.Frame();
		Assert.Equal(new Color(0, 1, 0, 0.5f), w1.color);
		Assert.Equal(new Color(0, 1, 0, 0.2f), w2.color);
	}
	// A gauge built the way a prefab is instantiated: fields set while inactive, then Awake.
	static UIFrameAnimationGauge Gauge(out UIDynamicSprite bar, out UIDynamicSprite deco, out GameObject tail)
	{
		var atlas = Atlas("f0", "f1");
		var panel = Panel().gameObject;
		bar = Go("bar", panel).AddComponent<UIDynamicSprite>();
		bar.atlas = atlas;
		bar.spriteName = "f0";
		bar.transform.localPosition = new Vector3(10, 0, 0);
		deco = Go("deco", panel).AddComponent<UIDynamicSprite>();
		deco.atlas = atlas;
		deco.spriteName = "f0";
		tail = Go("tail", panel);
		tail.AddComponent<UISprite>();
		var go = Go("gauge", panel);
		// Unity runs Awake for a component added to an inactive object only when the object is
		// activated, so every field below is in place when Awake runs at SetActive(true).
		go.SetActive(false);
		var gauge = go.AddComponent<UIFrameAnimationGauge>();
		gauge.Sprite = bar;
		gauge.Decoration = deco;
		gauge.DecorationPaddingStart = 2;
		gauge.DecorationPaddingLast = 3;
		gauge.Tail = new UICache(tail);
		gauge.FramePrefex = "f";
		gauge.FrameNames = new[] { "0", "1" };
		go.SetActive(true);
		return gauge;
	}

	[Fact]
	public void GaugeWidthFollowsItsValueWithTailDecorationAndFrames()
	{
		UIDynamicSprite bar, deco;
		GameObject tail;
		var gauge = Gauge(out bar, out deco, out tail);
		gauge.IsNameChange = true;
		Assert.Equal(16f, gauge.WidthFull);
		Assert.False(tail.activeSelf);
		// At full width the decoration is 16 + 2 + 3 = 21 wide and the tail is hidden.
		Assert.Equal(21f, deco.transform.localScale.x);
		gauge.Value = 0.5f;
		// Play(0) and then Animate step the gauge to frame 1. With IsNameChange set, the bar
		// switches to f1 and is cropped to half of 16 pixels: rect x 16 width 8, so u reaches (16
		// + 8)/64 = 0.375. The tail goes to bar x 10 + 8 = 18, and the decoration is 8 + 2 = 10,
		// without the last padding.
		gauge.Play(0);
		Host.Frame();
		gauge.Animate();
		Host.Frame();
		Assert.Equal(1, gauge.CurrentIndex);
		Assert.Equal("f1", bar.spriteName);
		Assert.Equal(new Rect(16, 0, 8, 8), bar.OffsetRect);
		Assert.Equal(new Vector2(0.375f, 1f), bar.geometry.uvs[0]);
		Assert.Equal(8f, bar.transform.localScale.x);
		Assert.True(tail.activeSelf);
		Assert.Equal(18f, tail.transform.localPosition.x);
		Assert.Equal(10f, deco.transform.localScale.x);
		// At zero both the tail and the decoration are switched off at once, without waiting for a
		// frame.
		gauge.Value = 0f;
		Assert.False(tail.activeSelf);
		Assert.False(deco.gameObject.activeSelf);
	}

	[Fact]
	public void GaugeClampsItsValueAndLoopsItsFrames()
	{
		UIDynamicSprite bar, deco;
		GameObject tail;
		var gauge = Gauge(out bar, out deco, out tail);
		// Values above 1 are clamped to 1; NaN gives width 0; a width of 4 out of 16 reads back as
		// 0.25.
		gauge.Value = 1.5f;
		Assert.Equal(1f, gauge.Value);
		gauge.Value = float.NaN;
		Assert.Equal(0f, gauge.Width);
		gauge.Width = 4f;
		Assert.Equal(0.25f, gauge.Value);
		gauge.SetFrame(1, false);
		Assert.Same(bar.atlas.spriteList[1], bar.sprite);
		// Playing from the last frame, Animate loops back to frame 0, and the 4-pixel crop set
		// through Width stays.
		gauge.Play(1);
		Host.Frame();
		gauge.Animate();
		Assert.Equal(0, gauge.CurrentIndex);
		Assert.Equal(new Rect(0, 0, 4, 8), bar.OffsetRect);
	}

	// count digits 10 wide, "0" (the ones) on the right, as a prefab lays them out.
	static N Digits<N, W>(int count, out GameObject[] d) where N : UINumber where W : UIWidget
	{
		var go = Go("number");
		d = new GameObject[count];
		for (int i = 0; i < count; ++i)
		{
			d[i] = Go(i.ToString(), go);
			d[i].AddComponent<W>();
			// Digit i sits at x 10(count − 1 − i), so d[0] is the rightmost and holds the ones.
			d[i].transform.localPosition = new Vector3(10 * (count - 1 - i), 0, 0);
			d[i].transform.localScale = new Vector3(10, 10, 1);
		}
		var n = go.AddComponent<N>();
		// Empty comma and sign lists, so only the digits are laid out unless a test adds a sign.
		n.Commas = new UICache[0];
		n.Signs = new UICache[0];
		return n;
	}

	/// <summary>
	/// Shows an inactive digit as "-" and an active one as its sprite name.
	/// </summary>
	static string[] Names(GameObject[] d) { return Array.ConvertAll(d, g => g.activeSelf ? g.GetComponent<UISprite>().spriteName : "-"); }

	[Fact]
	public void NumberShowsItsDigitsPlacedByPivot()
	{
		GameObject[] d;
		var n = Digits<UINumber, UISprite>(3, out d);
		n.NumberSpriteNamePrefix = "n";
		// With the Center pivot, the digits shown are centered on the block's middle at x 10: one
		// digit sits at 10, and two sit at 15 and 5.
		n.InitValue = 7;
		n.Pivot = UINumber.PivotType.Center;
		Host.Frame();
		Assert.Equal(new[] { "n7", "-", "-" }, Names(d));
		Assert.Equal(10f, d[0].transform.localPosition.x);
		n.Value = 42;
		Assert.Equal(new[] { "n2", "n4", "-" }, Names(d));
		Assert.Equal(15f, d[0].transform.localPosition.x);
		Assert.Equal(5f, d[1].transform.localPosition.x);
	}

	[Fact]
	public void NumberFillsZerosOverflowsToNinesAndPlacesItsSign()
	{
		GameObject[] d;
		var n = Digits<UINumber, UISprite>(3, out d);
		var sign = Go("minus").AddComponent<UISprite>();
		n.Signs = new[] { new UICache(sign.gameObject) };
		n.SelectedSign = 0;
		// FillZero 3 pads 7 to 007; the sign is placed at −5, half a digit to the left of the
		// leftmost digit at 0.
		n.FillZero = 3;
		n.InitValue = 7;
		Host.Frame();
		Assert.Equal(new[] { "7", "0", "0" }, Names(d));
		Assert.Equal(-5f, sign.transform.localPosition.x);
		n.FillZero = 0;
		// 5000 does not fit in three digits, so the value clamps to 999.
		n.Value = 5000;
		Assert.Equal(new[] { "9", "9", "9" }, Names(d));
		Assert.Equal(999u, n.Value);
		Assert.Equal(7u, UINumber.CalcDigitCount(9999999));
		var t = Digits<UINumberTexture, UITexture>(2, out d);
		var cache = new System.Collections.Generic.FastArray<Texture2D>(10);
		for (int i = 0; i < 10; ++i) cache.Add(new Texture2D(8, 8));
		// Digit n takes texture cache[n], so 31 puts cache[1] on the ones digit and cache[3] on
		// the tens digit.
		t.SetCache(cache);
		t.InitValue = 31;
		Host.Frame();
		Assert.Same(cache[1], d[0].GetComponent<UITexture>().mainTexture);
		Assert.Same(cache[3], d[1].GetComponent<UITexture>().mainTexture);
	}
	// A group under the panel holding one 20x20 sprite at x.
	static GameObject Group(UIPanel panel, float x)
	{
		var go = Go("group", panel.gameObject);
		var w = Go("w", go).AddComponent<UISprite>();
		w.transform.localPosition = new Vector3(x, 0, 0);
		w.transform.localScale = new Vector3(20, 20, 1);
		return go;
	}

	[Fact]
	public void RectCullingSwitchesOffGroupsOutsideTheClip()
	{
		var panel = Panel();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		panel.clipRange = new Vector4(0, 0, 100, 100);
		// The clip covers −50 to 50, so the sprite at 0 is visible and the one at 200 is not.
		GameObject near = Group(panel, 0), far = Group(panel, 200);
		var culling = panel.gameObject.AddComponent<UIRectCulling>();
		culling.Panel = panel;
		culling.Add(near);
		culling.Add(far);
		Host.Frame();
		Assert.True(near.activeSelf);
		Assert.False(far.activeSelf);
		// Moving the panel by −200 shifts the clip to center on 200, which swaps which group is
		// active.
		SpringPanel.Begin(panel.gameObject, new Vector3(-200, 0, 0), 10f, true);
		Host.Frame(60);
		Assert.False(near.activeSelf);
		Assert.True(far.activeSelf);
	}

	[Fact]
	public void RectCullingUsesScreenOrPaddedClipAndFollowsDynamicLayout()
	{
		var panel = Panel();
		panel.clipping = UIDrawCall.Clipping.SoftClip;
		panel.clipRange = new Vector4(0, 0, 100, 0);
		GameObject g = Group(panel, 400), h = Group(panel, 500);
		var culling = panel.gameObject.AddComponent<UIRectCulling>();
		culling.Panel = panel;
		culling.Add(g);
		// The object switched on and off here is the sprite under h, not group h.
		culling.AddParents(h.transform.GetChild(0).gameObject);
		Host.Frame();
		Assert.False(g.activeSelf);
		// A padding of 700 widens the checked area enough to reach the sprite at 400.
		culling.Padding = new Vector2(700, 0);
		Host.Frame();
		Assert.True(g.activeSelf);
		// With clipping off, g at 400 counts as visible, while h's sprite at 500 is switched off.
		panel.clipping = UIDrawCall.Clipping.None;
		culling.Padding = Vector2.zero;
		Host.Frame();
		Assert.True(g.activeSelf);
		Assert.False(h.transform.GetChild(0).gameObject.activeSelf);
		// Moving the culled sprite into view does not switch it back on until IsDynamicLayout is
		// set.
		h.transform.GetChild(0).localPosition = new Vector3(0, 0, 0);
		Host.Frame();
		Assert.False(h.transform.GetChild(0).gameObject.activeSelf);
		culling.IsDynamicLayout = true;
		Host.Frame();
		Assert.True(h.transform.GetChild(0).gameObject.activeSelf);
	}
}
