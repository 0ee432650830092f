// Stand-in for the Unity engine's objects and components (not the engine): only the members that the game calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Object
	{
		public string name;
		[NonSerialized] internal bool destroyed;

		// As in Unity, a destroyed object equals null and tests false.
		public static bool operator == (Object a, Object b)
		{
			bool aNull = (object)a == null || a.destroyed, bNull = (object)b == null || b.destroyed;
			return aNull || bNull ? aNull && bNull : ReferenceEquals (a, b);
		}
		public static bool operator != (Object a, Object b) { return !(a == b); }
		public static implicit operator bool (Object o) { return o != null; }
		public override bool Equals (object o) { return ReferenceEquals (this, o); }
		public override int GetHashCode () { return base.GetHashCode (); }

		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Engine.Instantiate (original, position, rotation); }
		public static void Destroy (Object obj) { Destroy (obj, 0); }
		public static void Destroy (Object obj, float t) { if (obj != null) Engine.destroyQueue.Add (new KeyValuePair<Object, float> (obj, Time.time + t)); }
		/// <summary>
		/// Only a GameObject is accepted here: passing a component throws an InvalidCastException,
		/// while Unity keeps that component's GameObject.
		/// </summary>
		public static void DontDestroyOnLoad (Object target) { ((GameObject)target).kept = true; }
		public static Object FindObjectOfType (Type type) { Object[] all = FindObjectsOfType (type); return all.Length > 0 ? all[0] : null; }

		public static Object[] FindObjectsOfType (Type type)
		{
			List<Object> found = new List<Object> ();
			foreach (GameObject go in Engine.live) {
				if (type.IsInstanceOfType (go)) found.Add (go);
				foreach (Component c in go.components)
					if (type.IsInstanceOfType (c)) found.Add (c);
			}
			return found.ToArray ();
		}
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

	public sealed class GameObject : Object
	{
		public string tag = "Untagged";
		public int layer;
		[NonSerialized] internal List<Component> components = new List<Component> ();
		[NonSerialized] internal bool kept, prefab;
		public Transform transform;

		public GameObject (string name)
		{
			this.name = name;
			transform = new Transform ();
			transform.gameObject = this;
			components.Add (transform);
			Engine.live.Add (this);
		}

		public GameObject gameObject { get { return this; } }
		public ParticleEmitter particleEmitter { get { return (ParticleEmitter)GetComponent (typeof(ParticleEmitter)); } }

		public bool CompareTag (string t) { return tag == t; }
		public T AddComponent<T> () where T : Component { return (T)AddComponent (typeof(T)); }

		// The types that [RequireComponent] names are added first, as in Unity.
		public Component AddComponent (Type type)
		{
			foreach (RequireComponent req in type.GetCustomAttributes (typeof(RequireComponent), true))
				foreach (Type t in new Type[] { req.m_Type0, req.m_Type1 })
					if (t != null && GetComponent (t) == null) AddComponent (t);
			Component c = (Component)Activator.CreateInstance (type);
			c.gameObject = this;
			components.Add (c);
			if (!Engine.building && !prefab) Engine.Awake (c);
			return c;
		}

		public Component GetComponent (Type type) { return components.Find (c => type.IsInstanceOfType (c)); }
		public Component[] GetComponents (Type type) { return components.FindAll (c => type.IsInstanceOfType (c)).ToArray (); }
		public Component GetComponentInChildren (Type type) { Component[] all = GetComponentsInChildren (type); return all.Length > 0 ? all[0] : null; }

		public Component[] GetComponentsInChildren (Type type)
		{
			List<Component> found = new List<Component> (GetComponents (type));
			foreach (Transform child in transform.children) found.AddRange (child.gameObject.GetComponentsInChildren (type));
			return found.ToArray ();
		}

		public void SendMessage (string methodName, SendMessageOptions options)
		{
			if (!Engine.Send (this, methodName) && options == SendMessageOptions.RequireReceiver)
				Debug.LogError ("SendMessage " + methodName + " has no receiver!");
		}

		// A name or a "/root/child" path.
		public static GameObject Find (string name)
		{
			if (!name.Contains ("/")) return Engine.live.Find (go => go.name == name);
			string[] parts = name.TrimStart ('/').Split ('/');
			GameObject found = Engine.live.Find (go => go.transform.parent == null && go.name == parts[0]);
			for (int i = 1; i < parts.Length && found != null; ++i) {
				Transform child = found.transform.children.Find (t => t.gameObject.name == parts[i]);
				found = child == null ? null : child.gameObject;
			}
			return found;
		}
	}

	public class Component : Object
	{
		[NonSerialized] public GameObject gameObject;
		[NonSerialized] internal bool awoken, started;

		public Transform transform { get { return gameObject.transform; } }
		public Camera camera { get { return (Camera)gameObject.GetComponent (typeof(Camera)); } }
		public Rigidbody rigidbody { get { return (Rigidbody)gameObject.GetComponent (typeof(Rigidbody)); } }
		public Collider collider { get { return (Collider)gameObject.GetComponent (typeof(Collider)); } }
		public bool CompareTag (string tag) { return gameObject.CompareTag (tag); }
	}

	// Position is kept in world space; moving a transform moves its children with it.
	public class Transform : Component
	{
		Vector3 worldPosition;
		public Vector3 localScale = Vector3.one;
		/// <summary>
		/// Setting rotation changes only this transform: its children are neither turned nor moved,
		/// unlike Unity, where they turn with their parent.
		/// </summary>
		public Quaternion rotation = Quaternion.identity;
		[NonSerialized] Transform parentTransform;
		[NonSerialized] internal List<Transform> children = new List<Transform> ();

		public Vector3 position {
			get { return worldPosition; }
			set {
				Vector3 delta = value - worldPosition;
				worldPosition = value;
				foreach (Transform child in children) child.position += delta;
			}
		}

		public Transform parent {
			get { return parentTransform; }
			set {
				if (parentTransform != null) parentTransform.children.Remove (this);
				parentTransform = value;
				if (value != null) value.children.Add (this);
			}
		}

		// The stand-in draws nothing, so the view direction is not kept.
		public void LookAt (Vector3 worldPosition) { }
	}

	public class Behaviour : Component
	{
		bool isEnabled = true;

		public bool enabled {
			get { return isEnabled; }
			set {
				bool was = isEnabled;
				isEnabled = value;
				// Only disabling sends a message; enabling again sends no OnEnable here, unlike
				// Unity.
				if (was && !value && awoken && !gameObject.destroyed) Engine.Call (this, "OnDisable");
			}
		}
	}

	public class MonoBehaviour : Behaviour { }

	[AttributeUsage (AttributeTargets.Class, AllowMultiple = true, Inherited = true)]
	public class RequireComponent : Attribute
	{
		public Type m_Type0, m_Type1;

		/// <summary>
		/// Unity also has a three-type constructor; here at most two types can be named.
		/// </summary>
		public RequireComponent (Type requiredComponent) { m_Type0 = requiredComponent; }
		public RequireComponent (Type requiredComponent, Type requiredComponent2) { m_Type0 = requiredComponent; m_Type1 = requiredComponent2; }
	}

	public class AddComponentMenu : Attribute
	{
		public AddComponentMenu (string menuName) { }
	}

	[AttributeUsage (AttributeTargets.Method)]
	public class ContextMenu : Attribute
	{
		public string menuItem;

		public ContextMenu (string itemName) { menuItem = itemName; }
	}
}
