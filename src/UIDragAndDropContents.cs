using UnityEngine;

/// <summary>
/// UI要素にドラッグ&ドロップの動作を付ける
/// </summary>
[AddComponentMenu("NGUI/Interaction/Drag And Drop Contents")]
[ExecuteInEditMode]
public class UIDragAndDropContents : MonoBehaviour
{
    /// <summary>
    /// ドラッグ&ドロップの動作を付ける
    /// </summary>
    public UIDragAndDrop DragAndDropObject;

    /// <summary>
    /// 開始
    /// </summary>
    private void Start()
    {
        if (DragAndDropObject == null)
        {
            this.DragAndDropObject = NGUITools.FindInParents<UIDragAndDrop>(gameObject);
        }
    }

    /// <summary>
    /// NGUIから切替時に呼ばれる
    /// </summary>
    /// <param name="pressed">If set to <c>true</c> pressed.</param>
    private void OnPress(bool pressed)
    {
        if (enabled && NGUITools.GetActive(gameObject) && DragAndDropObject != null)
        {
            this.DragAndDropObject.OnPress(pressed);
        }
    }

    /// <summary>
    /// NGUIから切替時に呼ばれる
    /// </summary>
    /// <param name="delta">Delta.</param>
    void OnDrag(Vector2 delta)
    {
        if (enabled && NGUITools.GetActive(gameObject) && DragAndDropObject != null)
        {
            this.DragAndDropObject.OnDrag(delta);
        }
    }
}
