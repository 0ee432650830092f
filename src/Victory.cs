using UnityEngine;

// Location for a level exit, which have no other function other than
// to mark the end of the level.
public class Victory : MonoBehaviour {
    
    public virtual void OnTriggerEnter(Collider other) {
        if (other.CompareTag("Player")) {
            HookLatch hook = (HookLatch)other.gameObject.GetComponent(typeof(HookLatch));
            
            // refuse to trip if someone is hanging (but let the entire team pass through eventually)
            if (hook == null) {
				walk_ai ai = (walk_ai)other.gameObject.GetComponent(typeof(walk_ai));
				// Assumes every Player without a HookLatch has a walk_ai component; members
				// flagged as used do not count.
				if (!ai.isUsed) LevelLogic.GetInstance().EndLevelPreVictory();
			}
        }
    }
    
    public virtual void OnDrawGizmos() {
        Gizmos.DrawIcon (transform.position, "Exit.png");
    }
}
