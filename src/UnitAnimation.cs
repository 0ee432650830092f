using UnityEngine;

// Frame choice shared by Baby, Cannon and Rope, whose animation enums agree in index order up to
// VictoryLeft; each left-facing animation follows its right-facing one.
public static class UnitAnimation
{
	/// <summary>
	/// Victory once victorious, else the unit's own animation while inState, else walk while it has
	/// moved since the last pick (lastPos), else idle. Followers move in LateUpdate, so their
	/// controller's velocity does not tell.
	/// </summary>
	public static int Pick (walk_ai walkAi, ref Vector3? lastPos, int stateAnimRight, bool inState)
	{
		int left = walkAi.direction > 0 ? 0 : 1;
		bool moved = lastPos.HasValue && Mathf.Abs (walkAi.transform.position.x - lastPos.Value.x) > 0.001f;
		lastPos = walkAi.transform.position;
		if (walkAi.isVictorious)
			return (int)BabyAnimation.VictoryRight + left;
		if (inState)
			return stateAnimRight + left;
		if (moved)
			return (int)BabyAnimation.WalkRight + left;
		return (int)BabyAnimation.IdleRight + left;
	}

	// A launch or fire animation is kept until it is complete.
	public static bool IsPlaying (SpriteAnimation[] anims, int currentAnim, int firstKept, int lastKept)
	{
		return currentAnim >= firstKept && currentAnim <= lastKept && !anims[currentAnim].isComplete;
	}

	// Advances the animation and shows its frame on the body: the unit's own renderer is its LineRenderer.
	public static void Show (GameObject unit, SpriteAnimation anim)
	{
		anim.Update ();
		((MeshRenderer)unit.GetComponentInChildren (typeof(MeshRenderer))).material.mainTexture = anim.currentFrame;
	}
}
