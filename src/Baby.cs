/*
 * Picks this follower's sprite animation from its walk_ai state each unpaused frame. While a walk
 * animation plays, it feeds a hop offset into Follow.lineDrawOffset.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(LineRenderer))]
[RequireComponent(typeof(walk_ai), typeof(Follow))]
public class Baby : MonoBehaviour
{
	public SpriteAnimation[] anims;
	public int currentAnim;
	public float hopHeight = 0.3f;
	
	private CharacterController controller;
	private walk_ai walkAi;
	private LineRenderer line;
	private Follow follow;
	
	private Vector3? lastPos;

	public void Start ()
	{
		controller = (CharacterController)gameObject.GetComponent (typeof(CharacterController));
		walkAi = (walk_ai)gameObject.GetComponent (typeof(walk_ai));
		line = (LineRenderer)gameObject.GetComponent (typeof(LineRenderer));
		follow = (Follow)gameObject.GetComponent (typeof(Follow));

		foreach (SpriteAnimation anim in anims)
			anim.Start ();
		
		UpdateAnimations ();
	}

	public void Update ()
	{
		if (!walkAi.isPaused)
			UpdateAnimations ();
	}
	
	public void UpdateAnimations ()
	{
		// The last argument is true once the unit has moved farther than jumpOffDistance from
		// where it last touched ground.
		currentAnim = UnitAnimation.Pick (walkAi, ref lastPos, (int)BabyAnimation.FlyRight, !walkAi.CanJumpOffGround ());
		UnitAnimation.Show (gameObject, anims[currentAnim]);
	}
	
	public void LateUpdate ()
	{
		if (currentAnim == (int)BabyAnimation.WalkRight || currentAnim == (int)BabyAnimation.WalkLeft)
		{
			float curIdx = anims[currentAnim].currentIdx;
			// Frames 0 to 5 map onto half a sine wave. With hopHeight 0.3, frame 2 gives
			// sin(0.4π)·0.3 ≈ 0.285, and frames 0 and 5 or later give about 0.
			curIdx = Mathf.Sin (Mathf.Min(curIdx, 5) / 5 * Mathf.PI) * hopHeight;
			follow.lineDrawOffset = Vector3.up * curIdx;
		}
	}
}
