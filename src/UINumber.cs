/// <summary>
/// 数字の表示クラス
/// </summary>
public class UINumber : UnityEngine.MonoBehaviour
{
	/// <summary>
	/// Counts decimal digits as the truncated Log10 plus one, after casting the value to uint. For
	/// example, 345 gives Log10 ≈ 2.54, then 3.54, which truncates to 3. Zero is special-cased to 1
	/// because Log10(0) is negative infinity.
	/// </summary>
	public static uint CalcDigitCount(int value)
	{
		return value == 0 ? 1 : (uint)(System.Math.Log10((uint)value) + 1.0);
	}
	/// <summary>
	/// InitCache fills these two caches from this component when they are left unset.
	/// </summary>
	public UnityEngine.GameObject gameObjectCache;
	public UnityEngine.Transform transformCache;

	/// <summary> 数字再配置の基準点 </summary>
	public enum	PivotType: int
	{
		Left	= 0,
		Center	= 1,
		Right	= 2,
		Fixed	= 3,
	}
	public PivotType Pivot;

	/// <summary>
	/// Init fills this with NumberSpriteNamePrefix plus each digit 0 to 9. SetSprite then looks
	/// names up by digit value.
	/// </summary>
	protected string[]						NumberSpriteNames = new string[10];
	public	string							NumberSpriteNamePrefix = string.Empty;

	/// <summary>
	/// Holds the child digit objects, sorted by their numeric object names. ForceSetValue writes
	/// the least significant digit to index 0, so index 0 is the ones place.
	/// </summary>
	public System.Collections.Generic.FixedArray<UICache> NumberSprites { get; protected set; }

	/// <summary>
	/// Refresh draws this value at Init.
	/// </summary>
	public int	InitValue = 0;
	/// <summary>
	/// Sets the minimum number of digits to show, padded with zero sprites. The sprite count caps
	/// it.
	/// </summary>
	public int	FillZero = 0;
	/// <summary>
	/// Both accessors run Init on first use. The setter redraws only when the value differs;
	/// ForceSetValue redraws unconditionally.
	/// </summary>
	public	uint	Value
	{
		get
		{
			if (IsInit == false)
				Init ();
			return ValueBuff;
		}
		set
		{
			if (IsInit == false)
				Init ();

			if (ValueBuff != value)
				ForceSetValue (value);
		}
	}
	
	// Positive value only.
	public void ForceSetValue(uint value)
	{
		if (IsInit == false)
			Init ();
		
		// With no digit sprites, the value and both lengths are forced to 0. UpdateEtc still runs
		// so commas and signs stay consistent.
		if (NumberSprites.Count == 0)
		{
			ValueBuff = 0;
			ValueLength = ZeroLength = 0;
			UpdateEtc ();
			return;
		}

		ValueBuff = value;
		ValueLength = (ValueBuff == 0 ? 1 : (int)CalcDigitCount((int)value));
		ZeroLength = 0;

		bool	isActive = this.gameObject.activeInHierarchy && this.enabled;
		
		// これは桁が溢れてる場合
		if (NumberSprites.Count < ValueLength)
		{
			ValueLength = NumberSprites.Count;

			ValueBuff = 0;
			
			for (int i = 0; i < NumberSprites.Count; i++)
			{
				ValueBuff *= 10;
				ValueBuff += 9;
				
				UICache	sprite = NumberSprites[i];
				
				if (isActive)
				{
					if (sprite.widget.enabled == true && sprite.gameObject.activeSelf == false)
						sprite.gameObject.SetActive (true);
				}

				SetSprite (sprite, 9);
			}

			UpdatePivotPosition();
			UpdateEtc();

			return;
		}

		// フィルゼロのチェック
		if (NumberSprites.Count > ValueLength && FillZero != 0)
		{
			if (FillZero > ValueLength)
			{
				ZeroLength = UnityEngine.Mathf.Min(FillZero, NumberSprites.Count) - ValueLength;
			}
			else
			{
				ZeroLength = 0;
			}
		}
		
		
		// Slots beyond the digits and zeros are hidden. This relies on ZeroLength having been set
		// above.
		for (int i = Length; i < NumberSprites.Count; i++)
		{
			NumberSprites[i].gameObject.SetActive (false);
		}
		
		
		// ゼロ埋め部分まで被るので
		
		uint	wk = ValueBuff;
		int len = ValueLength;
		// Peels digits off the low end with % and / and writes them from index 0 upward. A sprite
		// is activated only while this component is active and the sprite's widget is enabled.
		for (int i = 0; i < len; i++)
		{
			uint	rest = wk % 10u;
			wk /= 10u;
			
			UICache	sprite = NumberSprites[i];
			
			if (isActive)
			{
				if (sprite.widget.enabled == true && sprite.gameObject.activeSelf == false)
					sprite.gameObject.SetActive (true);
			}
			
			SetSprite (sprite, rest);
		}
		
		int nowMax = len + ZeroLength;
		// Slots from the last real digit up to Length get the 0 sprite to form the leading zeros.
		for (int i = len; i < nowMax; i++)
		{
			UICache	sprite = NumberSprites[i];
			if (isActive)
			{
				if (sprite.widget.enabled == true && sprite.gameObject.activeSelf == false)
					sprite.gameObject.SetActive (true);
			}

			SetSprite (sprite, 0);
		}
		
		UpdatePivotPosition();
		UpdateEtc();
	}

	protected uint	ValueBuff = 0;
	
	public int ValueLength { get; protected set; }
	public int ZeroLength { get; protected set; }

	public int Length { get { return (ValueLength + ZeroLength); } }
	

	/// <summary>
	/// Lays out the shown digits from Bounds.xMax leftward. The unused width restW shifts the start
	/// by none of it for Left, half for Center and all of it for Right. For example, 5 sprites with
	/// 2 shown, digit width 10 and padding 2 give restW 36. Center then starts 18 further left and
	/// Right 36 further left.
	/// </summary>
	protected void UpdatePivotPosition()
	{
		if (Pivot == PivotType.Fixed)
			return;
		
		// Zero-fill digits count as used slots, so they are not part of the shift.
		int offDigit = NumberSprites.Count - Length;
		
		// ゼロ埋めは入らない。
		float restW = offDigit * (BoundsNumber.width + PaddingWidth);
		
		
		float halfW = BoundsNumber.width * 0.5f;
		float startX = Bounds.xMax - halfW;
		if (Pivot == PivotType.Left)
		{
			
		}
		else if (Pivot == PivotType.Center)
		{
			startX -= restW * 0.5f;
		}
		else
		{
			startX -= restW;
		}
		
		
		UnityEngine.Vector3	localPos;
		float						padding;
		float						offX;
		float						digitW = BoundsNumber.width + PaddingWidth;
		
		UICache					sprite = null;
		int						LoopMax = Length;
		// Digit i sits i slot-widths left of the start. The y and z positions are kept.
		for (int i = 0; i < LoopMax; i++)
		{
			sprite = NumberSprites[i];
			localPos = sprite.transform.localPosition;
			
			padding = digitW * i;
			
			offX = startX - padding;
			
			localPos.x = offX;
			
			sprite.transform.localPosition = localPos;
		}
	}
	/// <summary>
	/// 描画エリアの矩形を、中央から再設定する
	/// </summary>
	public void CleanPivotPosition()
	{
		if (IsInit == false)
			Init ();

		if (NumberSprites == null)
			return;

		if (Pivot == PivotType.Fixed)
			return;
		
		int offDigit = NumberSprites.Count - Length;
		
		// ゼロ埋めは入らない。
		float restW = offDigit * BoundsNumber.width;
		
		
		float halfW = BoundsNumber.width * 0.5f;
		float startX = Bounds.xMax - halfW;
		
		UnityEngine.Vector3	localPos;
		float						padding;
		float						offX;
		float						digitW = BoundsNumber.width + PaddingWidth;
		
		UICache					sprite = null;
		for (int i = 0; i < NumberSprites.Count; i++)
		{
			sprite = NumberSprites[i];
			// Entries without a transform are skipped rather than moved.
			if (sprite.transform != null)
			{
				localPos = sprite.transform.localPosition;
				
				padding = digitW * i;
				
				offX = startX - padding;
				
				localPos.x = offX;
				
				sprite.transform.localPosition = localPos;
			}
		}
	}
	
	/// <summary>
	/// UpdateEtc activates these in array order, one per CommaDigitDistance shown digits, and only
	/// when Pivot is Fixed.
	/// </summary>
	public UICache[]				Commas;
	
	/// <summary> カンマ表示を決める桁数 </summary>
	public int CommaDigitDistance = 3;
	/// <summary>
	/// UpdateEtc activates only the entry at SelectedSign and hides the rest. The default of -1
	/// hides every sign.
	/// </summary>
	public UICache[]						Signs;  
	/// <summary> そのまま使うと重なるので符号表示用パディング </summary>
	public float							SignPadding = 0.0f;
	/// <summary> 現在選択中の符号 </summary>
	public int SelectedSign = -1;
	
	/// <summary> 手動でBoundのposLeftを決める場合float.MaxValueから変更する </summary>
	public float ManualPosLeft = float.MaxValue;
	/// <summary>
	/// Works like ManualPosLeft for the right edge. CalculateBounds writes the computed edge back
	/// into both fields when they are unset, so later Init calls reuse the first result.
	/// </summary>
	public float ManualPosRight = float.MaxValue;
	
	public bool						BuildManually = false;
	public bool						BuildAuto = false;
	public bool						BuildResetAuto = false;
	
	/// <summary>
	/// Refreshes comma visibility and the sign position after each redraw. ForceSetValue calls it
	/// at the end of every path.
	/// </summary>
	public void UpdateEtc()
	{
		// カンマ表示をする場合
		if (Pivot == PivotType.Fixed  && Commas != null && 0 < Commas.Length )
		{
			for (int i = 0, cnt = Commas.Length; i < cnt; ++i )
			{
				if (Commas != null && Commas[i].gameObject != null)
				{
					Commas[i].gameObject.SetActive (false);
				}
			}


			// Walks comma thresholds. For example, distance 3 with 7 digits activates comma 0 at 3
			// < 7 and comma 1 at 6 < 7, then stops at 9. The comma array length also caps the
			// count.
			int	loopCnt = 0;
			int	current = CommaDigitDistance;
			int	comuaLen = this.Commas.Length;
			int	digitLen = Length;

			while( loopCnt < comuaLen && current < digitLen)
			{
				Commas[loopCnt].gameObject.SetActive (true);
				loopCnt ++;
				current += CommaDigitDistance;
			}
		}

		if (Signs != null && SelectedSign < Signs.Length)
		{
			InitCache ();

			UICache		sign;
			UICache		pivot;
			UnityEngine.Transform	pivotTrans;
			UnityEngine.Transform	signTrans;
			UnityEngine.Vector3	startPos;
			UnityEngine.Vector3	posBuff;
			UIWidget.Pivot	pivotType;
			float offX;
			for(int i = 0, cnt = Signs.Length; i < cnt; ++i)
			{
				sign = Signs[i];

				if(i != SelectedSign )
				{
					sign.gameObject.SetActive (false);
				}
				else
				{
					// アクティベート
					sign.gameObject.SetActive (true);

					// The sign is anchored to the highest shown digit, which is the last used
					// index.
					pivot = NumberSprites[this.Length - 1];
					pivotTrans = pivot.transform;
					signTrans = sign.transform;

					startPos = signTrans.localPosition;

					// Copies the digit's world position, then reads it back in the sign's local
					// space. It then moves left by the digit widget's size, taken from localScale:
					// half for centre-type pivots and all of it for right-type pivots. SignPadding
					// is then subtracted.
					signTrans.position = pivotTrans.position;
					posBuff = signTrans.localPosition;

					pivotType = pivot.widget.pivot;
					offX = 0.0f;
					if (pivotType == UIWidget.Pivot.Center || pivotType == UIWidget.Pivot.Bottom || pivotType == UIWidget.Pivot.Top)
						offX -= pivotTrans.localScale.x * 0.5f;
					if (pivotType == UIWidget.Pivot.Right || pivotType == UIWidget.Pivot.BottomRight || pivotType == UIWidget.Pivot.TopRight)
						offX -= pivotTrans.localScale.x;

					// Y,Zは元の位置を維持する
					posBuff.x += offX - SignPadding;
					posBuff.y = startPos.y;
					posBuff.z = startPos.z;

					signTrans.localPosition = posBuff;
				}
			}
		}
	}
	

	protected UnityEngine.Rect	Bounds;

	protected UnityEngine.Rect	BoundsNumber;
	
	protected float						PaddingWidth = 0;

	public bool IsInit { get; protected set; }
	
	#region UnityMonoBehaviourOverride
	/// <summary>
	/// Only the object and transform caches are set here; the full Init waits for Start or first
	/// use.
	/// </summary>
	private void Awake ()
	{
		// なんか致命的なタイミングになる可能性があるので
		// キャッシュだけ初期化時に。
		InitCache ();
	}

	private void Start()
	{
		if (IsInit == false)
			Init ();
	}
	#endregion


	#region Init

	public void InitCache ()
	{
		if (null == this.gameObjectCache)
			this.gameObjectCache = this.gameObject;
		if (null == this.transformCache)
			this.transformCache = this.transform;

	}

	/// <summary>
	/// IsInit is set first so that Value access inside Refresh does not re-enter Init. The order
	/// matters: names, then children, sort, comma and sign rebuild, bounds, and Refresh last,
	/// because Refresh needs sorted sprites and bounds.
	/// </summary>
	public void Init ()
	{
		InitCache ();

		IsInit = true;
		// Prefix分事前に計算。
		for (int i = 0; i < 10; i++)
			NumberSpriteNames [i] = NumberSpriteNamePrefix + i.ToString ();

		UnityEngine.Transform	parent = transformCache;
		int childC = parent.childCount;
		// Children that CreateNumberObject rejects are skipped, so the count can be smaller than
		// childCount.
		NumberSprites = new System.Collections.Generic.FixedArray<UICache>(childC);
		
		for (int i = 0; i < childC; i++)
		{
			UnityEngine.Transform tc = parent.GetChild (i);

			UICache ret = CreateNumberObject (tc, i);

			if (ret != null)
				NumberSprites.Add (ret);

		}

		NumberSprites.Sort(SortSprite);

		for (int i = 0; i < Commas.Length; i++)
		{
			if (Commas[i] != null && Commas[i].gameObject != null)
				Commas[i].Rebuild (Commas[i].gameObject, Commas[i].gameObject.activeSelf);
		}

		for (int i = 0; i < Signs.Length; i++)
		{
			if (Signs[i] != null && Signs[i].gameObject != null)
				Signs[i].Rebuild (Signs[i].gameObject, Signs[i].gameObject.activeSelf);
		}

		CalculateBounds ();

		Refresh ();
	}

	/// <summary>
	/// Child names must parse as integers, because int.Parse throws otherwise. Sorting is numeric
	/// ascending, so "10" comes after "9".
	/// </summary>
	protected int SortSprite(UICache x, UICache y)
	{
		int xn = int.Parse(x.gameObject.name);
		int yn = int.Parse(y.gameObject.name);

		return (xn < yn ? -1 : (xn > yn ? 1 : 0));
	}

	
	/// <summary>
	/// Takes the digit size from the first sprite's localScale. Bounds runs from the last sprite's
	/// left edge to the first sprite's right edge. Padding is spread evenly over the gaps. For
	/// example, a width of 100 with 4 sprites of 20 gives (100 - 80) / 3 ≈ 6.67.
	/// </summary>
	protected void CalculateBounds ()
	{
		if (0 == NumberSprites.Count)
			return;
		float	sizeW = NumberSprites [0].transform.localScale.x;
		float	sizeH = NumberSprites [0].transform.localScale.y;

		float	halfW = sizeW * 0.5f;
		float	halfH = sizeH * 0.5f;

		// NGUIはすべてプレハブに作って複製する前提らしいので、最初の奴だけ取ればいいです
		UnityEngine.Vector3		endPos = NumberSprites [NumberSprites.Count - 1].transform.localPosition;
		UnityEngine.Vector3		startPos = NumberSprites [0].transform.localPosition;

		BoundsNumber.xMin = -halfW;
		BoundsNumber.xMax = halfW;
		BoundsNumber.yMin = halfH;
		BoundsNumber.yMax = -halfH;

		Bounds = BoundsNumber;
		Bounds.xMin += endPos.x;
		Bounds.xMax += startPos.x;
		Bounds.yMin += endPos.y;
		Bounds.yMax += endPos.y;

		if (ManualPosLeft != float.MaxValue)
			Bounds.xMin = ManualPosLeft;
		else
			ManualPosLeft = Bounds.xMin;

		if (ManualPosRight != float.MaxValue)
			Bounds.xMax = ManualPosRight;
		else
			ManualPosRight = Bounds.xMax;

		// 間隔自動算出
		if (1 < NumberSprites.Count)
		{
			float	boundW = Bounds.width;
			float	nowSetW = (boundW - (sizeW * NumberSprites.Count));

			PaddingWidth = nowSetW / (NumberSprites.Count - 1);
		}
		else
		{
			PaddingWidth = 0;
		}
	}

	/// <summary>
	/// Redraws InitValue, replacing whatever Value currently holds.
	/// </summary>
	public void Refresh ()
	{
		// 最初のInitをスタートで実施するため、最初にInit内でValueが参照されると何もセットされない
		ForceSetValue((uint)InitValue);
	}
	#endregion
	
	
	#region UnityMonoBehaviourOverride
	/// <summary>
	/// Before Init, Length is 0, so nothing is touched. After Init only used slots are shown; the
	/// rest stay hidden.
	/// </summary>
	private void OnEnable ()
	{
		for (int i = 0; i < Length; i++)
		{
			NumberSprites [i].gameObject.SetActive (true);
		}
	}
	private void OnDisable ()
	{
		for (int i = 0; i < Length; i++)
		{
			if (NumberSprites[i].gameObject != null)
				NumberSprites[i].gameObject.SetActive (false);
		}
	}
	#endregion



	#region Virtual
	/// <summary>
	/// This is an override point. Returning null excludes that child from the digits; here only
	/// children with a UISprite count.
	/// </summary>
	protected virtual UICache CreateNumberObject(UnityEngine.Transform tc, int digit)
	{
		UISprite	sprite = tc.GetComponent<UISprite>();
		if (null != sprite)
		{
			return new UICache (sprite.gameObject);
		}
		return null;
	}
	
	/// <summary>
	/// The number must be 0 to 9, since it indexes the ten names.
	/// </summary>
	protected virtual void SetSprite(UICache co, uint number)
	{
		co.sprite.spriteName = NumberSpriteNames [number];
	}
	#endregion
}
