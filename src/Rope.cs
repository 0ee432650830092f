/*
 * Runs a unit's rope: Launch either jumps first and leaves Update to fire DoLaunch once falling,
 * or shoots at once; DoLaunch spawns a hook that HookLatch moves. When the hook latches it calls
 * Hook, which joints the unit to it and hands motion to the Rigidbody, while Update tracks facing
 * and a stability timer. Release and KillRope hand a velocity to the member LevelLogic's
 * PromoteMember returns. LateUpdate draws the LineRenderer between unit and hook.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (CharacterController), typeof (SphereCollider))]
[RequireComponent (typeof (walk_ai))]
public class Rope : MonoBehaviour {
    public float gravity = 1.0f;
    public float shotPower = 2.0f;
    public float angle = 45.0f;
    public float speedBoost = 1.5f;

	public float ropeBounciness = 0.5f;
	public float ropeDamper = 1.0f;
	public float ropeMinLength = 0.3f;
	public float ropeMaxLength = 3.0f;

    public Vector3 jumpVector;
    public float launchYVel = -1;
    public float jumpMagnitude = 5;

	public GameObject hook;
	public GameObject ropeShot;
	public float shotParticleSpawnDist = 0.75f;

    public bool isLaunched;
    public bool isHooked;

    public bool isJumping;
    
    private CharacterController controller;
	private walk_ai walkAi;
    private Vector3 velocity;    
    
    private GameObject hookInstance;
    private GameObject hinge;
    private LineRenderer line;
    
    public float stableTimerDuration = 1;
    public float stableSpeed = 0.1f;
    private float stableTimer;
    public float flipSpeed = 0.1f;
    
    /// <summary>
    /// These index anims, so it needs at least ten entries; LAUNCH_R and SHOOT_L are passed to
    /// UnitAnimation.IsPlaying as the ends of this 6–9 run.
    /// </summary>
    const int LAUNCH_R = 6;
    const int LAUNCH_L = 7;
    const int SHOOT_R = 8;
    const int SHOOT_L = 9;

    public SpriteAnimation[] anims;
    public int currentAnim = 0;

    private bool isTouching;

    private Vector3? lastPos;

    // Use this for initialization
    public void Start () {        
        controller = (CharacterController)gameObject.GetComponent(typeof(CharacterController));
		walkAi = (walk_ai)gameObject.GetComponent(typeof(walk_ai));
        line = (LineRenderer)gameObject.GetComponent(typeof(LineRenderer));

        //set up anims
        foreach (SpriteAnimation anim in anims) {
            anim.Start();
        }
        UpdateAnimations();
    }
    
    /// <summary>
    /// Ignored once walkAi is used. On ground it only jumps, with jumpVector mirrored by direction,
    /// and sets isJumping so Update fires DoLaunch once vertical velocity drops below launchYVel;
    /// in the air it shoots at once.
    /// </summary>
    public void Launch() {   
		if ( walkAi.isUsed ) return;
		if ( walkAi.CanJumpOffGround() ) {
            walkAi.velocity = jumpVector;
			walkAi.velocity.x *= walkAi.direction;
            isJumping = true;
            
            if (walkAi.direction > 0) currentAnim = LAUNCH_R;
            else currentAnim = LAUNCH_L;
            anims[currentAnim].Reset();
        } else {
            DoLaunch();
        }
    }
    
    public void DoLaunch() {
        // Seeds the Rigidbody with walk_ai's velocity so motion carries over when Hook hands
        // control to physics.
        rigidbody.velocity = walkAi.velocity;
        Quaternion shotRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // With angle 45 and direction −1, launchDir becomes (−0.71, 0.71), then (−1.41, 1.41)
        // after shotPower 2; the particle offset uses the unscaled direction.
        Vector3 launchDir = shotRotation * Vector3.right;
        launchDir.x *= walkAi.direction;
        Vector3 particleDir = launchDir;

        hookInstance = (GameObject)Instantiate(hook, transform.position, Quaternion.identity);
        ((HookLatch)hookInstance.gameObject.GetComponent(typeof(HookLatch))).parentObj = gameObject;
        launchDir *= shotPower;

        ((HookLatch)hookInstance.gameObject.GetComponent(typeof(HookLatch))).velocity = launchDir;        
        isLaunched = true;
        line.enabled = true;

        Instantiate(ropeShot, transform.position + ropeShot.transform.position.z * Vector3.forward - transform.position.z * Vector3.forward + particleDir * shotParticleSpawnDist, Quaternion.identity);
        if (walkAi.direction > 0) currentAnim = SHOOT_R;
        else currentAnim = SHOOT_L;
        anims[currentAnim].Reset();

        MusicManager.GetInstance().PlayRopeShot();
    }
    
    /// <summary>
    /// Locks the joint's x motion and limits y and z to the given length, floored at ropeMinLength
    /// (0.1 becomes 0.3); linearLimit is a struct, so each edit is written back to the joint.
    /// </summary>
    public ConfigurableJoint MakeJoint(float length) {
        ConfigurableJoint joint = (ConfigurableJoint) gameObject.AddComponent(typeof(ConfigurableJoint));
		joint.anchor = Vector3.zero;
		joint.axis = Vector3.down;
		joint.secondaryAxis = Vector3.back;
		
		joint.xMotion = ConfigurableJointMotion.Locked;
		joint.yMotion = ConfigurableJointMotion.Limited;
		joint.zMotion = ConfigurableJointMotion.Limited;

		joint.angularXMotion = ConfigurableJointMotion.Free;
		joint.angularYMotion = ConfigurableJointMotion.Free;
		joint.angularZMotion = ConfigurableJointMotion.Locked;

        var linLimit = joint.linearLimit;
        
        linLimit.limit = Mathf.Max(length, ropeMinLength);
        joint.linearLimit = linLimit;
        
        linLimit = joint.linearLimit;
        linLimit.bounciness = ropeBounciness;
        joint.linearLimit = linLimit;
        
        linLimit = joint.linearLimit;
        linLimit.damper = ropeDamper;
        joint.linearLimit = linLimit;
 
        return joint;
    }
        
    /// <summary>
    /// Before latching this just kills the rope. Once hooked it hands the promoted member this
    /// body's velocity plus a bonus: mirrored jumpVector normally, zero after stableTimerDuration
    /// of stability, or speedBoost times the velocity when fast and falling or rising quickly.
    /// Example: (4, −4) has magnitude 5.66 &gt; 5 with y &lt; 0, so the member gets (10, −10).
    /// </summary>
    public void Release() {
        if (!isLaunched) { //If you didn't hit anything     
            KillRope();   
        } else if (!isHooked) { //If you still have the hook
            KillRope();
        } else { //If you hit something then release it    
            GameObject newWeebo = LevelLogic.GetInstance().PromoteMember();
            if ( newWeebo == null ) return;
                            
            var bonusVel = jumpVector;
            bonusVel.x *= walkAi.direction;
            if (rigidbody.velocity.magnitude > jumpMagnitude && (rigidbody.velocity.y < 0 || rigidbody.velocity.y > jumpMagnitude)) {
                bonusVel = speedBoost * rigidbody.velocity;
            } else if (stableTimer >= stableTimerDuration) {
                bonusVel = Vector3.zero;
            }

			((walk_ai)newWeebo.gameObject.GetComponent(typeof(walk_ai))).velocity = rigidbody.velocity + bonusVel;
        }
    }

    /// <summary>
    /// Velocity is read before promoting; if no member is promoted nothing is torn down, otherwise
    /// the unit is marked used, the hook destroyed and this component disabled, stopping its Update
    /// and LateUpdate.
    /// </summary>
    public void KillRope() {         
        Vector3 weeboVel = walkAi.velocity;
        GameObject newWeebo = LevelLogic.GetInstance().PromoteMember();
        if ( newWeebo == null ) return;
        ((walk_ai)newWeebo.gameObject.GetComponent(typeof(walk_ai))).velocity = weeboVel;
		walkAi.isUsed = true;
        line.enabled = false;
        Destroy(hookInstance);        
        enabled = false;
    }
    

    // Update is called once per frame
    public void Update () {     
        //Do the delayed launch into a double-jump, so the animation doesn't look so jerky.  
        if ( isJumping && walkAi.velocity.y < launchYVel ) {
            DoLaunch();
            isJumping = false;
        }
        
        if (isLaunched && !isHooked) {
            // A hook still in flight farther than ropeMaxLength from the unit ends the shot.
            if (Vector3.Distance(transform.position, hookInstance.transform.position) > ropeMaxLength) {
                KillRope();            
            }
        }

        if (isLaunched && isHooked) {
            // Zero horizontal velocity counts as facing left.
            walkAi.direction = (rigidbody.velocity.x <= 0) ? -1 : 1;                
            // Any frame that is fast and not touching restarts the stability count Release checks.
            if (rigidbody.velocity.magnitude <= stableSpeed || isTouching) {
                stableTimer += Time.deltaTime;
            } else {
                stableTimer = 0;
            }
        }

		if ( !walkAi.isPaused ) UpdateAnimations();
    }
    
    public void UpdateAnimations() {
        if (!UnitAnimation.IsPlaying(anims, currentAnim, LAUNCH_R, SHOOT_L))
            currentAnim = UnitAnimation.Pick(walkAi, ref lastPos, (int)RopeAnimation.UsedRight, walkAi.isUsed);
        UnitAnimation.Show(gameObject, anims[currentAnim]);
    }

    /// <summary>
    /// Called by the hook when it latches: the unit hangs from it on a joint, and its motion passes
    /// from walk_ai to the Rigidbody that DoLaunch gave walk_ai's velocity.
    /// </summary>
    public void Hook() {
        isHooked = true;
        // The joint length is the current distance, so the unit doesn't jerk when the hook
        // latches.
        MakeJoint(Vector3.Distance(transform.position, hookInstance.transform.position)).connectedBody = (Rigidbody)hookInstance.gameObject.GetComponent(typeof(Rigidbody));
        walkAi.enabled = false;
        rigidbody.isKinematic = false;
        MusicManager.GetInstance().PlayRopeAttach();
    }
    
    /// <summary>
    /// One flag for all contacts: any exit clears it even if another contact remains.
    /// </summary>
    public void OnCollisionEnter(Collision collisionInfo) {
        isTouching = true;
    }
    
    public void OnCollisionExit(Collision collisionInfo) {
        isTouching = false;
    }

    public void LateUpdate() {
        if (isLaunched || isHooked) {
            line.SetPosition(0, transform.position + 0.01f * Vector3.forward);    
            line.SetPosition(1, hookInstance.transform.position + 0.01f * Vector3.back);    
        }
    }
}
