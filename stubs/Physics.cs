// Stand-in for the Unity engine's physics (not the engine), plain and in x and y only: a CharacterController
// moves as a box and stops at solid BoxColliders, and entering a trigger is reported to both sides.
// Rigidbodies and joints keep their values and are not simulated.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Collider : Component
	{
		public bool enabled = true;
		public bool isTrigger;

		public virtual Bounds bounds { get { return new Bounds (transform.position, Vector3.zero); } }

		internal static Vector3 Scale (Vector3 a, Vector3 b) { return new Vector3 (a.x * b.x, a.y * b.y, a.z * b.z); }

		internal bool Overlaps (Bounds b)
		{
			Bounds a = bounds;
			return a.min.x < b.max.x && a.max.x > b.min.x && a.min.y < b.max.y && a.max.y > b.min.y;
		}
	}

	public class BoxCollider : Collider
	{
		public Vector3 center;
		public Vector3 size = Vector3.one;

		public override Bounds bounds { get { return new Bounds (transform.position + Scale (center, transform.localScale), Scale (size, transform.localScale)); } }
	}

	/// <summary>
	/// It has no radius, its bounds are a point at the transform, and Move never lets it block,
	/// unlike Unity's sphere.
	/// </summary>
	public class SphereCollider : Collider { }

	public class ControllerColliderHit
	{
		public Collider collider;
		public Vector3 point;
		public Vector3 normal;
	}

	public class Collision { }

	public class CharacterController : Collider
	{
		public Vector3 center;
		public float radius = 0.5f;
		public float height = 2;
		public bool isGrounded;
		public Vector3 velocity;

		// A box of 2 x radius by height about its center.
		public override Bounds bounds { get { return new Bounds (transform.position + Scale (center, transform.localScale), Scale (new Vector3 (2 * radius, height, 2 * radius), transform.localScale)); } }

		static float Along (Vector3 v, int axis) { return axis == 0 ? v.x : v.y; }
		static Vector3 OnAxis (int axis, float length) { return axis == 0 ? new Vector3 (length, 0, 0) : new Vector3 (0, length, 0); }

		/// <summary>
		/// Returns nothing, unlike Unity's Move, which returns CollisionFlags; only entering a
		/// trigger is reported, never OnTriggerStay or OnTriggerExit.
		/// </summary>
		public void Move (Vector3 motion)
		{
			if (!enabled) return;
			List<Collider> others = new List<Collider> ();
			foreach (Collider c in Object.FindObjectsOfType (typeof(Collider)))
				if (c.enabled && c.gameObject != gameObject) others.Add (c);
			List<Collider> inside = others.FindAll (c => c.isTrigger && Overlaps (c.bounds));
			List<ControllerColliderHit> hits = new List<ControllerColliderHit> ();
			Vector3 start = transform.position;
			isGrounded = false;
			for (int axis = 0; axis < 2; ++axis) {
				float step = Along (motion, axis);
				ControllerColliderHit hit = null;
				Bounds me = bounds;
				foreach (Collider c in others) {
					if (c.isTrigger || !(c is BoxCollider)) continue;
					Bounds box = c.bounds;
					float meMin = Along (me.min, axis), meMax = Along (me.max, axis), boxMin = Along (box.min, axis), boxMax = Along (box.max, axis);
					// Only a box beside this one across the other axis can stop it.
					int across = 1 - axis;
					if (Along (me.min, across) >= Along (box.max, across) - 1e-4f || Along (me.max, across) <= Along (box.min, across) + 1e-4f) continue;
					float limit = step;
					if (step > 0 && meMax <= boxMin + 1e-4f) limit = Math.Min (step, boxMin - meMax);
					else if (step < 0 && meMin >= boxMax - 1e-4f) limit = Math.Max (step, boxMax - meMin);
					if (limit == step) continue;
					step = limit;
					Vector3 normal = OnAxis (axis, -Math.Sign (Along (motion, axis)));
					Vector3 point = me.center + Scale (normal, me.size * -0.5f) - normal * Math.Abs (step);
					hit = new ControllerColliderHit { collider = c, point = point, normal = normal };
				}
				transform.position += OnAxis (axis, step);
				if (hit != null) {
					hits.Add (hit);
					if (hit.normal.y > 0) isGrounded = true;
				}
			}
			transform.position += new Vector3 (0, 0, motion.z);
			velocity = (transform.position - start) / Time.deltaTime;
			foreach (ControllerColliderHit hit in hits) Engine.Send (gameObject, "OnControllerColliderHit", hit);
			foreach (Collider c in others)
				if (c.isTrigger && !inside.Contains (c) && Overlaps (c.bounds)) {
					Engine.Send (c.gameObject, "OnTriggerEnter", this);
					Engine.Send (gameObject, "OnTriggerEnter", c);
				}
		}
	}

	public class Rigidbody : Component
	{
		public Vector3 velocity;
		public bool isKinematic;
	}

	public enum ConfigurableJointMotion { Locked, Limited, Free }

	public struct SoftJointLimit
	{
		public float limit, bounciness, damper;
	}

	public class ConfigurableJoint : Component
	{
		public Rigidbody connectedBody;
		public Vector3 anchor, axis, secondaryAxis;
		public ConfigurableJointMotion xMotion, yMotion, zMotion, angularXMotion, angularYMotion, angularZMotion;
		public SoftJointLimit linearLimit;
	}
}
