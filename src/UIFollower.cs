using UnityEngine;


/// <summary>
/// Copies the target's local position onto this object every frame.
/// </summary>

public class UIFollower : MonoBehaviour
{
	public GameObject target;
	protected Transform cachedTransform;

	void Start(){
		cachedTransform = transform;
	}

	void LateUpdate () { 
		if(null == target){
			return;
		}

		if(cachedTransform.localPosition != target.transform.localPosition){
			cachedTransform.localPosition = target.transform.localPosition;
		}
	}
}
