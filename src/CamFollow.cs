/*
 * Moves and zooms an orthographic camera after a target carrying walk_ai, leading it by that
 * component's velocity and widening the view with speed. Start takes the initial position and
 * orthographic size as the home view, the widest zoom and the rectangle the view must stay in, and
 * spawns the drift particle at that rectangle's left edge. LateUpdate eases position and size
 * toward their goals, then clamps both to that rectangle; isZoomedOut eases back to the home view.
 */
using UnityEngine;

[System.Serializable]
[AddComponentMenu("Camera-Control/Smooth Follow Ortho")]
public class CamFollow : MonoBehaviour {
	public GameObject target;
	public float distance = 10.0f;
	public Vector3 damping;
	public float minZoom = 1.5f;
	public float maxZoom;
	
	public Vector3 startPos;
	private Rect camBounds;
	
	public Vector3 targetOffset;
	public float velocityScaling = 0.1f;
	public float minSpeed = 1.0f;
    
    public bool isZoomedOut; //false by default
    
    public GameObject driftParticle;
    
    private GameObject particleInstance;
	 
	public void  Start() {
	    maxZoom = camera.orthographicSize;
	    startPos = transform.position;
        camBounds = new Rect(startPos.x - maxZoom * camera.aspect, startPos.y - maxZoom, maxZoom * camera.aspect * 2, maxZoom * 2);
        particleInstance = (GameObject)Instantiate(driftParticle, new Vector3(camBounds.xMin, camBounds.height * 0.5f + camBounds.yMin, transform.position.z + float.Epsilon), driftParticle.transform.rotation);
	}
	 
	public void  LateUpdate() {
	    if (!target) return;
	    var velocity = ((walk_ai)target.gameObject.GetComponent(typeof(walk_ai))).velocity;        
        var shift = new Vector3(targetOffset.x * velocity.x, targetOffset.y * velocity.y, 0.0f);        
        var gotoPos = target.transform.position + shift;
        
        if (isZoomedOut) {
            gotoPos = startPos;
            gotoPos.z = target.transform.position.z;
        }
        
        var pos = transform.position;
	    pos.x = Mathf.Lerp(pos.x, gotoPos.x, damping.x * Time.deltaTime);
	    pos.y = Mathf.Lerp(pos.y, gotoPos.y, damping.y * Time.deltaTime);
	    pos.z = gotoPos.z - distance;
	    
        //zoom
	    var zoom = minZoom + Mathf.Max(velocity.magnitude - minSpeed, 0.0f) * velocityScaling;
        // The line above gives, with default settings, speed 6 → 1.5 + (6 − 1) × 0.1 = 2.0;
        // zooming out replaces it with maxZoom.
        if (isZoomedOut) zoom = maxZoom;
	    zoom = Mathf.Lerp(camera.orthographicSize, zoom, damping.z * Time.deltaTime);
	    zoom = Mathf.Max(zoom, minZoom);
	    zoom = Mathf.Min(zoom, maxZoom);
	    
	    var halfWidth = zoom * camera.aspect;
	    
	    //constrain
	    pos.x = Mathf.Max(camBounds.xMin, pos.x - halfWidth) + halfWidth;
	    // With the Max step above, this keeps every view edge inside camBounds: a left edge 0.5
	    // short of xMin moves the centre right by 0.5.
	    pos.x = Mathf.Min(camBounds.xMax, pos.x + halfWidth) - halfWidth;
	    pos.y = Mathf.Max(camBounds.yMin, pos.y - zoom) + zoom;
	    pos.y = Mathf.Min(camBounds.yMax, pos.y + zoom) - zoom;
	 
	    camera.orthographicSize = zoom;
	    transform.position = pos; 
	    pos.z = gotoPos.z;
	    transform.LookAt(pos);
	}
}
