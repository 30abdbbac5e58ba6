/*
 * Moves a Transform by NGUI press and drag events, keeping it inside a bounding rectangle and
 * reporting its position as a 0 to 1 fraction on each enabled axis. All geometry treats lossyScale
 * as the world size of Target and Bounds, and turns pivot-based positions into center-based Rects
 * and back. OnPress starts or ends a drag and fires the start and drop callbacks. OnDrag adds each
 * delta to the current position and passes it through SetWorldPosition, which clamps it to
 * BoundsRect. An optional hold distance makes the target stay put until the touch has moved that
 * far from where it was pressed.
 */
using UnityEngine;

/// <summary>
/// D&amp;D 機能を持たせる
/// </summary>
[AddComponentMenu("NGUI/Interaction/Drag And Drop")]
[ExecuteInEditMode]
public class UIDragAndDrop : MonoBehaviour
{
    /// <summary>
    /// D&amp;Dの対象オブジェクト
    /// </summary>
    public Transform Target;
    /// <summary>
    /// D&amp;D時の衝突対象オブジェクト
    /// </summary>
    public Transform Bounds;
    /// <summary>
    /// D&amp;Dの対象オブジェクトのピポット
    /// </summary>
    public UIWidget.Pivot TargetPivot = UIWidget.Pivot.Center;
    /// <summary>
    /// D&amp;D時の衝突対象オブジェクトのピポット
    /// </summary>
    public UIWidget.Pivot BoundsPivot = UIWidget.Pivot.Center;
    /// <summary>
    /// xを使用するか
    /// </summary>
    public bool UseX = true;
    /// <summary>
    /// yを使用するか
    /// </summary>
    public bool UseY = true;

    /// <summary>
    /// ドラッグ中のタッチID
    /// </summary>
    protected int DragId = -11;
    /// <summary>
    /// When above zero, a press enters the hold state, and drag movement shorter than this distance
    /// from the press point is ignored.
    /// </summary>
    public float DragHoldDistance = 0.0f;
    /// <summary>
    /// Press position, stored only when DragHoldDistance is above zero; hold distance is measured
    /// from this point, not from the last frame.
    /// </summary>
    protected Vector2 CurrrntTouchPos;

    /// <summary>
    /// ドラッグ開始時に呼ばれる
    /// </summary>
    public OnEventCallback OnEventDragStart;
    /// <summary>
    /// ドラッグ中に呼ばれる
    /// </summary>
    public OnEventCallback OnEventDragging;
    /// <summary>
    /// ドロップ時に呼ばれる
    /// </summary>
    public OnEventCallback OnEventDrop;

    /// <summary>
    /// D&amp;D対象のコライダーを取得
    /// </summary>
    /// <value>The target colliders.</value>
    public Collider[] TargetColliders { get; protected set; }
    /// <summary>
    /// 押されているか
    /// </summary>
    public bool IsPressed { get; protected set; }
    /// <summary>
    /// ドラッグ開始
    /// </summary>
    public bool IsDragStart { get; protected set; }
    /// <summary>
    /// ドラッグ中で停止中
    /// </summary>
    public bool IsDragHold { get; protected set; }

    /// <summary>
    /// 座標を返す(0～1)
    /// </summary>
    /// <value>The normalized position.</value>
    public Vector2 NormalizedPos
    {
        // Offset of the target's min edge from the bounds' min edge, divided by the free travel.
        // Example: bounds xMin 0 and width 10, target width 2 at xMin 4 gives 4 / 8 = 0.5. A
        // disabled axis reads 0.
        get
        {
            var target_rect = this.TargetRect;
            var bounds_rect = this.BoundsRect;
            return new Vector2(
                      this.UseX ? (target_rect.xMin - bounds_rect.xMin) / (bounds_rect.width - target_rect.width) : 0.0f
                    , this.UseY ? (target_rect.yMin - bounds_rect.yMin) / (bounds_rect.height - target_rect.height) : 0.0f
                );
        }

        // Inverse of the getter. Example: bounds xMin 0 and width 10, scale 2, value 0.5 gives a
        // center of 0 + 1 + 0.5 * 8 = 5. Input is clamped here, so SetWorldPosition is not needed.
        set
        {
            var clamped = new Vector2(
                      Mathf.Clamp01(value.x)
                    , Mathf.Clamp01(value.y)
                );
            Vector2 target_scale = this.Target.lossyScale;
            var half = target_scale * 0.5f;
            var bounds_rect = this.BoundsRect;
            var center_pos = new Vector2(
                      this.UseX ? bounds_rect.xMin + half.x + clamped.x * (bounds_rect.width - target_scale.x) : 0.0f
                    , this.UseY ? bounds_rect.yMin + half.y + clamped.y * (bounds_rect.height - target_scale.y) : 0.0f
                );
            // Target.position is the pivot point, not the center, so the center must be shifted by
            // the pivot offset.
            Vector2 pivot_pos = UIDragAndDrop.CenterPosToPivotPos(center_pos, target_scale, this.TargetPivot);
            var old_pos = this.Target.position;
            // Disabled axes and z keep their old values.
            this.Target.position = new Vector3(
                      this.UseX ? pivot_pos.x : old_pos.x
                    , this.UseY ? pivot_pos.y : old_pos.y
                    , old_pos.z
                );
        }
    }

    /// <summary>
    /// ターゲットのRect
    /// </summary>
    /// <value>The target rect.</value>
    public Rect TargetRect
    { get { return UIDragAndDrop.MakeCenterRect(this.Target.position, this.Target.lossyScale, this.TargetPivot); } }

    /// <summary>
    /// 指定ワールド座標からターゲットのRectを作成
    /// </summary>
    /// <returns>The target rect.</returns>
    /// <param name="worldPos">World position.</param>
    public Rect CalcTargetRect(Vector2 worldPos)
    { return UIDragAndDrop.MakeCenterRect(worldPos, this.Target.lossyScale, this.TargetPivot); }

    /// <summary>
    /// 有効/無効 切り替え
    /// </summary>
    public bool IsEnabled
    {
        get
        {
            return this.enabled;
        }

        // Colliders are gathered in Start, so before Start runs only the component itself is
        // switched.
        set
        {
            this.enabled = value;
            if (TargetColliders != null)
            {
                for (int i = 0, max = TargetColliders.Length; i < max; i++)
                {
                    TargetColliders[i].enabled = value;
                }
            }
        }
    }

    /// <summary>
    /// 衝突判定対象(ドラッグ可能)のRect
    /// </summary>
    /// <value>The bounds rect.</value>
    public Rect BoundsRect
    {
        get
        {
            if (this.Bounds)
            {
                return UIDragAndDrop.MakeCenterRect(this.Bounds.position, this.Bounds.lossyScale, this.BoundsPivot);
            }

            // With no Bounds, the fallback rect is centered at the origin, spanning -AspectRatio
            // to AspectRatio horizontally and -1 to 1 vertically.
            return UIDragAndDrop.MakeCenterRect(Vector2.zero, new Vector2(NGUIPosition.AspectRatio * 2.0f, 2.0f), UIWidget.Pivot.Center);
        }
    }

    /// <summary>
    /// Awake this instance.
    /// </summary>
    private void Awake()
    {
    }

    /// <summary>
    /// Start this instance.
    /// </summary>
    private void Start()
    {
        // Target defaults to this object's own transform.
        if (null == this.Target)
        {
            this.Target = this.transform;
        }

        // A UIWidget on this object, not on Target, overrides the pivot set in the inspector.
        UIWidget widget = this.GetComponent<UIWidget>();
        if (widget)
        {
            this.TargetPivot = widget.pivot;
        }

        // Gathered once, children included; colliders added later are not switched by IsEnabled.
        TargetColliders = this.Target.GetComponentsInChildren<Collider>();
        if (this.Bounds)
        {
            UIWidget bounds_widget = this.Bounds.GetComponent<UIWidget>();
            if (bounds_widget)
            {
                BoundsPivot = bounds_widget.pivot;
            }
        }

        // Snaps the starting position inside the bounds.
        this.SetWorldPosition(this.Target.position);
    }

    /// <summary>
    /// image制御のためにUIWidgetのPivotをxy中心軸の座標に直す(nguiが独自の判定をしているから招かれた処置)
    /// </summary>
    /// <param name="pos">Position.</param>
    /// <param name="pivot">Pivot.</param>
    public static Vector2 PivotPosToCenterPos(Vector2 pos, Vector2 size, UIWidget.Pivot pivot)
    {
        if (UIWidget.Pivot.Center == pivot)
        {
            return pos;
        }

        // Top pivots put the center half a height below the pivot, since y grows upward. Example:
        // TopLeft pivot (0,0) with size (4,2) gives center (2,-1).
        if (UIWidget.Pivot.TopLeft == pivot || UIWidget.Pivot.Top == pivot || UIWidget.Pivot.TopRight == pivot)
        {
            pos.y -= size.y * 0.5f;
        }
        else if (UIWidget.Pivot.BottomLeft == pivot || UIWidget.Pivot.Bottom == pivot || UIWidget.Pivot.BottomRight == pivot)
        {
            pos.y += size.y * 0.5f;
        }

        if (UIWidget.Pivot.TopLeft == pivot || UIWidget.Pivot.Left == pivot || UIWidget.Pivot.BottomLeft == pivot)
        {
            pos.x += size.x * 0.5f;
        }
        else if (UIWidget.Pivot.TopRight == pivot || UIWidget.Pivot.Right == pivot || UIWidget.Pivot.BottomRight == pivot)
        {
            pos.x -= size.x * 0.5f;
        }
        
        return pos;
    }

    /// <summary>
    /// image制御のためにxy中心軸の座標をUIWidgetのPivot座標に直す(nguiが独自の判定をしているから招かれた処置)
    /// </summary>
    /// <param name="cenPos">Position.</param>
    /// <param name="pivot">Pivot.</param>
    public static Vector2 CenterPosToPivotPos(Vector2 cenPos, Vector2 size, UIWidget.Pivot pivot)
    {
        if (UIWidget.Pivot.Center == pivot)
        {
            return cenPos;
        }

        // Exact inverse of PivotPosToCenterPos. Example: center (2,-1) with size (4,2) and a
        // TopLeft pivot gives (0,0).
        if (UIWidget.Pivot.TopLeft == pivot || UIWidget.Pivot.Top == pivot || UIWidget.Pivot.TopRight == pivot)
        {
            cenPos.y += size.y * 0.5f;
        }
        else if (UIWidget.Pivot.BottomLeft == pivot || UIWidget.Pivot.Bottom == pivot || UIWidget.Pivot.BottomRight == pivot)
        {
            cenPos.y -= size.y * 0.5f;
        }

        if (UIWidget.Pivot.TopLeft == pivot || UIWidget.Pivot.Left == pivot || UIWidget.Pivot.BottomLeft == pivot)
        {
            cenPos.x -= size.x * 0.5f;
        }
        else if (UIWidget.Pivot.TopRight == pivot || UIWidget.Pivot.Right == pivot || UIWidget.Pivot.BottomRight == pivot)
        {
            cenPos.x += size.x * 0.5f;
        }
        
        return cenPos;
    }

    /// <summary>
    /// 中心のRect作成
    /// </summary>
    /// <returns>The center rect.</returns>
    /// <param name="pos">Position.</param>
    /// <param name="size">Size.</param>
    /// <param name="pivot">Pivot.</param>
    public static Rect MakeCenterRect(Vector2 pos, Vector2 size, UIWidget.Pivot pivot)
    {
        // The pivot point is first moved to the center, and the Rect then spans half the size each
        // way.
        pos = PivotPosToCenterPos(pos, size, pivot);
        Vector2 half = size * 0.5f;
        return Rect.MinMaxRect(pos.x - half.x, pos.y - half.y, pos.x + half.x, pos.y + half.y);
    }

    /// <summary>
    /// 回転した同次点を返す.
    /// </summary>
    public static Vector2 VectorRotation2D(Vector2 from, float theta)
    {
        // Negating theta turns the rotation clockwise. Example: (1,0) with theta π/2 radians gives
        // (0,-1).
        float cos_t = Mathf.Cos(-theta);
        float sin_t = Mathf.Sin(-theta);
        return new Vector2(
                cos_t * from.x + (-sin_t) * from.y
                , sin_t * from.x + cos_t * from.y
            );
    }

    /// <summary>
    /// 回転した同次点を返す.
    /// </summary>
    public static Vector2 VectorRotation2D(Vector2 from, float cosT, float sinT)
    {
        // Takes cos and sin as given, with no negation. Passing cos θ and sin θ turns
        // counterclockwise; passing sin(-θ) matches the other overload.
        return new Vector2(
                cosT * from.x + (-sinT) * from.y
                , sinT * from.x + cosT * from.y
            );
    }

    /// <summary>
    /// ワールド座標をセットする
    /// </summary>
    /// <param name="worldPos">World position.</param>
    public void SetWorldPosition(Vector2 worldPos)
    {
        // 移動対象のrectを作る
        var move_target_rect = this.CalcTargetRect(worldPos);

        // 境界線のrect
        var bounds_rect = this.BoundsRect;

        // 移動先のPositionをセットしなおし
        Vector2 set_world_pos = move_target_rect.center;
        // Each axis is clamped separately. If the rect crosses the min edge, its center is set
        // half a width inside. Example: bounds 0 to 10, width 2, requested center 0.5 gives xMin
        // -0.5, so the center becomes 1. If the target is wider than the bounds, the min branch
        // wins.
        if (this.UseX)
        {
            if (bounds_rect.xMin > move_target_rect.xMin)
            {
                set_world_pos.x = bounds_rect.xMin + move_target_rect.width * 0.5f;
            }
            else if (bounds_rect.xMax < move_target_rect.xMax)
            {
                set_world_pos.x = bounds_rect.xMax - move_target_rect.width * 0.5f;
            }
        }

        if (this.UseY)
        {
            if (bounds_rect.yMin > move_target_rect.yMin)
            {
                set_world_pos.y = bounds_rect.yMin + move_target_rect.height * 0.5f;
            }
            else if (bounds_rect.yMax < move_target_rect.yMax)
            {
                set_world_pos.y = bounds_rect.yMax - move_target_rect.height * 0.5f;
            }
        }

        // The clamped center is converted back to the pivot point. Disabled axes and z stay
        // unchanged.
        worldPos = UIDragAndDrop.CenterPosToPivotPos(set_world_pos, this.Target.lossyScale, this.TargetPivot);
        var old_pos = this.Target.position;
        this.Target.position = new Vector3(
                      this.UseX ? worldPos.x : old_pos.x
                    , this.UseY ? worldPos.y : old_pos.y
                    , old_pos.z
                );
    }

    /// <summary>
    /// 座標情報をセットする
    /// </summary>
    /// <param name="pos">Position.</param>
    public void SetPosition(Vector2 pos)
    {
        // The game-space position is passed through NGUIPosition.GamePosToNGUILocalPos and then
        // ConvertNGUILocalPosToWorldPos, then clamped like any world position.
        this.SetWorldPosition(
                NGUIPosition.ConvertNGUILocalPosToWorldPos(
                        NGUIPosition.GamePosToNGUILocalPos(pos)
                    )
            );
    }

    /// <summary>
    /// NGUIから切替時に呼ばれる
    /// </summary>
    /// <param name="pressed">If set to <c>true</c> pressed.</param>
    public void OnPress(bool pressed)
    {
        // Only a release from the touch recorded in OnDrag resets DragId to -11, the value OnDrag
        // checks before recording a new touch.
        if (!pressed && this.DragId == UICamera.currentTouchID)
        {
            this.DragId = -11;
        }

        // Only a change of state acts, so a repeated press or release is ignored.
        if (pressed != this.IsPressed)
        {
            // A press is ignored while this component is disabled or its object is inactive. A
            // release is still handled.
            if (pressed && this.enabled && NGUITools.GetActive(this.gameObject))
            {
                IsPressed = true;
                if (0.0f < DragHoldDistance)
                {
                    IsDragHold = true;
                    CurrrntTouchPos = NGUIPosition.GamePosToNGUILocalPos(UICamera.currentTouch.pos);
                }

                // IsDragStart and the start callback come at the press, before any movement.
                IsDragStart = true;
                if(this.OnEventDragStart != null)
                {
                    this.OnEventDragStart(this);
                }   
            }
            else if (!pressed)
            {
                // Drop fires on every release after an accepted press, even if the target never
                // moved.
                IsPressed = false;
                IsDragStart = false;
                if (this.OnEventDrop != null)
                {
                    this.OnEventDrop(this);
                }
            }
        }
    }

    /// <summary>
    /// NGUIから切替時に呼ばれる
    /// </summary>
    /// <param name="delta">Delta.</param>
    public void OnDrag(Vector2 delta)
    {
        // Drags are ignored while this component is disabled or its object is inactive.
        if (this.enabled && NGUITools.GetActive(this.gameObject))
        {
            // ドラッグIDをゲット
            if (DragId == -11)
            {
                // The first drag after a reset records the current touch ID, which OnPress
                // compares against on release.
                this.DragId = UICamera.currentTouchID;
            }

            // Sets NGUI's click notification for this touch to the delta-based mode, so whether a
            // click follows the release depends on how far the touch moved.
            UICamera.currentTouch.clickNotification = UICamera.ClickNotification.BasedOnDelta;

            // D&D開始
            if (IsDragHold)
            {
                // Total displacement from the press point, measured in the same space as
                // CurrrntTouchPos.
                Vector2 move = NGUIPosition.GamePosToNGUILocalPos(UICamera.currentTouch.pos) - CurrrntTouchPos;
                float move_length = move.magnitude;
                // Still inside the hold radius, so nothing moves and OnEventDragging does not
                // fire.
                if (move_length < DragHoldDistance)
                {
                    return;
                }

                // The delta becomes the part of the move beyond the threshold, so the target does
                // not jump. Example: threshold 10 and move (30,40) of length 50 give (6,8), so the
                // delta is (24,32).
                IsDragHold = false;
                Vector2 distance_vec = move.normalized * DragHoldDistance;
                delta = move - distance_vec;
            }

            // 現在の座標
            Vector2 pos = this.Target.position;

            // delta分を足す
            pos += NGUIPosition.ConvertNGUILocalPosToWorldPos(delta);

            // 座標をセットする
            SetWorldPosition(pos);

            // Fires only after a move has been applied, never during the hold.
            if (this.OnEventDragging != null)
            {
                this.OnEventDragging(this);
            }
        }
    }

    /// <summary>
    /// Callbacks receive the component that raised them.
    /// </summary>
    public delegate void OnEventCallback(UIDragAndDrop dad);
}
