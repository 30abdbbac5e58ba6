/// <summary>
/// UISpriteでフェードアウトなりをやることが多いので、
/// 色のパラメータを持つよ
/// </summary>
[UnityEngine.ExecuteInEditMode]
[UnityEngine.AddComponentMenu( "NGUI/UI/Sprite Color" )]
public class UISpriteColor : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// When set, only alpha is synchronised and the widget's RGB is left alone.
	/// </summary>
	public	bool						IsAlphaOnly = false;

	public	UIWidget[]					AdditionalWidgets = null;


	public UIWidget				Widget							= null;
	
	public	UnityEngine.Color			Color							= UnityEngine.Color.white;
	/// <summary>
	/// Multiplies Color.a in FinalColor. For example, alpha 0.8 with ForceAlpha 0.5 gives 0.4.
	/// </summary>
	public	float					ForceAlpha						= 1.0f;
	/// <summary>
	/// Holds the last colour applied or read back, so changes on either side can be detected.
	/// </summary>
	protected	UnityEngine.Color		Last							= UnityEngine.Color.white;


	#region UnityMonoBehaviourOverride
	private void Start()
	{
		if (this.IsInited == false)
			this.Init ();
	}
	#endregion


	#region IF Getter
	public float Alpha
	{
		get
		{
			return this.Color.a;
		}
		set
		{
			UnityEngine.Color color = this.Color;
			color.a = value;
			this.Color = color;
		}
	}
	
	public UnityEngine.Color FinalColor
	{
		get
		{
			if (this.ForceAlpha == 1.0f)
				return this.Color;
		
			UnityEngine.Color color = this.Color;
			color.a *= this.ForceAlpha;
			return color;
		}
	}

	public UnityEngine.Color Initial { get; set; } // 初期化時の色が入ってくるよ

	public bool IsInited { get; private set; }
	#endregion

	#region Init
	public void Init()
	{
		this.IsInited = true;
		if (null == this.Widget)
			this.Widget = this.GetComponent<UIWidget>();
		// Initial records Color as it was when Init ran.
		this.Initial = this.Color;
	}
	#endregion

	#region LateUpdate
	/// <summary>
	/// Syncs both ways, in play mode only. If FinalColor changed, it is pushed to the widget.
	/// Otherwise, if the widget was changed elsewhere, its colour is pulled into Color and Last.
	/// Either path then updates the additional widgets.
	/// </summary>
	private void LateUpdate ()
	{
		if ( !UnityEngine.Application.isPlaying )
			return;
		
		if ( !this.enabled || !this.gameObject.activeInHierarchy)
			return;
		
		if ( null == this.Widget )
			return;
		
		UnityEngine.Color	nowColor = this.FinalColor;


		if ( false == this.IsAlphaOnly )
		{
			if ( this.Last != nowColor )
			{
				this.Widget.color = nowColor;
				this.Last = nowColor;

				if (null != this.AdditionalWidgets)
				{
					this.ApplyAdditionalWidgets ();
				}
			}
			else if ( this.Last != this.Widget.color )
			{
				this.Color = this.Last = this.Widget.color;

				if (null != this.AdditionalWidgets)
				{
					this.ApplyAdditionalWidgets ();
				}
			}
		}
		else
		{
			if ( this.Last.a != nowColor.a )
			{
				float	a = nowColor.a;
				this.Widget.alpha = a;
				this.Last.a = a;

				if (null != this.AdditionalWidgets)
				{
					this.ApplyAdditionalWidgets ();
				}
			}
			else if ( this.Last.a != this.Widget.alpha )
			{
				float	a = this.Color.a = this.Widget.alpha;
				this.Last.a = a;

				if (null != this.AdditionalWidgets)
				{
					this.ApplyAdditionalWidgets ();
				}
			}
		}	
	}
	#endregion

	#region IF
	/// <summary>
	/// Applies the colour at once without ForceAlpha and finds the widget if none is set.
	/// </summary>
	public void ForceUpdate( UnityEngine.Color c )
	{
		if ( null == this.Widget )
		{
			this.Widget = this.GetComponent< UIWidget >();
			if ( null == this.Widget )
				return;
		}
		
		if ( false == this.IsAlphaOnly )
		{
			this.Widget.color = this.Last = this.Color = c;

			if (null != this.AdditionalWidgets)
			{
				this.ApplyAdditionalWidgets ();
			}
		}
		else
		{
			this.ForceUpdateAlpha(c.a);
		}
	}
	
	public void ForceUpdateAlpha( float a )
	{
		if ( null == this.Widget )
		{
			this.Widget = this.GetComponent< UIWidget >();
			if ( null == this.Widget )
				return;
		}
		
		this.Widget.alpha = this.Last.a = this.Color.a = a;

		if (null != this.AdditionalWidgets)
		{
			this.ApplyAdditionalWidgets ();
		}
	}

	/// <summary>
	/// Copies Last, or only its alpha, to each extra widget and skips null entries.
	/// </summary>
	public void ApplyAdditionalWidgets()
	{
		for (int i = 0, cntMax = this.AdditionalWidgets.Length; i < cntMax; ++i)
		{
			if (null == this.AdditionalWidgets [i])
				continue;

			if(this.IsAlphaOnly)
				this.AdditionalWidgets[i].alpha = this.Last.a;
			else
				this.AdditionalWidgets[i].color = this.Last;
		}
	}
	#endregion
}
