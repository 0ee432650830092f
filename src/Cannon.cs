/*
 * Turns a walking unit into a launcher. Launch stops its walking, clumps the group and starts a
 * countdown, and LateUpdate calls Fire when the countdown ends. Fire promotes a group member,
 * gives that member an angled velocity and marks this unit as used. Launch and fire animations
 * play to the end before the walk-state choice resumes.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent(typeof(walk_ai))]
[RequireComponent(typeof(CharacterController))]
public class Cannon : MonoBehaviour
{
	public float gravity = 1f;
	public float shotPower = 2.0f;
	public float angle = 60.0f;
	public float rotateSpeed = 8.0f;
	public GameObject shotParticle;
	public float shotParticleSpawnDist = 0.75f;
	public float launchTimerDuration = 1.5f;
	
	private float launchTimer;
	
	private bool isLaunched = false;
	
	private CharacterController controller;
	private walk_ai walkAi;
	
	private Vector3 velocity;
	
	public SpriteAnimation[] anims;
	public int currentAnim;
	
	private Vector3? lastPos;

	public void Start ()
	{
		controller = (CharacterController)gameObject.GetComponent (typeof(CharacterController));
		walkAi = (walk_ai)gameObject.GetComponent (typeof(walk_ai));

		foreach (SpriteAnimation anim in anims)
			anim.Start ();
		
		UpdateAnimations ();
	}
	
	public void Launch ()
	{
		// Further calls are ignored while a launch is pending, and after firing until the cannon
		// lands.
		if (isLaunched)
			return;
		
		walkAi.enabled = false;
		
		LevelLogic.GetInstance().Clump ();
		
		isLaunched = true;
		launchTimer = launchTimerDuration;

		if (walkAi.direction > 0)
			currentAnim = (int)CannonAnimation.LaunchRight;
		else
			currentAnim = (int)CannonAnimation.LaunchLeft;
		
		anims[currentAnim].Reset ();
		
		MusicManager.GetInstance().PlayCannonRaise();
	}
	
	public void Fire ()
	{
		LevelLogic.GetInstance().Unclump ();
		
		GameObject obj = LevelLogic.GetInstance().PromoteMember ();
		if (obj == null)
		{
			walkAi.enabled = true;
			isLaunched = false;
			return;
		}
		
		// With angle 60 the base direction is (0.5, 0.866). Facing left flips x, and shotPower 2
		// then yields (±1, 1.73).
		Quaternion shotRotation = Quaternion.AngleAxis (angle, Vector3.forward);
		Vector3 dir = shotRotation * Vector3.right;
		dir.x *= walkAi.direction;
		Vector3 offsetDir = dir;
		
		dir *= shotPower;
		
		((walk_ai)obj.gameObject.GetComponent (typeof(walk_ai))).velocity = dir;
		
		walkAi.enabled = true;
		walkAi.velocity = Vector2.zero;
		walkAi.isUsed = true;
		
		// The particle takes the prefab's own z with this unit's x and y, moved along the unscaled
		// shot direction by shotParticleSpawnDist.
		Instantiate (shotParticle, transform.position + shotParticle.transform.position.z*Vector3.forward - transform.position.z*Vector3.forward 
			+ offsetDir*shotParticleSpawnDist, Quaternion.identity);

		if (walkAi.direction > 0)
			currentAnim = (int)CannonAnimation.FireRight;
		else
			currentAnim = (int)CannonAnimation.FireLeft;
		
		anims[currentAnim].Reset ();
		
		MusicManager.GetInstance().PlayCannonShot();
	}
	
	public void Update ()
	{
		if (!walkAi.isPaused)
			UpdateAnimations ();
	}
	
	public void UpdateAnimations ()
	{
		// Any animation in the launch-to-fire index range keeps playing until it finishes.
		if (!UnitAnimation.IsPlaying (anims, currentAnim, (int)CannonAnimation.LaunchRight, (int)CannonAnimation.FireLeft))
			currentAnim = UnitAnimation.Pick (walkAi, ref lastPos, (int)CannonAnimation.UsedRight, walkAi.isUsed);
		UnitAnimation.Show (gameObject, anims[currentAnim]);
	}
	
	public void LateUpdate ()
	{
		if (launchTimer > 0)
		{
			launchTimer -= Time.deltaTime;
			if (launchTimer <= 0)
				Fire ();
		}
		
		if (!isLaunched)
			return;
		
		// isLaunched clears only once the fired cannon is back on the ground.
		if (controller.isGrounded && walkAi.isUsed)
			isLaunched = false;
	}
}
