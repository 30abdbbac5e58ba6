/*
 * Copies this component's OffsetRect onto a sibling UIDynamicSprite during play. Animating the
 * public field therefore scrolls the sprite's rectangle, with a write only when the value changed
 * since the last copy. ResetUV pulls the sprite's current rectangle back.
 */
using UnityEngine;

[AddComponentMenu("NGUI/UI/Sprite (Dynamic) UV Animation")]
[ExecuteInEditMode]
public class UIDynamicSpriteUVAnimation : MonoBehaviour
{
	public Rect OffsetRect;
	protected UIDynamicSprite sprite;
	protected Rect last = new Rect(0,0,0,0);

	void Start(){
		if(null == sprite){
			sprite = GetComponent<UIDynamicSprite>();
		}
	}

	void Update(){
		if(!Application.isPlaying){
			return;
		}
		if(!enabled || !gameObject.activeInHierarchy){
			return;
		}

		if(null == sprite){
			sprite = GetComponent<UIDynamicSprite>();
		}
		if(last != OffsetRect){
			sprite.OffsetRect = OffsetRect;
			last = OffsetRect;
		}
	}

	public void ResetUV(){
		if(null == sprite){
			sprite = GetComponent<UIDynamicSprite>();
		}
		if(null != sprite){
			OffsetRect = sprite.OffsetRect;
		}
	}
}
