using UnityEngine;

// Particle system prefabs can include children, and we're using such a configuration, 
// but when these particles systems get destroyed... the children stay around.
// 
// This can lead to a Unity crash of some kind related to zero dereferencing,
// so what we'll do is have a container for the effect is inserted, and it will destroy
// itself when the only child left on it is itself. It runs on Update instead of
// LateUpdate, so it can only be called properly on the next refresh after
// the particle system is destroyed. The behavior with the particle systems isn't consistent with
// run-time instantiation and game-placed systems, but as long as we don't need more than one
// of these per level, this appears to be functional.

public class ParticleContainer : MonoBehaviour {
	/// <summary>
	/// Destroys the container once no ParticleEmitter remains anywhere under it, counting itself,
	/// which can happen no sooner than the frame after the last system goes.
	/// </summary>
	public virtual void Update () {
		if (this.gameObject.GetComponentsInChildren(typeof(ParticleEmitter)).Length == 0) 
			Object.Destroy(this.gameObject);
	}
}
