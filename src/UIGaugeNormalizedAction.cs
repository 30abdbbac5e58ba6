/*
 * Tweens a normalized gauge value toward a target. Play picks Add or Erase by comparing the new
 * target with the current destination and value, and SetAction records the source, distance and
 * timing. Update_, called with the same clock as Play, eases Value along Pow(progress, accel).
 * Duration scales with distance, and Stop or Set snap to a value and return to None.
 */
using UnityEngine;

/// <summary>ゲージ制御.</summary>
public class UIGaugeNormalizedAction : MonoBehaviour
{
	public enum ACTION_STATE{
		None,
		Add, // 増やす
		Erase, // 減らす
	}
	[HideInInspector] public float ActionSecTimeStart;
	[HideInInspector] public float ActionSecTimeLength;
	[HideInInspector] public float ActionSecTimeEnd;
	public float ActionSecTimeFullLengthAdd = 2f;
	public float ActionAccelAdd = 1.5f;
	public float ActionSecTimeFullLengthErase = 4f;
	public float ActionAccelErase = 1.5f;
	[HideInInspector] public float ValueSource;
	[HideInInspector] public float ValueDelta;
	[HideInInspector] public float ValueDestination;
	[HideInInspector] public float Value;
	[HideInInspector] public ACTION_STATE State;
	public bool IsAction{
		get{
			return (ACTION_STATE.None != State);
		}
	}
	public float ActionSecTimeFullLength{
		get{
			return (State == ACTION_STATE.Add) ? ActionSecTimeFullLengthAdd : ActionSecTimeFullLengthErase;
		}
	}
	public float ActionAccel{
		get{
			return (State == ACTION_STATE.Add) ? ActionAccelAdd : ActionAccelErase;
		}
	}

	public void Set(float value) {
		// Snaps every value and clears timing, leaving no action running.
		Value = ValueSource = ValueDestination = value;
		ValueDelta = 0;
		ActionSecTimeStart = ActionSecTimeLength = ActionSecTimeEnd = 0f;
		State = ACTION_STATE.None;
	}

	public bool Play(float value, float curSecTime){
		float dest = ValueDestination;
		float cur = Value;
		// Already at the target: any running action is ended and false is returned.
		if(value == dest && value == cur){
			if(ACTION_STATE.None != State){
				Stop();
			}
			return false;
		}

		switch(State){
		case ACTION_STATE.None:
			// From rest, direction comes from the destination. For example, dest 0.2 and value 0.7
			// give Add over 0.5.
			if(dest < value){
				State = ACTION_STATE.Add;
				return SetAction(value, value - dest, curSecTime);
			}
			State = ACTION_STATE.Erase;
			return SetAction(value, dest - value, curSecTime);
		case ACTION_STATE.Add:
			// While adding, a target above the destination or the current value keeps adding;
			// otherwise it reverses to Erase, measured from the current Value.
			if(dest < value || cur < value){
				return SetAction(value, value - cur, curSecTime);
			}
			State = ACTION_STATE.Erase;
			return SetAction(value, cur - value, curSecTime);
		case ACTION_STATE.Erase:
			if(dest > value || cur > value){
				return SetAction(value, cur - value, curSecTime);
			}
			State = ACTION_STATE.Add;
			return SetAction(value, value - cur, curSecTime);
		}
		return false;
	}

	static System.Exception except = new System.Exception("BAD DELTA");
	bool SetAction(float value, float delta, float curSecTime){
		ValueSource = Value;
		ValueDelta = delta;
		ValueDestination = value;
		// A negative distance throws the shared static exception.
		if(0f > delta) throw except;
		float FullLength = ActionSecTimeFullLength;
		float Accel = ActionAccel;
		if(delta == 0f || FullLength == 0 || Accel == 0){
			Stop ();
			return false;
		}
		ActionSecTimeStart = curSecTime;
		// Time is proportional to distance. For example, delta 0.5 with a full length of 2 s lasts
		// 1 s.
		ActionSecTimeLength = delta * FullLength;
		ActionSecTimeEnd = ActionSecTimeStart + ActionSecTimeLength;
		return true;
	}

	public void Stop(){
		Set(ValueDestination);
	}

	public void Update_(float curSecTime){
		if(ACTION_STATE.None == State){
			return;
		}

		var elapsedSecTime = curSecTime - ActionSecTimeStart;
		// Past the end, Stop snaps Value to the destination.
		if(elapsedSecTime >= ActionSecTimeLength){
			Stop();
			return;
		}
		var normalized = elapsedSecTime / ActionSecTimeLength;
		// Accel above 1 starts slow. For example, halfway with accel 1.5 gives about 0.354 of the
		// distance.
		var accel = (ActionAccel != 1f) ? Mathf.Pow(normalized, ActionAccel) : normalized;
		var delta = ValueDelta * accel;
		Value = ValueSource + ((State == ACTION_STATE.Add) ? delta : -delta);
	}
}
