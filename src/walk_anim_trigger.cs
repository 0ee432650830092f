/*
 * Tracks jump state: JumpStart sets both flags, and JumpEnd leaves jumpTriggered set.
 */
using UnityEngine;

[System.Serializable]
public class walk_anim_trigger : MonoBehaviour
{
	public bool isJumping = false;
	private walk_ai walkAi;
	
	public bool jumpTriggered = false;
	
	public void JumpStart ()
	{
		isJumping = true;
		jumpTriggered = true;
	}
	
	public void JumpEnd ()
	{
		isJumping = false;
	}
}
