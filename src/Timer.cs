using UnityEngine;

// General purpose timer

[System.Serializable]
public class Timer {
	public float duration;
	
	public float current;

	/// <summary>
	/// The timer counts down from duration, so Reset makes it not done.
	/// </summary>
	public virtual void Reset() {
		current = duration;
	}
	
	public virtual void SetDuration(float newDuration) {
		this.duration = newDuration;
		Reset();
	}
	
	// query state
	public virtual bool IsDone() {
		return(current <= 0);
	}
	
	// linear timer. returns true when done.
	public virtual bool Update() {
		// Current is clamped at zero so that IsDone is stable and lerps never go below zero.
		if (IsDone()) return(true); else {
			current -= Time.deltaTime;
			current = Mathf.Max(current, 0);
			return(IsDone());
		}
	}
	
	// use instead if you are using fixed-update
	public virtual bool UpdateFixed() {
		// Unlike Update, this also subtracts when already done; the clamp keeps the value at zero.
		current -= Time.fixedDeltaTime;
		current = Mathf.Max(current, 0);
		return(IsDone());
	}
}
