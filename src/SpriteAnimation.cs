using UnityEngine;

// This is a new design that's going to allow multiple animations to be in effect on a sprite at once by referring to a set of these.

[System.Serializable]
public class SpriteAnimation {
	public string name; // optional
	
	float startTime;
	public bool isComplete = false;
	public bool playOnce;
	
	public Texture2D[] frames;
	public float[] timing;
	
	// the following are computed at runtime
	public float timingTotal;
	public float currentTime;
	public Texture2D currentFrame;
	public int currentIdx = 0;
	
	/// <summary>
	/// Start must run before Update so that timingTotal is set; timing needs one entry per frame.
	/// </summary>
	public virtual void Start () {
		timingTotal = 0;
		for (int i = 0; i < timing.Length; ++i) timingTotal += timing[i];
		
		Reset();
		SetCurrentFrame();
	}
	
	public virtual void Update () {
		SetCurrentFrame();
	}
	
	public virtual void Reset () {
		startTime = Time.timeSinceLevelLoad;
		isComplete = false;
		currentIdx = 0;
		currentTime = 0;
	}
	
	public virtual void Randomize () {
		// Moves the start back by a random fraction of one cycle so copies run out of phase.
		startTime = Time.timeSinceLevelLoad - (timingTotal * Random.Range(0f,1f));
	}
	
	public virtual void SetCurrentFrame () {
		currentTime = Time.timeSinceLevelLoad - startTime;
		
		if (currentTime >= timingTotal ) {
			isComplete = true;
			
			if (playOnce) {
				currentFrame = frames[frames.Length - 1];
				return;
			}
		}
		
		// With zero total time or a single frame, the first frame is shown.
		if (timingTotal == 0 || frames.Length == 1) {
			currentFrame = frames[0];
			return;
		}
		
		currentIdx = 0;
		currentTime = ModulusF(currentTime, timingTotal);
		
		// Finds the frame whose cumulative end time reaches the loop time. With timing {0.1, 0.2}
		// and time 0.25, this picks frame 1.
		for (float runningTime = timing[0]; runningTime < currentTime; runningTime += timing[currentIdx]) currentIdx++;
		currentFrame = frames[currentIdx];
		}
		
	public virtual float ModulusF(float dividend, float divisor) {
		// A float remainder by truncation; for example, 7.5 mod 2 gives 1.5.
		int quotient = (int)(dividend/divisor);
		return(dividend - (quotient*divisor));
	}
}
