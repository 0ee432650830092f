/*
 * Until it hits something, Update moves the hook's CharacterController by the velocity
 * Rope.DoLaunch sets. On the first controller hit it pins itself at the hit point, makes its
 * Rigidbody kinematic, calls Hook on the owner's Rope, spawns a particle, then destroys this
 * component and its controller so it stays put as the rope's anchor.
 */
using UnityEngine;

[System.Serializable]
[RequireComponent (typeof (Rigidbody), typeof (CharacterController))]

public class HookLatch : MonoBehaviour {
    public GameObject parentObj;    
    public Vector3 velocity;
    public GameObject hookParticle;
    private CharacterController controller;

    public void Awake() {
        controller = (CharacterController)gameObject.GetComponent(typeof(CharacterController));
    }

    public void OnControllerColliderHit(ControllerColliderHit hit) {
        transform.position = hit.point + 0.01f * controller.velocity;
        rigidbody.isKinematic = true;
        velocity = Vector3.zero;
        ((Rope)parentObj.gameObject.GetComponent(typeof(Rope))).Hook();
        Instantiate(hookParticle, transform.position + hookParticle.transform.position.z * Vector3.forward - transform.position.z * Vector3.forward, Quaternion.identity);
        Destroy(this);
        Destroy(controller);
    }

    // Update is called once per frame
    public void Update () {
        controller.Move (velocity * Time.deltaTime);
    }
}
