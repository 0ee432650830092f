/*
 * Moves this object in x by the camera's pan since Start, scaled by the inverse of its depth, plus
 * a sine sway with a random phase.
 */
using UnityEngine;

// This takes a background and gives it a parallax effect through scripting.

public class Parallax : MonoBehaviour {
	public float swayAmount;
	public float swaySpeed;
	
	Camera cam;
	float speed;
	float camCenter;
	float center;
	float phase;
	
	public virtual void Start () {
		cam = (Camera)GameObject.FindObjectOfType(typeof(Camera));
		camCenter = cam.transform.position.x;
		center = transform.position.x;
		// A depth of 4 gives speed 0.25, so a 4-unit camera pan moves the background 1 unit.
		speed = 1 / transform.position.z;
		phase = Random.Range( -1.0F, 1.0F );
	}
	
	public virtual void Update () {
		Vector3 pos = transform.position;
		pos.x = center + (cam.transform.position.x - camCenter) * speed + 
								Mathf.Sin( ( Time.realtimeSinceStartup * swaySpeed ) - (phase * Mathf.PI) ) * speed * swayAmount;
		transform.position = pos;
	}
}
