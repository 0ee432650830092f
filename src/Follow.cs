/*
 * Makes a unit trail its target by recording the target's positions and steering walk_ai toward
 * the older ones. In close mode it instead pulls the unit onto a leader and shrinks it. Update
 * writes walkAi.targetPos and sets hasTarget every frame, which walk_ai's LateUpdate consumes.
 * LateUpdate draws the tether line.
 */
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
[RequireComponent(typeof(walk_ai))]
[RequireComponent(typeof(CharacterController))]
[RequireComponent(typeof(Rigidbody), typeof(LineRenderer))]
public class Follow : MonoBehaviour
{
	public GameObject target;
	public float leadTime = 5f;
	public GameObject leader;
	public Vector3 prevScale;
	public float minSpacing = 0.5f;
	public float maxSpacing = 1;
	public bool isFollowingClose = false;
	public float clumpSpeed = 0.4f;
	
	public GameObject landParticle;
	public float landSpeed = 0.3f;
	public Vector3 lineDrawOffset;
	
	private Array targetPositions = new Array ();
	
	private CharacterController controller;
	private walk_ai walkAi;
	private LineRenderer line;
	
	public void Start ()
	{
		// Thirty copies of the start position keep the unit put until the target moves at least
		// minSpacing away.
		Vector3 startPos = GetBottomAdjustedPos(target);
		
		for (int i = 0; i < 30; ++i)
			targetPositions.push (startPos);
		
		walkAi = (walk_ai)gameObject.GetComponent (typeof(walk_ai));
		walkAi.targetPos = startPos;
		
		line = (LineRenderer)gameObject.GetComponent (typeof(LineRenderer));
	}

	public void OnControllerColliderHit(ControllerColliderHit hit)
	{
		
	}
	
	public void Update ()
	{
		if (!target)
			return;
		
		Vector3 targetPos = GetBottomAdjustedPos(target);
		
		targetPositions.push (targetPos);
		// Drops recorded points farther than maxSpacing from the target. In close mode it drops
		// all of them, including the one just pushed.
		while (targetPositions.length > 0 && (Vector3.Distance(targetPos, (Vector3)targetPositions[0]) > maxSpacing || isFollowingClose))
				targetPositions.shift ();
			
		walkAi.isFollowingClose = isFollowingClose;
		
		if (isFollowingClose)
		{
			Vector3 leaderPos = GetBottomAdjustedPos(leader);
			float dist = Vector3.Distance(transform.position, leaderPos);
			if (dist > 0.001f)
			{
				// Scale never exceeds prevScale.x and shrinks as the gap closes. A gap of 0.4 with
				// prevScale.x 1 gives 0.6.
				dist = Mathf.Min(prevScale.x, dist * 1.5f);
			
				walkAi.targetPos = Vector3.Lerp(transform.position, leaderPos, clumpSpeed);
				walkAi.direction = ((walk_ai)leader.gameObject.GetComponent(typeof(walk_ai))).direction;
				transform.localScale = dist * Vector3.one;
			}
		}
		else if (targetPositions.length > 0 && Vector3.Distance(targetPos, (Vector3)targetPositions[0]) >= minSpacing)
			walkAi.targetPos = (Vector3)targetPositions.shift ();
		else if (((walk_ai)target.gameObject.GetComponent(typeof(walk_ai))).CanJumpOffGround ())
			walkAi.targetPos.y = GetBottomAdjustedPos(target).y;
		
		// walk_ai clears this flag in its LateUpdate, so it must be renewed every frame.
		walkAi.hasTarget = true;
	}

	public void LateUpdate ()
	{
		if (isFollowingClose || walkAi.isVictorious)
			line.enabled = false;
		else
			line.enabled = true;
		
		line.SetPosition (0, transform.position + Vector3.forward*0.1f + lineDrawOffset);
		line.SetPosition (1, target.transform.position);
	}
	
	public Vector3 GetBottomAdjustedPos (GameObject target)
	{
		CharacterController controller = (CharacterController)gameObject.GetComponent (typeof(CharacterController));
		CharacterController targetController = (CharacterController)target.gameObject.GetComponent (typeof(CharacterController));
		
		Vector3 targetPos = target.transform.position;
		// Aligns the point one radius below each scaled center. Target radius 0.5 at scale 1
		// against own radius 0.5 at scale 0.5, with both centers at 0, lowers the result by 0.25.
		targetPos.y += targetController.center.y*target.transform.localScale.y - controller.center.y*transform.localScale.y;
		targetPos.y -= targetController.radius*target.transform.localScale.y - controller.radius*transform.localScale.y;
		
		return targetPos;
	}
	
	public Vector3 GetBottomPos ()
	{
		CharacterController controller = (CharacterController)gameObject.GetComponent (typeof(CharacterController));
		Vector3 pos = transform.position;
		pos.y += controller.center.y * transform.localScale.y;
		pos.y -= controller.radius  * transform.localScale.y;
		
		return pos;
	}
}
