/*
 * Scrolls a horizontal list that reuses a fixed set of child GameObjects under
 * BasePositionTransfrom as a moving window over ItemCount data entries. It can clamp at the ends
 * (Limit), overshoot and spring back (LimitSpring) or wrap around (Circular). Press and drag
 * messages, the optional UIScrollBar, the spring and the release momentum all end in SetScroll.
 * SetScroll bounds the position, reassigns data indexes to the reused items, lays them out along
 * local x and fires the update callbacks. Start must run SetupListAlgorithm before SetItemCount
 * can work. Each callback reuses one parameter object, so its fields are overwritten on every
 * call.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
[AddComponentMenu("NGUI/Interaction/Drag Circular Panel")]
public class UIDraggableCircularPanel : IgnoreTimeScale
{
    /// <summary>
    /// Parent of the reused item objects. Its child count fixes how many items are built, and drag
    /// offsets are converted into its local space.
    /// </summary>
    public Transform BasePositionTransfrom;

    /// <summary>
    /// Any value other than -1 makes Start call SetItemCount with it.
    /// </summary>
    public int testItemCount = -1;
    /// <summary>
    /// ViewSize and ItemSize share units along local x. ItemSize is a divisor throughout, including
    /// the integer division that picks the first index, so it must not be zero.
    /// </summary>
    public int ViewSize = 1;
    public int ItemSize = 1;
    public LIST_ALGORITHM ListAlgorithm = LIST_ALGORITHM.Limit;
    public float SpringSpeed = 15.0f;
    /// <summary>
    /// Shifts the index that listeners see: offsetIndex = index - ItemOffsetCount.
    /// </summary>
    public int ItemOffsetCount = 0;

    /// <summary>
    /// The Old* values hold what was last reported, so UpdateItemFinally fires each callback only
    /// when its value has changed.
    /// </summary>
    protected float OldScrollPosition;
    protected int OldFirstIndex;
    protected int OldNextFirstIndex;
    protected int OldPageIndex;

    /// <summary>
    /// When set, this panel is used instead of a UIPanel on this object.
    /// </summary>
    public UIPanel ExternalPanel;
    public OnEventUpdateCurrentIndexCallback OnEventUpdateCurrentIndex;
    public OnEventUpdateNextIndexCallback OnEventUpdateNextIndex;
    public OnEventUpdatePageCallback OnEventUpdatePage;
    public OnEventUpdateDataCallback OnEventUpdateData;
    /// <summary>
    /// Shares the data callback type; it fires for an item that has become inactive, and for every
    /// active item on destroy.
    /// </summary>
    public OnEventUpdateDataCallback OnEventReleaseData;
    public OnEventUpdateScrollCallback OnEventUpdateScroll;

    /// <summary>
    /// Created once in SetupListAlgorithm and refilled before every call.
    /// </summary>
    protected OnEventUpdateCurrentIndexParam OnEventUpdateCurrentIndexParamCache;
    protected OnEventUpdateNextIndexParam OnEventUpdateNextIndexParamCache;
    protected OnEventUpdatePageParam OnEventUpdatePageParamCache;
    protected OnEventUpdateDataParam OnEventUpdateDataParamCache;
    protected OnEventUpdateScrollParam OnEventUpdateScrollParamCache;
    /// <summary>
    /// Pairs an item with the index it held before UpdateItemIndexes reassigned it, so
    /// UpdateItemFinally can tell whether the item's content changed.
    /// </summary>
    protected class ChangeBuffer
    {
        public int oldIndex = 0;
        public Item target = null;

        public ChangeBuffer()
        {
        }
        /// <summary>
        /// True when the item is active and its index changed, or when force is set. target must
        /// already be assigned.
        /// </summary>
        public bool isReallyChanged(bool force)
        {
            bool changed = force || oldIndex != target.index;
            bool active = target.go && target.go.activeSelf;
            return active && changed;
        }
        /// <summary>
        /// The inactive counterpart of isReallyChanged. It selects items that should receive the
        /// release callback.
        /// </summary>
        public bool isInvalidNow(bool force)
        {
            bool changed = force || oldIndex != target.index;
            bool inactive = target.go && !target.go.activeSelf;
            return inactive && changed;
        }
        /// <summary>
        /// idx is ignored; the signature only matches what Fill expects.
        /// </summary>
        public static ChangeBuffer Allocate(int idx)
        {
            return new ChangeBuffer();
        }
    }
    /// <summary>
    /// Holds one buffer per child. Its Count is nonzero only between UpdateItemIndexes and the end
    /// of UpdateItemFinally. When UpdateItemIndexes returns early, Count stays zero and no item
    /// events fire.
    /// </summary>
    protected FixedArray<ChangeBuffer> ChangeBuffers;

    private void Awake()
    {
    }

    private void Start()
    {
        // List setup runs first because it builds Items and Panel, and the scrollbar setup reads
        // IsScrollEnabled, which SetItemCount sets.
        SetupListAlgorithm();
        SetupDragAlgorithm();
        SetupScrollBarAlgorithm();
    }

    private void LateUpdate()
    {
        // In edit mode no scrolling or fading runs.
        if (!Application.isPlaying)
        {
            return;
        }
        float deltaTime = UpdateRealTimeDelta();
        // Spring, then momentum, then scrollbar alpha; the first two both move the list through
        // SetScroll.
        UpdateListAlgorithm(deltaTime);
        UpdateDragAlgorithm(deltaTime);
        UpdateScrollBarAlgorithm(deltaTime);
    }

    /// <summary>
    /// Rounds to one decimal, then floors. Example: 2.96 gives 30.1, floored to 30, giving 3.0 and
    /// so 3. 2.94 gives 2.9 and so 2. Values within 0.05 below an integer snap up to it.
    /// </summary>
    public static int FloatToInt(float val)
    {
        return Mathf.FloorToInt(Mathf.Floor(val * 10.0f + 0.5f) / 10.0f);
    }
    public float ViewSizeHalf { get; protected set; }
    public float ItemSizeHalf { get; protected set; }

    /// <summary>
    /// A reused view slot. index is the data index it shows, offsetIndex is the index passed to
    /// listeners, position is its local x, and originalControlArrayIndex is its child order at
    /// build time. Nothing in this class rewrites originalControlArrayIndex.
    /// </summary>
    public class Item
    {
        public GameObject go;
        public int index;
        public int offsetIndex;
        public float position;
        public int originalControlArrayIndex;

        public Item(GameObject go, int index, int offsetIdx)
        {
            this.go = go;
            this.index = originalControlArrayIndex = index;
            this.offsetIndex = offsetIdx;
            // Stays -1 until UpdateItemPositions runs.
            this.position = -1;
        }
    }
    /// <summary>
    /// After UpdateItemIndexes this is in on-screen order: entry i is slot i and holds data index
    /// CurrentFirstIndex + i, wrapped or clamped by CalcIndex.
    /// </summary>
    public FixedArray<Item> Items { get; protected set; }
    public float CurrentScrollPosition { get; protected set; }
    public int CurrentFirstIndex { get; protected set; }
    public int CurrentViewItemCount { get; protected set; }
    /// <summary>
    /// Goes through CalcIndex, so it is clamped in Limit mode and wrapped in Circular mode.
    /// </summary>
    public int CurrentEndIndex { get { return CalcIndex(CurrentFirstIndex + CurrentViewItemCount); } }
    public int NextFirstIndex { get; protected set; }
    public int PageIndex { get; protected set; }
    public bool Contains(int idx)
    {
        return -1 < idx && idx < ItemCount;
    }
    public bool ContainsCurrentView(int idx)
    {
        return CurrentFirstIndex <= idx && idx < CurrentEndIndex;
    }
    /// <summary>
    /// Maps a data index to its slot by subtraction. Example: with first index 5, index 7 gives
    /// slot 2. Results outside the item count give -1.
    /// </summary>
    public int ToControlIndex(int idx)
    {
        int r = idx - CurrentFirstIndex;
        if (-1 >= r || Items.Count <= r)
        {
            r = -1;
        }
        return r;
    }
    public float NormalizedPos
    {
        get
        {
            return CurrentScrollPosition / MaximumScrollBounds;
        }
        set
        {
            // Wraps the value into range. Example: -0.25 becomes 0.75 and 1.25 becomes 0.25. The
            // scroll is then set without forcing.
            float result = 0 > value ? value % 1.0f + 1.0f : 1 < value ? value % 1.0f : value;
            SetScroll(result * MaximumScrollBounds, false);
        }
    }
    public int ItemCount { get; protected set; }
    public float MaximumScrollBounds { get; protected set; }
    public bool IsScrollEnabled
    {
        get
        {
            // False when the items fit inside the view, since SetItemCount then sets the bounds to
            // 0.
            return 0 < MaximumScrollBounds;
        }
    }
    public UIPanel Panel { get; protected set; }
    /// <summary>
    /// float.MaxValue means no spring is active.
    /// </summary>
    public float SpringTargetPosition { get; protected set; }
    public void ResetSize()
    {
        ViewSizeHalf = ViewSize * 0.5f;
        ItemSizeHalf = ItemSize * 0.5f;
    }
    /// <summary>
    /// Compares child names as integers. Only children whose names already parsed are passed in.
    /// </summary>
    private static int NameSort(GameObject l, GameObject r)
    {
        int li = int.Parse(l.name);
        int ri = int.Parse(r.name);
        return li > ri ? 1 : li < ri ? -1 : 0;
    }
    /// <summary>
    /// Builds one Item per child and renames each to its slot number. The runtime branch orders
    /// children by their numeric names. The other branch uses hierarchy order.
    /// </summary>
    public void BuildItems(bool runtime)
    {
        int size = BasePositionTransfrom.childCount;
        // アイテムの子供に対するソートが不安定。
        // 手動で取得してソートを行うように変更。
        if (runtime)
        {
            FastArray<GameObject> sortedChildren = new FastArray<GameObject>(size);
            int c;
            for (int i = 0; i < size; ++i)
            {
                GameObject go = BasePositionTransfrom.GetChild(i).gameObject;
                if (go && int.TryParse(go.name, out c))
                    sortedChildren.Add(go);
            }
            sortedChildren.Sort(NameSort);
            Items = new FixedArray<Item>(size, size);
            for (int i = 0; i < size; ++i)
            {
                GameObject go = sortedChildren[i];
                if (go)
                    go.name = i.ToString();
                // While ItemCount is still 0, CalcIndex returns 0, so in Circular mode every
                // offset starts at 0 until UpdateItemIndexes recomputes it.
                int offsetIdx = Value2Offset(i);
                if (ListAlgorithm == LIST_ALGORITHM.Circular)
                    offsetIdx = CalcIndex(offsetIdx);
                Items[i] = new Item(go, i, offsetIdx);
            }
            sortedChildren.Clear();
        }
        else
        {
            Items = new FixedArray<Item>(size, size);
            for (int i = 0; i < size; ++i)
            {
                GameObject go = BasePositionTransfrom.GetChild(i).gameObject;
                go.name = i.ToString();
                int offsetIdx = Value2Offset(i);
                if (ListAlgorithm == LIST_ALGORITHM.Circular)
                    offsetIdx = CalcIndex(offsetIdx);
                Items[i] = new Item(go, i, offsetIdx);
            }
        }
        UpdateItemPositions();
        UpdateItemTransforms();
    }

    protected void SetupListAlgorithm()
    {
        // Number of slots needed to cover the view, rounded up. Example: ViewSize 500 and ItemSize
        // 120 give 4.17, so 5.
        CurrentViewItemCount = (int)Mathf.Ceil((float)ViewSize / ItemSize);
        ResetSize();

        OldScrollPosition = CurrentScrollPosition = 0;
        // Starting at -1 means the first computed index always differs from it.
        OldFirstIndex = CurrentFirstIndex = -1;
        SpringTargetPosition = float.MaxValue;

        BuildItems(true);

        {
            int size = BasePositionTransfrom.childCount;
            // One buffer is created per child. The count then drops to zero. UpdateItemIndexes
            // later resizes to Items.Count and writes into these buffers, so one must exist for
            // every child.
            ChangeBuffers = new FixedArray<ChangeBuffer>(size, size);
            ChangeBuffers.Fill(0, size, ChangeBuffer.Allocate);
            ChangeBuffers.Resize(0);
        }

        if (ExternalPanel)
            Panel = ExternalPanel;
        else
            Panel = GetComponent<UIPanel>();

        OnEventUpdateCurrentIndexParamCache = new OnEventUpdateCurrentIndexParam(this);
        OnEventUpdateNextIndexParamCache = new OnEventUpdateNextIndexParam(this);
        OnEventUpdatePageParamCache = new OnEventUpdatePageParam(this);
        OnEventUpdateDataParamCache = new OnEventUpdateDataParam(this);
        OnEventUpdateScrollParamCache = new OnEventUpdateScrollParam(this);

        Trans = GetComponent<Transform>();

        if (-1 != testItemCount)
            SetItemCount(testItemCount, 0, true);
    }

    protected void UpdateListAlgorithm(float delta)
    {
        // The spring waits while the list is held and acts only after release.
        if (float.MaxValue != SpringTargetPosition && !IsPressed)
        {
            float dist = SpringTargetPosition - CurrentScrollPosition;
            // Moves a fraction of the remaining gap each frame. Example: gap 20, delta 0.016 and
            // speed 15 give s 0.24, a step of 4.8. Later steps shrink with the gap.
            float s = Mathf.Clamp(delta * SpringSpeed, 0.0f, 1.0f);
            float dp = Mathf.Lerp(0.0f, dist, s);
            float dx = CurrentScrollPosition + dp;
            // Once a step is tiny, the position jumps to the target, is rounded, and the spring
            // ends.
            bool floor = Mathf.Abs(dp) <= 0.001f;

            if (floor)
            {
                dx = SpringTargetPosition;
                dx = FloatToInt(dx);
                SpringTargetPosition = float.MaxValue;
            }

            SetScroll(dx, false);
        }
    }

    public float CalcMaximumScrollBounds(int count)
    {
        // Example: ItemSize 120, 10 items and 5 visible slots give 600.
        return ItemSize * (count - CurrentViewItemCount);
    }

    public void SetItemCount(int count, float scrollPosition, bool forceUpdate)
    {
        ItemCount = count;
        MaximumScrollBounds = CalcMaximumScrollBounds(count);
        // Fewer items than slots gives a negative value, which is clamped to 0 so scrolling is
        // disabled.
        if (0 > MaximumScrollBounds)
        {
            MaximumScrollBounds = 0;
        }
        else
        {
            switch (ListAlgorithm)
            {
                case LIST_ALGORITHM.Limit:
                case LIST_ALGORITHM.LimitSpring:
                    // The last slot can extend past the view, so the bound grows to put the last
                    // item flush with the view's end. Example: 5 slots of 120 is 600, over a view
                    // of 500, so 600 + 100 = 700 = 10 * 120 - 500.
                    float viewItemsSize = CurrentViewItemCount * ItemSize;
                    if (viewItemsSize > ViewSize)
                    {
                        MaximumScrollBounds += viewItemsSize - ViewSize;
                    }
                    break;
            }
        }

        // アクティブ更新
        if (0 < ItemCount)
        {
            // 最初のインデックスを更新
            OldPageIndex
                = PageIndex
                    = OldNextFirstIndex
                        = NextFirstIndex
                            = -1; // 強制最新
            // The reset Old* values above make the index and page callbacks fire after this
            // update.
            SetScroll(scrollPosition, forceUpdate);
        }
        else
        {
            // With no items, every object is hidden without any release callback.
            for (int i = 0, size = Items.Count; i < size; ++i)
            {
                Item item = Items[i];
                if (item.go) item.go.SetActive(false);
            }
        }
    }

    public void Refresh()
    {
        // Forcing re-sends data for every active item and also stops any momentum animation.
        SetScroll(CurrentScrollPosition, true);
    }

    /// <summary>
    /// Bounds or wraps and stores the position only. Items, transforms and callbacks are not
    /// updated. In LimitSpring mode the spring target can still be set.
    /// </summary>
    public void SetScrollWithoutUpdate(float pos)
    {
        if (0 == ItemCount) return;
        if (pos == CurrentScrollPosition) return;

        // 座標計算
        pos = CalcScrollBounds(pos);
        CurrentScrollPosition = pos;
    }

    /// <summary>
    /// The single path that moves the list. Indexes are reassigned before positions are laid out,
    /// because layout follows slot order. Callbacks fire only after transforms are set.
    /// </summary>
    public void SetScroll(float pos, bool force)
    {
        // グリッドが存在しないなら更新せず帰る。
        if (0 == ItemCount) return;

        // 更新確認用。
        if (pos == CurrentScrollPosition && !force) return;

        // 座標計算
        pos = CalcScrollBounds(pos);
        CurrentScrollPosition = pos;

        // アクティブ更新
        UpdateItemIndexes(force);
        UpdateItemPositions();
        UpdateItemTransforms();
        UpdateItemFinally(force);

        // スクロールバー更新
        UpdateScrollbars();

        // 強制更新時は余計なアニメーションを消して。
        if (true == force)
        {
            StopDragAnimation();
        }
    }

    public void SetAnimateScroll(float pos)
    {
        // The forced refresh clears any running momentum. The remaining distance then becomes new
        // momentum for UpdateDragAlgorithm to play out. Example: current 100 and target 460 give
        // momentum 360.
        SetScroll(CurrentScrollPosition, true);

        DragMomentum = pos - CurrentScrollPosition;
        PlayDragAnimation();
    }

    protected virtual void UpdateItemIndexes(bool force)
    {
        // 先頭アイテムのインデックス(int)。
        int idx = CalcIndex(FloatToInt(CurrentScrollPosition) / ItemSize);
        int df = idx - CurrentFirstIndex;
        CurrentFirstIndex = idx;

        if (0 == df && !force)
            return; // 先頭アイテムが変更されていない、かつ強制更新ではないなら何もしない。

        int size = Items.Count;
        // Working backwards through slots, each slot claims an item that already shows the index
        // it needs and removes it from Items. Each claim removes one item and fills one buffer, so
        // the leftover items always equal the empty buffers.
        ChangeBuffers.Resize(size);
        // よくないアルゴリズム！
        for (int c = ChangeBuffers.Count - 1; -1 < c; --c)
        {
            ChangeBuffer buf = ChangeBuffers[c];
            buf.target = null;
            int newIdx = CalcIndex(idx + c);
            for (int p = Items.Count - 1; -1 < p; --p)
            {
                if (Items[p].index == newIdx)
                {
                    buf.target = Items[p];
                    buf.oldIndex = buf.target.index;
                    Items.RemoveAt(p);
                    break;
                }
            }
        }
        // Leftover items, taken from the end of what remains, fill the unclaimed slots and are
        // renamed to their new index. oldIndex keeps their previous index so the change is
        // detected.
        int q = Items.Count - 1;
        for (int c = ChangeBuffers.Count - 1; -1 < c; --c)
        {
            ChangeBuffer buf = ChangeBuffers[c];
            if (null == buf.target)
            {
                buf.target = Items[q--];
                buf.oldIndex = buf.target.index;
                buf.target.index = CalcIndex(idx + c);
                if (buf.target.go)
                    buf.target.go.name = buf.target.index.ToString();
            }
        }
        Items.Clear();

        for (int c = 0, counter = size; c < counter; ++c)
        {
            Item item = ChangeBuffers[c].target;
            GameObject go = item.go;
            // Items is rebuilt in slot order, so Items[c] and ChangeBuffers[c].target refer to the
            // same item.
            Items.Add(item); // ItemSizeHalf場合アイテムスキップがあるため後で。
            item.offsetIndex = Value2Offset(item.index);
            // In the clamped modes, a slot whose offset index falls outside 0..ItemCount-1 is
            // hidden. This includes negative indexes from overscroll in LimitSpring mode. In
            // Circular mode the offset is wrapped and the object is always shown.
            if (ListAlgorithm != LIST_ALGORITHM.Circular)
            {
                if (go)
                {
                    if (go.activeSelf)
                    {
                        if (0 > item.offsetIndex || item.offsetIndex >= ItemCount)
                        {
                            go.SetActive(false);
                        }
                    }
                    else
                    {
                        if (0 <= item.offsetIndex && item.offsetIndex < ItemCount)
                            go.SetActive(true);
                    }
                }
            }
            else
            {
                item.offsetIndex = CalcIndex(item.offsetIndex);
                if (go && !go.activeSelf)
                    go.SetActive(true);
            }
        }
    }
    protected virtual void UpdateItemPositions()
    {
        // ep is how far the first slot has scrolled past its boundary. Example: 250 % 120 = 10, so
        // slot 0 sits at -10 and slot 1 at 110. At -30 in LimitSpring mode the C# remainder is
        // -30, so slot 0 sits at 30.
        float ep = FloatToInt(CurrentScrollPosition) % ItemSize;
        for (int i = 0, e = Items.Count; i < e; ++i)
        {
            Item item = Items[i];
            item.position = ItemSize * i - ep;
        }
    }
    /// <summary>
    /// Writes only local x, rounded by FloatToInt; y and z are kept.
    /// </summary>
    protected virtual void UpdateItemTransforms()
    {
        for (int i = 0, e = Items.Count; i < e; ++i)
        {
            Item item = Items[i];
            // 移動
            if (item.go)
            {
                Vector3 vec = item.go.transform.localPosition;
                vec.x = FloatToInt(item.position);
                item.go.transform.localPosition = vec;
            }
        }
    }
    protected virtual void UpdateItemFinally(bool force)
    {
        // 次のアイテムインデックス
        CalcNextFirstIndex();
        // Each Old* value is updated whether or not a listener exists, so attaching a listener
        // later does not replay old changes.
        if (null != OnEventUpdateCurrentIndex && OldFirstIndex != CurrentFirstIndex)
        {
            OnEventUpdateCurrentIndexParamCache.currentFirstIndex = CurrentFirstIndex;
            OnEventUpdateCurrentIndex(OnEventUpdateCurrentIndexParamCache);
            OldFirstIndex = CurrentFirstIndex;
        }
        else OldFirstIndex = CurrentFirstIndex;
        if (null != OnEventUpdateNextIndex && OldNextFirstIndex != NextFirstIndex)
        {
            OnEventUpdateNextIndexParamCache.nextIndex = NextFirstIndex;
            OnEventUpdateNextIndex(OnEventUpdateNextIndexParamCache);
            OldNextFirstIndex = NextFirstIndex;
        }
        else OldNextFirstIndex = NextFirstIndex;
        // Page updates are reported only in Page drag mode.
        if (DragAlgorithm == DRAG_ALGORITHM.Page)
        {
            if (null != OnEventUpdatePage && OldPageIndex != PageIndex)
            {
                OnEventUpdatePageParamCache.pageIndex = PageIndex;
                OnEventUpdatePage(OnEventUpdatePageParamCache);
                OldPageIndex = PageIndex;
            }
            else OldPageIndex = PageIndex;
        }

        // 変更アイテム通知
        for (int c = 0, counter = ChangeBuffers.Count; c < counter; ++c)
        {
            if (ChangeBuffers[c].isReallyChanged(force))
            {
                FireSendEventUpdateData(c, true);
            }
            else if (ChangeBuffers[c].isInvalidNow(force))
            {
                FireSendEventUpdateData(c, false);
            }
        }
        if (null != OnEventUpdateScroll && OldScrollPosition != CurrentScrollPosition)
        {
            OnEventUpdateScrollParamCache.oldPosition = OldScrollPosition;
            // The listener receives the previous position; the new one is read through cp.
            OnEventUpdateScroll(OnEventUpdateScrollParamCache);
            OldScrollPosition = CurrentScrollPosition;
        }
        else OldScrollPosition = CurrentScrollPosition;

        // Emptying the buffers means an update that returns early in UpdateItemIndexes sends no
        // item events.
        ChangeBuffers.Resize(0);
    }

    private void OnDestroy()
    {
        // Unity's overloaded equality makes this true for an already destroyed component.
        if (this == null)
            return;
        if (null != Items)
        {
            for (int i = 0, size = Items.Count; i < size; ++i)
            {
                Item item = Items[i];
                // Active items get a release callback so listeners can free what they attached.
                if (null != item && item.go && item.go.activeSelf)
                    FireSendEventUpdateData(i, false);
            }
        }
        Items = null;
        if (null != ScrollBar)
        {
            ScrollBar.onChange -= OnScrollBar;
            ScrollBar.onEnd -= OnScrollBarPressEnd;
        }
    }

    public void SetFirstIndex(int idx, bool animation)
    {
        // Clamps to 0..MaximumScrollBounds in every mode, so in Circular mode this does not wrap.
        float result = CalcScrollBoundsDefault(idx * ItemSize);
        if (animation)
            SetAnimateScroll(result);
        else
            SetScroll(result, true);
    }
    public void SetCenterIndex(int cenIdx, bool animation)
    {
        // Example: index 4, ItemSize 120 and ViewSize 500 give 480 - 250 + 60 = 290. At that
        // position item 4 spans 190..310 in the view, centred on 250.
        float result = CalcScrollBoundsDefault(CalcCenterScrollPos(cenIdx));
        if (animation)
            SetAnimateScroll(result);
        else
            SetScroll(result, true);
    }
    public int CalcCenterIdxToFirstIdx(int cenIdx)
    {
        // Integer halving: with 5 slots, index 7 gives first index 5.
        return cenIdx - (CurrentViewItemCount / 2);
    }
    public float CalcCenterScrollPos(int cenIdx)
    {
        return cenIdx * ItemSize - ViewSizeHalf + ItemSizeHalf;
    }
    public float CalcScrollBoundsDefault(float pos)
    {
        float mn = 0;
        float mx = MaximumScrollBounds;
        if (pos < mn)
        {
            pos = mn;
        }
        else if (pos > mx)
        {
            pos = mx;
        }
        return pos;
    }
    public float CalcScrollBounds(float pos)
    {
        // Limit clamps. LimitSpring leaves the position unbounded but records which edge to spring
        // back to. Circular wraps over the whole list length.
        switch (ListAlgorithm)
        {
            case LIST_ALGORITHM.Limit:
                pos = CalcScrollBoundsDefault(pos);
                break;
            case LIST_ALGORITHM.LimitSpring:
                {
                    float mn = 0;
                    float mx = MaximumScrollBounds;
                    if (pos < mn)
                    {
                        SpringTargetPosition = mn;
                    }
                    else if (pos > mx)
                    {
                        SpringTargetPosition = mx;
                    }
                    else
                    {
                        SpringTargetPosition = float.MaxValue;
                    }
                    break;
                }
            case LIST_ALGORITHM.Circular:
                {
                    float mn = 0;
                    // Equals ItemCount * ItemSize when the items fill the view. Example: a length
                    // of 1200 maps -100 to 1100 and 1300 to 100.
                    float mx = MaximumScrollBounds + CurrentViewItemCount * ItemSize;
                    if (pos < mn)
                    {
                        pos = mx + (pos % mx); // マイナスだから足して減らそうの設計に
                    }
                    else if (pos > mx)
                    {
                        pos = pos % mx;
                    }
                    break;
                }
        }
        return pos;
    }

    public int CalcIndex(int idx)
    {
        if (0 == ItemCount) return 0;
        if (ListAlgorithm == LIST_ALGORITHM.Limit)
        {
            // Clamps into 0..ItemCount + ItemOffsetCount; the upper end is inclusive.
            if (0 > idx) return 0;
            if (idx >= ItemCount + ItemOffsetCount) return ItemCount + ItemOffsetCount;
            return idx;
        }
        if (ListAlgorithm == LIST_ALGORITHM.LimitSpring)
        {
            // Left unbounded, so overscroll yields negative or too large indexes, whose slots
            // UpdateItemIndexes hides.
            return idx;
        }
        if (ListAlgorithm == LIST_ALGORITHM.Circular)
        {
            if (1 == ItemCount) return 0;
            {
                // Example with 10 items: -1 gives 9, -10 gives 0 and 23 gives 3.
                if (0 > idx) return (ItemCount + (idx % ItemCount)) % ItemCount;
                if (ItemCount <= idx) return idx % ItemCount;
            }
            return idx;
        }
        return idx;
    }
    public int Value2Offset(int idx)
    {
        return idx - ItemOffsetCount;
    }

    public int Offset2Value(int offsetIdx)
    {
        return offsetIdx + ItemOffsetCount;
    }

    // 次のアイテムとして扱われるインデックスを求める。
    protected void CalcNextFirstIndex()
    {
        float fCurScrollPos = CurrentScrollPosition;
        // While the list is held and accumulation is not yet applied, the same accumulation and
        // page snapping as on release are applied, so the prediction matches where the list will
        // settle.
        float fNextScrollPos = DragMomentum;
        if (IsPressed && false == IsDragMomentumAccumApplyed)
            fNextScrollPos = CalcDragMomentumAll(fNextScrollPos);
        fNextScrollPos += fCurScrollPos;
        // Float division rounded by FloatToInt. Example: position 250 plus momentum 110 gives 3.
        int nextIndex = FloatToInt(fNextScrollPos / ItemSize);
        NextFirstIndex = CalcIndex(nextIndex);
        // The page index is computed only after release in Page mode, from momentum that release
        // has already snapped.
        if (false == IsPressed && DRAG_ALGORITHM.Page == DragAlgorithm)
        {
            fNextScrollPos = fCurScrollPos + DragMomentum;
            nextIndex = FloatToInt(fNextScrollPos / ItemSize);
            PageIndex = CalcIndex(nextIndex);
        }
    }

    // idxを画面上のインデックスとして扱い通知
    public bool SendEventUpdateData(int idx, bool isValid)
    {
        if (ContainsCurrentView(idx))
        {
            int ctrlIdx = ToControlIndex(idx);
            if (-1 != ctrlIdx)
            {
                FireSendEventUpdateData(ctrlIdx, isValid);
                return true;
            }
        }
        return false;
    }
    protected void FireSendEventUpdateData(int ctrlIdx, bool isValid)
    {
        // 存在判定
        OnEventUpdateDataCallback callback = (isValid) ? OnEventUpdateData : OnEventReleaseData;
        if (null == callback) return;
        Item item = Items[ctrlIdx];
        OnEventUpdateDataParamCache.dpo = item.go;
        OnEventUpdateDataParamCache.index = item.index;
        OnEventUpdateDataParamCache.offsetIndex = item.offsetIndex;
        OnEventUpdateDataParamCache.controlIndex = ctrlIdx;
        OnEventUpdateDataParamCache.controlOriginalArrayIndex = item.originalControlArrayIndex;
        callback(OnEventUpdateDataParamCache);
    }


    /// <summary>
    /// Blocks both Press and Drag.
    /// </summary>
    public bool IsLock { get; set; }
    public bool IsPressed { get; protected set; }
    public bool IsDragHold { get; protected set; }
    public bool IsMoving
    {
        get
        {
            return 0.0f != DragMomentum;
        }
    }
    /// <summary>
    /// -10 means no touch owns the drag. The first Drag claims it, release by the same touch frees
    /// it, and WhenDragging scrollbars show only while it is claimed.
    /// </summary>
    protected int DragId = -10;

    public enum DRAG_ALGORITHM
    {
        Momentum, // 慣性移動
        Page, // ページ
    }

    public DRAG_ALGORITHM DragAlgorithm = DRAG_ALGORITHM.Momentum;
    /// <summary>
    /// In pixels; the list does not move until the pointer has travelled this far, and that
    /// distance is then subtracted from x.
    /// </summary>
    public float DragHoldDistance = 1;
    public float DragFixedScale = 1.0f;
    public float DragMomentumAmount = 35; // 蓄積量
    public float DragMomentumAccumulateScale = 0; // 蓄積スケール。
    public float DragMomentumAccumulateAcceleration = 1; // 蓄積加速度
    public float DragMomentumTimeScale = 0.67f; // 蓄積減衰率
    public float DragMomentumUpdateStrength = 9; // 更新スピード
    public float DragMomentumUpdateSpeedMinimum = 0.55f; // 最小速度
    public float DragMomentumStopDistance = 0.5f; // 移動停止距離。
    public float PageMoveLimit = 1.0f; // 改ページのスクロール可能限界値。
    /// <summary>
    /// Remaining distance to travel after release, in list units. It is built up by Drag and
    /// consumed by UpdateDragAlgorithm.
    /// </summary>
    protected float DragMomentum = 0.0f;
    protected float DragMomentumTimeScaleCurrent = 0.0f;
    protected float DragMomentumAccum = 0.0f;
    protected float DragMomentumUpdateStart = 0.0f; // 更新開始時の蓄積量
    protected float DragMomentumUpdateSpeed = 0.0f;
    /// <summary>
    /// False from press until release has folded the accumulation into DragMomentum.
    /// </summary>
    protected bool IsDragMomentumAccumApplyed = true; // 蓄積値が簡略的な計算法によって、セットされたか。

    public bool UseDragBounds = false;
    protected Transform Trans;
    protected Plane DragPlane;
    protected Vector3 DragHitPos;

    public OnEventDragCallback OnEventDragStart;
    public OnEventDragCallback OnEventDragging;
    public OnEventDragCallback OnEventDragEnd;
    public OnEventDragCallback OnEventDragSucceed;

    protected void SetupDragAlgorithm()
    {
        // A floor above zero keeps the momentum stop test reachable.
        if (0.0001f > DragMomentumStopDistance) DragMomentumStopDistance = 0.0001f;
    }
    protected void UpdateDragAlgorithm(float delta)
    {
        if (0.0f != DragMomentum && !IsPressed)
        {
            // ドラック終了後のアニメーション
            float fDeltaPos = 0.0f;
            // Moves fraction s of the remaining momentum. Example: 300 remaining, delta 0.016 and
            // strength 9 give s 0.144, so 43.2 is moved and 256.8 remains.
            float s = Mathf.Clamp(delta * DragMomentumUpdateStrength, 0.0f, DragMomentumUpdateSpeed);
            fDeltaPos = Mathf.Lerp(0.0f, DragMomentum, s);
            DragMomentum -= fDeltaPos;
            // The speed cap eases from 1 down to DragMomentumUpdateSpeedMinimum as the remaining
            // share falls. Example: 256.8 / 300 gives about 0.935.
            DragMomentumUpdateSpeed = (0 != DragMomentumUpdateStart) ? Mathf.Lerp(DragMomentumUpdateSpeedMinimum, 1.0f, DragMomentum / DragMomentumUpdateStart) : 1.0f;

            float fUpdatePos = CurrentScrollPosition + fDeltaPos;

            {
                // Near the end the remainder is added in full and rounded, so the list stops on a
                // whole position.
                bool floor = Mathf.Abs(DragMomentum) <= DragMomentumStopDistance;
                if (floor)
                {
                    fUpdatePos += DragMomentum;
                    fUpdatePos = FloatToInt(fUpdatePos);
                    StopDragAnimation();
                }
            }
            SetScroll(fUpdatePos, false);
        }
    }

    private void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject))
        {
            Press(pressed);
        }
    }
    private void OnDrag(Vector2 delta)
    {
        // With UseDragBounds, drags count only while the panel reports a hit.
        if (enabled && NGUITools.GetActive(gameObject) && (!UseDragBounds || Panel.isHit))
        {
            Drag(delta);
        }
    }
    public void Press(bool pressed)
    {
        if (IsLock) return;

        if (!pressed && DragId == UICamera.currentTouchID)
            DragId = -10;

        if (IsPressed != pressed)
        {
            IsPressed = pressed;

            if (enabled && NGUITools.GetActive(gameObject))
            {
                if (pressed)
                {
                    if (0 < DragHoldDistance)
                    {
                        IsDragHold = true;
                    }
                    // In Page mode, pressing during an animation retargets the momentum to the
                    // nearest page. Otherwise the list stops under the finger.
                    if (DRAG_ALGORITHM.Page == DragAlgorithm)
                    {
                        DragMomentum = CalcDragPageMomentum(DragMomentum);
                    }
                    else
                    {
                        DragMomentum = 0;
                    }
                    DragMomentumTimeScaleCurrent = 1.0f;
                    if (0 != DragMomentumAccumulateScale)
                    {
                        DragMomentumAccum = 0.0f;
                    }
                    DragHitPos = UICamera.lastHit.point;
                    // Plane through this object facing its back direction. Drag casts onto it to
                    // turn screen movement into world movement.
                    DragPlane = new Plane(gameObject.transform.rotation * Vector3.back, gameObject.transform.position);
                    if (OnEventDragStart != null)
                    {
                        OnEventDragStart(this);
                    }
                    IsDragMomentumAccumApplyed = false;
                }
                else
                {
                    // Release folds accumulation and page snapping into the momentum, then starts
                    // the animation from its full value.
                    UpdateDragAccumulate();
                    DragMomentumUpdateSpeed = 1;
                    DragMomentumUpdateStart = DragMomentum;
                    IsDragMomentumAccumApplyed = true;
                    if (OnEventDragEnd != null)
                    {
                        OnEventDragEnd(this);
                    }
                    // Fires when this press got past the hold distance, or when no hold distance
                    // is set.
                    if (false == IsDragHold)
                    {
                        if (OnEventDragSucceed != null)
                        {
                            OnEventDragSucceed(this);
                        }
                    }
                }
            }
        }
    }
    public void Drag(Vector2 delta)
    {
        if (IsLock) return;
        if (!enabled || !NGUITools.GetActive(gameObject)) return;

        if (-10 == DragId)
        {
            // それまで何にも触れられていなかったらこれをいれる。
            DragId = UICamera.currentTouchID;
        }
        UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;
        Ray ray = UICamera.currentCamera.ScreenPointToRay(UICamera.currentTouch.pos);
        float dist = 0f;

        if (DragPlane.Raycast(ray, out dist))
        {
            Vector3 currentPos = ray.GetPoint(dist);
            Vector3 offset = currentPos - DragHitPos;
            // 通常ドラック方向と逆
            offset = -offset;
            if (true == IsDragHold)
            {
                float pixelsPerUnit = Screen.height >> 1;
                Vector3 pixelOffset = offset;
                pixelOffset.Scale(new Vector3(pixelsPerUnit, pixelsPerUnit, 1));
                float pixelDistance = pixelOffset.magnitude;
                if (pixelDistance < DragHoldDistance)
                {
                    return;
                }
                else
                {
                    IsDragHold = false;
                    // Only x is reduced by the hold distance. Example: 25 pixels with a hold of 10
                    // leaves 15, converted back by pixelsPerUnit.
                    offset.x = (0 < pixelOffset.x ? Mathf.Max(pixelOffset.x - DragHoldDistance, 0) : Mathf.Min(pixelOffset.x + DragHoldDistance, 0)) / pixelsPerUnit;
                }
            }
            DragHitPos = currentPos;
            if (0 != offset.x || 0 != offset.y)
                offset = BasePositionTransfrom.worldToLocalMatrix * offset;
            else return;
            float vecPos = offset.x;
            // Lerp from 0 is a plain multiply by a factor that starts at 1 and shrinks each event.
            // Example: amount 35 and offsets of 2 give 70, then (70 + 70) * 0.67 = 93.8.
            DragMomentum = Mathf.Lerp(0.0f, DragMomentum + vecPos * DragMomentumAmount, DragMomentumTimeScaleCurrent);
            DragMomentumTimeScaleCurrent *= DragMomentumTimeScale;

            if (0 != DragMomentumAccumulateScale)
            {
                DragMomentumAccum += vecPos;
            }
            float deltaRendPos = vecPos * DragFixedScale;
            float dx = CurrentScrollPosition + deltaRendPos;
            SetScroll(dx, false);

            if (null != OnEventDragging)
            {
                OnEventDragging(this);
            }
        }
    }
    protected float CalcDragMomentumAccum(float accum, float accel)
    {
        if (accum == 0.0f) return 0.0f;
        return Acceleration(accum, accel);
    }
    /// <summary>
    /// Magnitudes of 1 or less pass through unchanged; larger ones are raised to power with the
    /// sign kept. Example: 3 with power 2 gives 9, and -3 gives -9.
    /// </summary>
    protected float Acceleration(float value, float power)
    {
        if (power == 1) return value;
        float abs = Mathf.Abs(value);
        if (1.0f > abs) return value;
        float m = Mathf.Pow(abs, power);
        return 0 > value ? -m : m;
    }
    /// <summary>
    /// moveCount is in items. Its size is capped at PageMoveLimit - 0.4, and the result is rounded
    /// to the nearest item boundary. Example: position 250, ItemSize 120, limit 1 and count 2.5
    /// give 0.6, so 72, then 322, and (322 + 60) / 120 rounds to 3, giving 360.
    /// </summary>
    protected float CalcNextPagePos(float moveCount)
    {
        // Raising the limit to 1 keeps the cap at least 0.6 items.
        if (PageMoveLimit < 1.0f) PageMoveLimit = 1.0f;
        float clampedMoveCount = Mathf.Abs(moveCount) < PageMoveLimit - 0.4f ? Mathf.Abs(moveCount) : PageMoveLimit - 0.4f;
        clampedMoveCount = 0 > moveCount ? -clampedMoveCount : clampedMoveCount;
        float moveDistance = clampedMoveCount * ItemSize;
        float dx = CurrentScrollPosition + moveDistance;
        float newDx = FloatToInt((dx + ItemSizeHalf) / ItemSize) * ItemSize;
        // Wraps in Circular mode, and in LimitSpring mode may set the spring target.
        newDx = CalcScrollBounds(newDx);
        return newDx;
    }
    protected float CalcDragPageMomentum(float momentum)
    {
        return CalcNextPagePos(momentum / ItemSize) - CurrentScrollPosition;
    }
    /// <summary>
    /// When the accumulate scale is 0 the accumulation stays 0 and nothing is added.
    /// </summary>
    protected float CalcDragAccumulate(float momentum)
    {
        return momentum + CalcDragMomentumAccum(DragMomentumAccum * DragMomentumAccumulateScale, DragMomentumAccumulateAcceleration);
    }
    protected float CalcDragMomentumAll(float momentum)
    {
        momentum = CalcDragAccumulate(momentum);
        if (DRAG_ALGORITHM.Page == DragAlgorithm)
        {
            momentum = CalcDragPageMomentum(momentum);
        }
        return momentum;
    }
    public void UpdateDragAccumulate()
    {
        DragMomentum = CalcDragMomentumAll(DragMomentum);
    }
    protected void PlayDragAnimation()
    {
        // The start value is the reference for the speed easing in UpdateDragAlgorithm.
        DragMomentumUpdateStart = DragMomentum;
        DragMomentumUpdateSpeed = 1;
    }
    protected void StopDragAnimation()
    {
        DragMomentum = DragMomentumUpdateSpeed = DragMomentumUpdateStart = 0;
    }



    public enum ShowCondition
    {
        Always, // 指し示し無視
        OnlyIfNeeded, // スクロール可能
        WhenDragging, // ドラック
    }
    public ShowCondition ShowScrollBars = ShowCondition.OnlyIfNeeded;
    public UIScrollBar ScrollBar;
    public OnScrollStartAndStopCallback OnScrollStartAndStop;

    public bool IsScrollBarPress { get; protected set; }
    /// <summary>
    /// Set while UpdateScrollbars writes the bar, so OnScrollBar does not feed that value back into
    /// the list.
    /// </summary>
    protected bool IgnoreScrollBarCallbacks = false;

    protected void SetupScrollBarAlgorithm()
    {
        if (null != ScrollBar)
        {
            ScrollBar.onChange += OnScrollBar;
            ScrollBar.onEnd += OnScrollBarPressEnd;
            // Starts fully shown or hidden. Later fading is done in UpdateScrollBarAlgorithm.
            ScrollBar.alpha = (ShowCondition.Always == ShowScrollBars || IsScrollEnabled) ? 1.0f : 0.0f;
        }
    }
    protected void UpdateScrollBarAlgorithm(float delta)
    {
        if (null != ScrollBar && ShowCondition.Always != ShowScrollBars)
        {
            bool vis = IsScrollEnabled && (ShowScrollBars != ShowCondition.WhenDragging || DragId != -10);
            float alpha = ScrollBar.alpha;
            // Fades in at 6 per second, so about 1/6 s, and out at 3 per second, so about 1/3 s.
            alpha += vis ? delta * 6f : -delta * 3f;
            alpha = Mathf.Clamp01(alpha);

            if (ScrollBar.alpha != alpha)
            {
                ScrollBar.alpha = alpha;
            }
        }
    }
    protected void OnScrollBar(UIScrollBar sb)
    {
        if (IgnoreScrollBarCallbacks)
            return;

        // スクロール開始動作
        if (false == IsScrollBarPress)
        {
            IsScrollBarPress = true;
            StopDragAnimation();
            if (null != OnScrollStartAndStop)
                OnScrollStartAndStop(false);
        }

        NormalizedPos = (null != ScrollBar) ? ScrollBar.scrollValue : 0.0f;
    }
    protected void OnScrollBarPressEnd(UIScrollBar sb)
    {
        IsScrollBarPress = false;
        if (null != OnScrollStartAndStop)
            OnScrollStartAndStop(true);
        // Momentum was stopped when the bar drag began, so with none left this is the distance to
        // the nearest item boundary.
        if (DRAG_ALGORITHM.Page == DragAlgorithm)
        {
            DragMomentum = CalcDragPageMomentum(DragMomentum);
        }
        PlayDragAnimation();
    }

    public void UpdateScrollbars()
    {
        if (null == Panel) return;
        if (null != ScrollBar)
        {
            IgnoreScrollBarCallbacks = true;
            // Position 0 is written when scrolling is disabled, since NormalizedPos divides by
            // MaximumScrollBounds.
            ScrollBar.scrollValue = IsScrollEnabled ? NormalizedPos : 0.0f;
            IgnoreScrollBarCallbacks = false;
        }
    }

    /// <summary>
    /// リスト移動方法タイプ
    /// </summary>
    public enum LIST_ALGORITHM
    {
        Limit, // 最初に戻らない
        LimitSpring, // 端から帰ってくるバウンドする
        Circular, // 循環リスト式
    }

    public delegate void OnEventDragCallback(UIDraggableCircularPanel cp);
    public delegate void OnEventUpdateCurrentIndexCallback(OnEventUpdateCurrentIndexParam e);
    public delegate void OnEventUpdateNextIndexCallback(OnEventUpdateNextIndexParam e);
    public delegate void OnEventUpdatePageCallback(OnEventUpdatePageParam e);
    public delegate void OnEventUpdateDataCallback(OnEventUpdateDataParam e);
    public delegate void OnEventUpdateScrollCallback(OnEventUpdateScrollParam e);
    /// <summary>
    /// Argument true means scrolling stopped; false means it started.
    /// </summary>
    public delegate void OnScrollStartAndStopCallback(bool stop); // True is stop, false is start
    public class OnEventUpdateDataParam
    {
        public UIDraggableCircularPanel cp;
        /// <summary>
        /// The item's GameObject. index and offsetIndex are its data index before and after
        /// ItemOffsetCount, and controlIndex is its current slot in Items.
        /// </summary>
        public GameObject dpo;
        public int index;
        public int offsetIndex;
        public int controlIndex;
        public int controlOriginalArrayIndex;
        public OnEventUpdateDataParam(UIDraggableCircularPanel cp)
        {
            this.cp = cp;
        }
    }
    public class OnEventUpdateNextIndexParam
    {
        public UIDraggableCircularPanel cp;
        public int nextIndex;
        public OnEventUpdateNextIndexParam(UIDraggableCircularPanel cp)
        {
            this.cp = cp;
        }
    }
    public class OnEventUpdatePageParam
    {
        public UIDraggableCircularPanel cp;
        public int pageIndex;
        public OnEventUpdatePageParam(UIDraggableCircularPanel cp)
        {
            this.cp = cp;
        }
    }
    public class OnEventUpdateCurrentIndexParam
    {
        public UIDraggableCircularPanel cp;
        public int currentFirstIndex;
        public OnEventUpdateCurrentIndexParam(UIDraggableCircularPanel cp)
        {
            this.cp = cp;
        }
    }
    public class OnEventUpdateScrollParam
    {
        public UIDraggableCircularPanel cp;
        /// <summary>
        /// The position before this update; the new one is read through cp.
        /// </summary>
        public float oldPosition;
        public OnEventUpdateScrollParam(UIDraggableCircularPanel cp)
        {
            this.cp = cp;
        }
    }
}
