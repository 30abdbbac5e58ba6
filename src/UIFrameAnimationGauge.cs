/*
 * Horizontal gauge built on a UIDynamicSprite. Value, from 0 to 1, gives a width of WidthFull
 * times Value, which UpdateGauge applies to the sprite's rect and scale; it also places Tail at
 * the fill end and sizes Decoration. Init, run from Awake, builds the frame lists from FramePrefex
 * plus FrameNames, and until it does UpdateGauge returns early. Play, Stop and SetFrame control
 * the frame sequence, which Animate advances over time, and Animate runs only when its caller
 * invokes it.
 */
using UnityEngine;
using System.Collections.Generic;

public class UIFrameAnimationGauge : MonoBehaviour
{
	public UIDynamicSprite Sprite;
	public UICache SpriteCache { get; private set; }
	public string[] FrameNames;
	public string FramePrefex = string.Empty;
	public FastArray<UIAtlas.Sprite> Frames;
	public FastArray<string> FrameNameCompletes;
	public float FrameSec = 1f/60f;
	public bool IsNameChange;
	private float mValue = 1f;
	public bool IsAutoWidth = true;
	public float WidthFull = 100f;
	private float mWidth = 100f;

	public int CurrentIndex;

	public UIDynamicSprite Decoration;
	public UICache DecorationCache { get; private set; }
	public float DecorationPaddingStart;
	public float DecorationPaddingLast;

	public UICache Tail;

	public float Value{
		get{
			return mValue;
		}
		set{
			// Mathf.Clamp01 passes NaN through, so the check must come after the clamp.
			value = Mathf.Clamp01(value);
			if(float.IsNaN(value)){
				value = 0f;
			}
			mValue = value;
			mWidth = WidthFull * value;
			UpdateGauge();
		}
	}

	public float Width{
		get{
			return mWidth;
		}
		set{
			// For example, width 50 with WidthFull 100 gives Value 0.5, and widths beyond
			// WidthFull clamp to 1.
			Value = value / WidthFull;
		}
	}

	public void UpdateGauge(){
		// Frames is created only by Init when FrameNames is non-empty, so without frames nothing
		// is resized.
		if(null == Frames){
			return;
		}

		var offset = Sprite.OffsetRect;
		offset.width = mWidth;
		Sprite.OffsetRect = offset;
		
		{
			var transform = SpriteCache.transform;
			var scale = transform.localScale;
			scale.x = mWidth;
			transform.localScale = scale;
		}

		if(Tail != null && Tail.gameObject){
			// The tail shows only for a partial fill and is hidden at empty or full.
			if(0f < Value && Value < 1f){
				var pos = Tail.transform.localPosition;
				pos.x = SpriteCache.transform.localPosition.x + mWidth;
				Tail.transform.localPosition = pos;
				if(!Tail.gameObject.activeSelf){
					Tail.gameObject.SetActive(true);
				}
			}else{
				if(Tail.gameObject.activeSelf){
					Tail.gameObject.SetActive(false);
				}
			}
		}

		if(null != Decoration){
			if(0f < Value){
				// The end padding applies only when full. For example, start 4 and last 6 give
				// 4+60=64 at width 60, and 4+100+6=110 at full with WidthFull 100.
				var width = DecorationPaddingStart + mWidth + (Value == 1f ? DecorationPaddingLast : 0f);
				var decoOffset = Decoration.OffsetRect;
				decoOffset.width = width;
				Decoration.OffsetRect = decoOffset;
				var transform = DecorationCache.transform;
				var scale = transform.localScale;
				scale.x = width;
				transform.localScale = scale;
				if(!DecorationCache.gameObject.activeSelf){
					DecorationCache.gameObject.SetActive(true);
				}
			}else{
				if(DecorationCache.gameObject.activeSelf){
					DecorationCache.gameObject.SetActive(false);
				}
			}
		}
	}

	void Awake(){
		Init ();
	}

	void Start(){
	}

	public void Init(){
		SpriteCache = new UICache(Sprite.gameObject);
		if(null != Decoration){
			DecorationCache = new UICache(Decoration.gameObject);
		}
		if(null != FrameNames && 0 < FrameNames.Length){
			Frames = new FastArray<UIAtlas.Sprite>(FrameNames.Length);
			FrameNameCompletes = new FastArray<string>(FrameNames.Length);
			var atlas = Sprite.atlas;
			for(int i = 0 ; i < FrameNames.Length ; ++i){
				var name = FramePrefex + FrameNames[i];
				FrameNameCompletes.Add(name);
				var idx = atlas.FindSpriteIndex(name);
				// Unknown names are logged and stored as null, so indexes stay aligned with
				// FrameNames.
				if(-1 == idx){
					Debug.LogError("error:" + name);
				}
				Frames.Add(-1 == idx ? null : atlas.spriteList[idx]);
			}

			if(IsAutoWidth){
				WidthFull = Frames[0].outer.width;
			}
			// Recomputed because WidthFull may have just changed, while the current Value is kept.
			mWidth = WidthFull * Value;
			if(Tail != null && Tail.gameObject){
				Tail.Rebuild(Tail.gameObject.activeSelf);
			}
			UpdateGauge();
		}
	}

	public bool IsPlaying { get; private set;}
	public void Play(int startIdx){
		IsPlaying = true;
		CurrentIndex = startIdx;
		DeltaSum = 0f;
	}
	public void Stop(){
		IsPlaying = false;
		DeltaSum = 0f;
	}

	float DeltaSum = 0f;
	public void Animate(){
		if(!IsPlaying){
			return;
		}
		if(null != Frames){
			if(1 < Frames.Count){
				DeltaSum += Time.deltaTime;
				// DeltaSum resets to zero instead of subtracting, so leftover time is dropped and
				// at most one frame advances per call.
				if(DeltaSum >= FrameSec){
					DeltaSum = 0f;
					var idx = CurrentIndex + 1;
					if(idx >= Frames.Count){
						idx = 0;
					}
					SetFrame(idx, false);
				}
			}
		}
	}

	public void SetFrame(int idx, bool force){
		if(null != Frames){
			if(force || idx != CurrentIndex){
				CurrentIndex = idx;
				// By name when IsNameChange is set; otherwise the cached sprite is assigned
				// directly, and null frames are skipped.
				if(IsNameChange){
					Sprite.spriteName = FrameNameCompletes[idx];
				}else{
					var sprite = Frames[idx];
					if(null != sprite){
						Sprite.sprite = sprite;
					}
				}
				// ResetUV sets OffsetRect to the new frame's outer rect, and UpdateGauge then
				// reapplies the current width over it.
				Sprite.ResetUV();
				UpdateGauge();
			}
		}
	}
}
