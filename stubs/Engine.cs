// Stand-in for the Unity engine's player loop (not the engine): scene loading through registered builders,
// the frame loop, object copies and removal, and calls into the scripts. example/ and the tests drive it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public static class Engine
	{
		public static float frameTime = 0.02f;
		public static List<string> log = new List<string> ();

		internal static List<GameObject> live = new List<GameObject> ();
		internal static List<KeyValuePair<Object, float>> destroyQueue = new List<KeyValuePair<Object, float>> ();
		internal static bool building;
		internal static string pendingLevel;
		static Dictionary<string, Action> scenes = new Dictionary<string, Action> ();
		static Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo> ();

		public static void Print (string line)
		{
			log.Add (line);
			Console.WriteLine (line);
		}

		public static void AddScene (string name, Action build) { scenes[name] = build; }

		// Takes an object and its children out of the running scene: a template for Instantiate that never runs.
		public static GameObject MakePrefab (GameObject go)
		{
			go.prefab = true;
			live.Remove (go);
			foreach (Transform child in go.transform.children) MakePrefab (child.gameObject);
			return go;
		}

		// A fresh engine: no objects, empty PlayerPrefs, time and input at zero.
		public static void Reset ()
		{
			foreach (GameObject go in live.ToArray ()) DestroyNow (go);
			destroyQueue.Clear ();
			pendingLevel = null;
			log.Clear ();
			PlayerPrefs.values.Clear ();
			Time.time = Time.levelStart = 0;
			Input.Reset ();
			GUI.drawn.Clear ();
			Random.source = new System.Random (1);
			Application.loadedLevelName = string.Empty;
			Metrics.API = null;
		}

		public static void LoadLevel (string name)
		{
			if (!scenes.ContainsKey (name)) {
				Debug.LogError ("Level '" + name + "' couldn't be loaded because it has not been added to the build settings.");
				return;
			}
			Print ("Load level " + name);
			foreach (GameObject go in live.ToArray ())
				if (!Root (go).kept) DestroyNow (go);
			Application.loadedLevelName = name;
			Time.levelStart = Time.time;
			building = true;
			try { scenes[name] (); } finally { building = false; }
			foreach (GameObject go in live.ToArray ())
				foreach (Component c in go.components.ToArray ())
					if (!c.awoken) Awake (c);
			DestroyQueued ();
		}

		// One frame: Start where due, then Update, LateUpdate and OnGUI, then removals and a level load.
		public static void Step ()
		{
			Time.time += frameTime;
			foreach (MonoBehaviour mb in Scripts ())
				if (mb.enabled && !mb.started) {
					mb.started = true;
					Call (mb, "Start");
				}
			Run ("Update");
			Run ("LateUpdate");
			GUI.drawn.Clear ();
			// OnGUI runs once per frame here. Unity calls it at least twice per frame (a layout
			// event and a repaint event), so GUI code run here sees only one event per frame.
			Run ("OnGUI");
			Input.EndFrame ();
			DestroyQueued ();
			if (pendingLevel != null) {
				string level = pendingLevel;
				pendingLevel = null;
				LoadLevel (level);
			}
		}

		public static void Run (float seconds)
		{
			for (int frames = (int)Math.Round (seconds / frameTime); frames > 0; --frames) Step ();
		}

		// Runs the [ContextMenu(name)] methods of the scene's scripts; returns how many ran.
		public static int ContextMenu (string name)
		{
			int count = 0;
			foreach (MonoBehaviour mb in Scripts ())
				foreach (MethodInfo m in mb.GetType ().GetMethods ())
					foreach (ContextMenu attr in m.GetCustomAttributes (typeof(ContextMenu), true))
						if (attr.menuItem == name) {
							Invoke (mb, m, new object[0]);
							count++;
						}
			return count;
		}

		static List<MonoBehaviour> Scripts ()
		{
			List<MonoBehaviour> scripts = new List<MonoBehaviour> ();
			foreach (GameObject go in live.ToArray ())
				foreach (Component c in go.components)
					if (c is MonoBehaviour) scripts.Add ((MonoBehaviour)c);
			return scripts;
		}

		static void Run (string message)
		{
			foreach (MonoBehaviour mb in Scripts ())
				if (mb.enabled && mb.started) Call (mb, message);
		}

		internal static void Awake (Component c)
		{
			c.awoken = true;
			// Only Awake is called. Unity follows Awake with OnEnable for an enabled script, which
			// this stub never calls.
			Call (c, "Awake");
		}

		static GameObject Root (GameObject go)
		{
			while (go.transform.parent != null) go = go.transform.parent.gameObject;
			return go;
		}

		// Calls the named method of every script on the object; false when none has it.
		internal static bool Send (GameObject go, string message, params object[] args)
		{
			bool received = false;
			foreach (Component c in go.components.ToArray ())
				if (c is MonoBehaviour) received |= Call (c, message, args);
			return received;
		}

		internal static bool Call (Component c, string message, params object[] args)
		{
			string key = c.GetType ().FullName + "." + message + "/" + args.Length;
			MethodInfo method;
			if (!methods.TryGetValue (key, out method)) {
				for (Type t = c.GetType (); method == null && t != null; t = t.BaseType)
					foreach (MethodInfo m in t.GetMethods (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (m.Name == message && m.GetParameters ().Length == args.Length) method = m;
				methods[key] = method;
			}
			if (method == null) return false;
			Invoke (c, method, args);
			return true;
		}

		// As in Unity, an exception in a script is logged and the frame goes on.
		static void Invoke (Component c, MethodInfo method, object[] args)
		{
			try { method.Invoke (c, args); }
			catch (TargetInvocationException e) { Debug.LogError (e.InnerException.ToString ()); }
		}

		static void DestroyQueued ()
		{
			foreach (KeyValuePair<Object, float> entry in destroyQueue.ToArray ())
				if (entry.Value <= Time.time + 1e-4f) {
					destroyQueue.Remove (entry);
					if (entry.Key is GameObject) DestroyNow ((GameObject)entry.Key);
					else DestroyNow ((Component)entry.Key);
				}
		}

		static void DestroyNow (GameObject go)
		{
			if (go.destroyed) return;
			foreach (Transform child in go.transform.children.ToArray ()) DestroyNow (child.gameObject);
			foreach (Component c in go.components.ToArray ()) DestroyNow (c);
			go.transform.parent = null;
			go.destroyed = true;
			live.Remove (go);
		}

		static void DestroyNow (Component c)
		{
			if (c.destroyed) return;
			// Removal calls OnDisable only. Unity also calls OnDestroy on each destroyed script,
			// which this stub skips.
			if (c is Behaviour && ((Behaviour)c).enabled && c.awoken) Call (c, "OnDisable");
			c.gameObject.components.Remove (c);
			c.destroyed = true;
		}

		// Copies the object with its children and components; references into the copy point at the copy.
		internal static Object Instantiate (Object original, Vector3 position, Quaternion rotation)
		{
			GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<object, object> copies = new Dictionary<object, object> ();
			GameObject copy = CopyTree (source, copies);
			copy.name = source.name + "(Clone)";
			foreach (KeyValuePair<object, object> pair in copies)
				if (pair.Key is Component && !(pair.Key is Transform)) CopyFields (pair.Key, pair.Value, copies);
			copy.transform.position = position;
			copy.transform.rotation = rotation;
			foreach (KeyValuePair<object, object> pair in copies)
				if (pair.Value is Component && !building) Awake ((Component)pair.Value);
			return (Object)copies[original];
		}

		static GameObject CopyTree (GameObject source, Dictionary<object, object> copies)
		{
			GameObject copy = new GameObject (source.name);
			copy.tag = source.tag;
			copy.layer = source.layer;
			copies[source] = copy;
			copy.transform.position = source.transform.position;
			copy.transform.localScale = source.transform.localScale;
			copy.transform.rotation = source.transform.rotation;
			copies[source.transform] = copy.transform;
			foreach (Component c in source.components)
				if (!(c is Transform)) {
					Component cc = (Component)Activator.CreateInstance (c.GetType ());
					cc.gameObject = copy;
					copy.components.Add (cc);
					copies[c] = cc;
				}
			foreach (Transform child in source.transform.children)
				CopyTree (child.gameObject, copies).transform.parent = copy.transform;
			return copy;
		}

		// The game's scripts keep their public fields, as Unity's serializer does; the stand-in's own types keep all theirs.
		static void CopyFields (object from, object to, Dictionary<object, object> copies)
		{
			for (Type t = from.GetType (); t != typeof(Component) && t != typeof(object); t = t.BaseType)
				foreach (FieldInfo f in t.GetFields (BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsNotSerialized && (f.IsPublic || t.Assembly == typeof(Engine).Assembly))
						f.SetValue (to, CopyValue (f.GetValue (from), copies));
		}

		static object CopyValue (object value, Dictionary<object, object> copies)
		{
			if (value == null) return null;
			if (value is Object) return copies.ContainsKey (value) ? copies[value] : value;
			Type type = value.GetType ();
			if (type.IsValueType || value is string) return value;
			if (value is System.Array) {
				System.Array array = (System.Array)value, copy = System.Array.CreateInstance (type.GetElementType (), array.Length);
				for (int i = 0; i < array.Length; ++i) copy.SetValue (CopyValue (array.GetValue (i), copies), i);
				return copy;
			}
			if (value is IList && type.IsGenericType) {
				IList list = (IList)Activator.CreateInstance (type);
				foreach (object item in (IList)value) list.Add (CopyValue (item, copies));
				return list;
			}
			if (!type.IsSerializable || value is Delegate) return value;
			object instance = type.GetConstructor (System.Type.EmptyTypes) != null ? Activator.CreateInstance (type) : RuntimeHelpers.GetUninitializedObject (type);
			CopyFields (value, instance, copies);
			return instance;
		}
	}
}
