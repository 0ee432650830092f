/*
 * Holds five sound clip references set in the inspector, with no behaviour of its own.
 */
using UnityEngine;

public class SFX : MonoBehaviour {
	
	public	AudioClip cannonShot;
	public	AudioClip ropeShot;
	public	AudioClip ropeAttach;
	public	AudioClip wallBounce;
	public	AudioClip hop;
}
