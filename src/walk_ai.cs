/*
 * Moves a unit in one of two modes. With no target, or once victorious, Update walks it under
 * gravity and turns it at side walls. With a target, LateUpdate eases it toward targetPos and
 * clears hasTarget. It also records where the unit last touched ground, which CanJumpOffGround
 * compares against.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(CharacterController))]
public class walk_ai : MonoBehaviour
{
	public Vector3 hopVector = new Vector3(0.1f, 5, 0);
	public float moveSpeed = 4.0f;
	public float animSpeed = 1.0f;
	public float gravity = 18;
	public float usedGravity = 5;
	public float jumpOffDistance = 0.1f;
	public float maxSpeed = 9.0f;
	public float landSpeed = 0.3f;
	public GameObject landParticle;
	public GameObject hopParticle;
	public GameObject wallParticle;
	
	public Vector3 velocity = Vector3.zero;
	
	private Vector3 currentPos;
	private CharacterController controller;
	private Animation bodyAnim;
	private walk_anim_trigger bodyAnimTrigger;
	private Material bodyMaterial;
	public int direction = 1;
	
	public Vector3 targetPos;
	public bool hasTarget;
	public float followSpeed = 0.5f;
	
	public bool isUsed;
	public bool isVictorious;
	public bool isFollowingClose;
	
	bool lastGrounded = true;
	Vector3 lastGroundPos;
	
	/// <summary>
	/// Starts paused; OnPauseGame and OnResumeGame toggle it.
	/// </summary>
	public bool isPaused = true;
	
	public void OnPauseGame () { isPaused = true; }
	public void OnResumeGame () { isPaused = false; }
	
	public void Start ()
	{
		currentPos = transform.position;
		controller = (CharacterController)gameObject.GetComponent(typeof(CharacterController));
		bodyAnimTrigger = (walk_anim_trigger)gameObject.GetComponentInChildren (typeof(walk_anim_trigger));
		
		lastGroundPos = transform.position;
	}
	
	public void Update ()
	{
		Vector3 vel = velocity;
		
		if (!hasTarget || isVictorious)
		{
			// Clamps speed, so (12, 9) with magnitude 15 becomes (7.2, 5.4) at maxSpeed 9.
			if (vel.magnitude > maxSpeed)
			{
				vel.Normalize ();
				vel = vel * maxSpeed;
			}
			
			if (!isPaused)
			{
				controller.Move (vel * Time.deltaTime);
			
				// velocity changes after Move, so they take effect next frame.
				if (controller.isGrounded)
				{
					if (isUsed || isVictorious)
						velocity = Vector3.zero;
					else
						velocity = Vector3.down * gravity * Time.deltaTime + Vector3.right * direction * moveSpeed;
				}
				else if (isUsed)
					velocity += Vector3.down * usedGravity * Time.deltaTime;
				else
					velocity += Vector3.down * gravity * Time.deltaTime;
			}
		}
		
		if (controller.isGrounded)
			lastGroundPos = transform.position;
	}
	
	public void OnControllerColliderHit(ControllerColliderHit hit)
    {
		float angle = Vector3.Angle (hit.normal, Vector3.right);
		// A normal within 1° of +x means a wall on the left, so the unit turns right, and within
		// 1° of -x it turns left. Floors near 90° are ignored.
		if (angle < 1)
		{
			direction = 1;
			
			velocity.x = velocity.x * -1;
			
			Instantiate (wallParticle, hit.point + wallParticle.transform.position.z*Vector3.forward - transform.position.z*Vector3.forward, Quaternion.identity);
			MusicManager.GetInstance().PlayWallBounce();
		}
		else if (angle > 179)
		{
			direction = -1;
			
			velocity.x = velocity.x * -1;
			
			Instantiate (wallParticle, hit.point + wallParticle.transform.position.z*Vector3.forward - transform.position.z*Vector3.forward, Quaternion.identity);
			MusicManager.GetInstance().PlayWallBounce();
		}
	}
	
	public void LateUpdate ()
	{
		if (hasTarget && !isVictorious)
		{
			// followSpeed 0.5 closes half the gap per frame, so a gap of (2, 0, 0) moves 1.
			Vector3 move = followSpeed * (targetPos - transform.position);
			
			if (Vector3.Distance (targetPos, transform.position) > 0.01f)
			{
				// Facing changes only when the horizontal gap exceeds 0.01.
				if (Mathf.Abs (targetPos.x - transform.position.x) > 0.01f)
					direction = targetPos.x < transform.position.x ? -1 : 1;
				
				move.z = 0;
				// A 0.02 downward nudge keeps ground contact, and in close mode the nudge is
				// upward.
				if (!isFollowingClose)
					move.y -= 0.02f;
				else
					move.y += 0.02f;
				
				if (!isPaused)
					controller.Move (move);
			}
			
			if (controller.isGrounded)
			{
				lastGroundPos = transform.position;
				velocity = Vector3.down * gravity * Time.deltaTime;
			}
			else
				velocity = Vector3.zero;
			
			hasTarget = false;
		}
	}
	
	public void OnDeath ()
	{
		// Only units not yet used end the level in defeat.
		if (!isUsed)
			LevelLogic.GetInstance().EndLevelDefeat ();
	}
	
	public bool CanJumpOffGround ()
	{
		return Vector3.Distance (lastGroundPos, transform.position) < jumpOffDistance;
	}
	
	public Vector3 GetBottomPos ()
	{
		CharacterController controller = (CharacterController)gameObject.GetComponent (typeof(CharacterController));
		Vector3 pos = transform.position;
		pos.y += controller.center.y * transform.localScale.y;
		pos.y -= controller.radius * transform.localScale.y;
		
		return pos;
	}
}
