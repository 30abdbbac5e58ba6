/// <summary>
/// 一部色変えたくないとかが混ざっている場合はこちらを使用し、BasesにAこれを作用させたいやつをぶち込み、Ignoresに作用させないやつをぶち込む
/// </summary>
[UnityEngine.ExecuteInEditMode]
[UnityEngine.AddComponentMenu("NGUI/UI/Sprite Color Group")]
public class UISpriteColorGroup : UnityEngine.MonoBehaviour
{
	/// <summary> コンポーネントのList（ただしIgnoresで設定したオブジェクトは除く）、Indexが小さいほど深い親とする </summary>
	public	UnityEngine.GameObject[]	Bases = null;
	/// <summary>
	/// Widgets matched here by reference are left untouched.
	/// </summary>
	public	UIWidget[]					Ignores = null;

	/// <summary> RefreshSetting() 実行時にすべてのWidgetが登録される。 </summary>
	protected	System.Collections.Generic.FastArray<UIWidget[]>	Widgets = new System.Collections.Generic.FastArray<UIWidget[]>(4);

	public	bool						AlphaOnly = false;
	/// <summary>
	/// In this mode alpha is only lowered. Widgets already at or below Color.a keep their alpha.
	/// </summary>
	public	bool						AlphaHideAnim = false;
	public	UnityEngine.Color			Color = new UnityEngine.Color(1.0f, 1.0f, 1.0f);
	protected	UnityEngine.Color		Last = new UnityEngine.Color(1.0f, 1.0f, 1.0f);


	#region UnityMonoBehaviourOverride
	private void Start()
	{
		if (this.IsInited == false)
			this.Init ();
	}
	#endregion


	#region Init
	public UnityEngine.Color Initial { get; protected set; } // 初期化時の色が入ってくるよ
	
	public bool IsInited { get; private set; }

	public void Init()
	{
		this.IsInited = true;
		this.Refresh ();
		if (this.AlphaHideAnim == true)
		{
			// With AlphaHideAnim, Last is set equal to Color so the first LateUpdate does nothing.
			// Otherwise Last keeps white, and any other Color is applied on the next frame.
			this.Last = this.Color;
		}
		this.Initial = Color;
	}
	/// <summary>
	/// Falls back to this object when Bases is empty. It gathers child widgets, inactive ones
	/// included, so it must be rerun when children change.
	/// </summary>
	public void Refresh()
	{
		if (null == Bases || Bases.Length == 0)
			Bases = new UnityEngine.GameObject[1];
		if ( null == Bases[0] )
			Bases[0] = this.gameObject;

		this.Widgets.Clear ();
		for (int i = 0, cntMax = Bases.Length; i < cntMax; ++i)
		{
			this.Widgets.Add (Bases [i].GetComponentsInChildren<UIWidget> (true));
		}
	}
	#endregion

	private void LateUpdate ()
	{
		if ( !UnityEngine.Application.isPlaying )
			return;
		
		if ( !enabled || !gameObject.activeInHierarchy)
			return;

		// FireUpdate runs only when the tracked colour, or just its alpha, differs from Last.
		if ( this.AlphaOnly || this.AlphaHideAnim )
		{
			if ( this.Last.a != this.Color.a )
				this.FireUpdate();
		}
		else
		{
			if ( this.Last != this.Color )
				this.FireUpdate();
		}
	}
	
	void FireUpdate()
	{
		bool isUseIgnore = null != this.Ignores && 0 < this.Ignores.Length;
		
		UnityEngine.Color	baseColor;
		UnityEngine.Color	ignoreColor = this.Color;
		UIWidget[]				wiBuf;
		UIWidget					w;
		
		for (int i = 0, cnt = this.Widgets.Count; i < cnt; ++i)
		{
			wiBuf = this.Widgets[i];
			
			for (int j = 0, cn = wiBuf.Length; j < cn; ++j)
			{
				// Each widget is checked against the whole Ignores array by a linear search.
				if ( isUseIgnore )
				{
					w = wiBuf[j];
					
					bool isIgnore = false;
					for (int k = 0; k < this.Ignores.Length; ++k)
					{
						if (w == this.Ignores[k] )
						{
							isIgnore = true;
							break;
						}
					}
					
					if ( isIgnore )
						continue;
				}
				
				if (this.AlphaOnly || this.AlphaHideAnim)
				{
					baseColor = this.Widgets [i][j].color;

					// Alpha modes keep each widget's RGB. For example, with AlphaHideAnim and
					// Color.a 0.5, a widget at 0.3 stays at 0.3 and one at 0.9 becomes 0.5.
					if (this.AlphaHideAnim == true && baseColor.a <= this.Color.a)
						continue;

					baseColor.a = this.Color.a;
					Widgets[i][j].color = baseColor;
				}
				else
				{
					Widgets[i][j].color = ignoreColor;
				}
			}
		}
		
		this.Last = this.Color;
	}

	public void ForceUpdate( UnityEngine.Color c )
	{
		// Applies at once even when Color equals Last.
		this.Color = c;
		this.FireUpdate();
	}
}
