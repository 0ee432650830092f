/*
 * Pins the spawn's z to zPos at start and marks it in the editor with an icon.
 */
using UnityEngine;

[System.Serializable]
public class LevelSpawn : MonoBehaviour
{
	public Vector3 startingVelocity;
	public float zPos = 0.1f;

	public void Start ()
	{
		transform.position = new Vector3(transform.position.x, transform.position.y, zPos);
	}
	
	public void OnDrawGizmos ()
	{
		Gizmos.DrawIcon (transform.position, "Player Icon.tif");
	}
}
