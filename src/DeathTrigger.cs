/*
 * Sends OnDeath to whatever enters this trigger, without requiring a receiver, and marks it with
 * an editor icon.
 */
using UnityEngine;

[System.Serializable]

public class DeathTrigger : MonoBehaviour {
    public void OnTriggerEnter(Collider other) {
        other.gameObject.SendMessage("OnDeath", SendMessageOptions.DontRequireReceiver);
    }

    public void OnDrawGizmos() {
        Gizmos.DrawIcon(transform.position, "Skull And Crossbones Icon.tif");
    }
}
