/// <summary>
/// スクロールビュー内にある板ポリの表示領域情報を保持し、
/// そこをカリングします。（SetActiveで切る）
/// ※ このクラスオブジェクトは表示領域外でも見えている可能性があるので、
///  　　OnEnable やAwake を有効にしてしまうとUpdateが止まるので使用しないこと。
/// </summary>
public class UIRectCulling : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Pairs one toggled object with the widgets whose combined bounds decide whether it is
	/// visible.
	/// </summary>
	[System.Serializable]
	public class CullingInfo
	{
		public UnityEngine.GameObject parent;
		public System.Collections.Generic.FastArray<UIWidget> widgets;
		[UnityEngine.HideInInspector]
		public UnityEngine.Transform trans;
		[UnityEngine.HideInInspector]
		public UnityEngine.Rect rect;
		
		public CullingInfo( UIPanel panel, UnityEngine.GameObject parent, System.Collections.Generic.FastArray<UIWidget> widgets )
		{
			this.parent = parent;
			this.trans = parent.transform;
			this.widgets = widgets;
			
			this.UpdateRectangle( panel );
		}
		
		public void UpdateRectangle( UIPanel panel )
		{
			// The rect is stored in the panel's local space so it can be compared with the clip
			// area.
			UnityEngine.Bounds bounds = NGUIMath.CalculateRelativeWidgetBounds ( panel.cachedTransform, widgets.ToArray(), 0, widgets.Count ) ;
			
			UnityEngine.Vector2 min = bounds.min;
			UnityEngine.Vector2 max = bounds.max;
			this.rect = UnityEngine.Rect.MinMaxRect( min.x, min.y, max.x, max.y );
		}
		
		public void Update( UnityEngine.Rect area )
		{
			// Overlaps is called with allowInverse true, so negative widths and heights still
			// match. SetActive is called only when the state actually changes.
			if ( area.Overlaps( this.rect, true ) )
			{
				if ( !this.parent.activeSelf )
					this.parent.SetActive( true );
			}
			else
			{
				if ( this.parent.activeSelf )
					this.parent.SetActive( false );
			}
		}
		
		public bool IsActivate
		{
			get
			{
				return this.parent.activeSelf;
			}
		}
	}
	
	public UIPanel		Panel			= null;	// まとめてオンオフする親パネル
	
	public bool			IsDynamicLayout	= false;	// 子によって親BoxのサイズがDynamicに変わるかどうか
	
	public System.Collections.Generic.List< CullingInfo > List = new System.Collections.Generic.List< CullingInfo >();
	
	public UnityEngine.Vector2 Padding = UnityEngine.Vector2.zero; // パネル範囲の上限下限を増減するパディング
	
	#region UnityMonoBehaviourOverride
	// 親でサイズが変わっているかもしれないのでLateUpdateで。
	void LateUpdate()
	{
		// Rects are recomputed every frame only when IsDynamicLayout is set; otherwise they stay
		// as computed by Add or UpdateRectangles.
		if ( this.IsDynamicLayout )
			this.UpdateRectangles();
		
		AutoActivation( Panel, List, Padding );
	}
	#endregion
	
	static public void AutoActivation( UIPanel panel, System.Collections.Generic.List< CullingInfo > list, UnityEngine.Vector2 padding )
	{
		if ( null == panel || null == list || list.Count == 0 )
			return;
		
		UnityEngine.Rect canvasArea = new UnityEngine.Rect();
		
		// With clipping, size comes from clipRange z and w plus padding, and the centre from x and
		// y. A zero size falls back to the screen size centred at 0. For example, (0, 100, 400,
		// 300) with padding (20, 20) gives 420 × 320 at (0, 100). Without clipping, padding is not
		// used.
		if ( panel.clipping != UIDrawCall.Clipping.None )
		{
			// クリッピングエリアを自動取得する
			UnityEngine.Vector4 clipRange = panel.clipRange;
			canvasArea.size = new UnityEngine.Vector2( ( clipRange.z == 0.0f ? UnityEngine.Screen.width : clipRange.z ) + padding.x,
			                                          ( clipRange.w == 0.0f ? UnityEngine.Screen.height : clipRange.w ) + padding.y );
			canvasArea.center = new UnityEngine.Vector2( clipRange.z == 0.0f ? 0.0f : clipRange.x,
			                                            clipRange.w == 0.0f ? 0.0f : clipRange.y );
		}
		else
		{
			// 画面全部で計算する
			canvasArea.size = new UnityEngine.Vector2( UnityEngine.Screen.width, UnityEngine.Screen.height );
			canvasArea.center = UnityEngine.Vector2.zero;
		}
		
		for ( int i = 0, cnt = list.Count; i < cnt; ++i )
			list[i].Update( canvasArea );
	}
	
	public void UpdateRectangles()
	{
		for ( int i = 0, cnt = List.Count; i < cnt; ++i )
			List[i].UpdateRectangle( Panel );
	}
	public void Clear()
	{
		List.Clear();
	}
	
	public void Add( UnityEngine.GameObject go, bool includeInactive = true )
	{
		// The rect is computed once here, from this object's child widgets.
		System.Collections.Generic.FastArray<UIWidget> widgets = (System.Collections.Generic.FastArray<UIWidget>)go.GetComponentsInChildren< UIWidget >( includeInactive );
		List.Add( new CullingInfo( Panel, go, widgets ) );
	}
	
	// 上方向の親まで含める
	public void AddParents( UnityEngine.GameObject go, bool includeInactive = true )
	{
		// Collects widgets on this object and its ancestors instead of its children.
		List.Add( new CullingInfo( Panel, go, (System.Collections.Generic.FastArray<UIWidget>)go.GetComponentsInParent< UIWidget >( includeInactive ) ) );
	}
}
