// Stand-in for the Unity engine's services (not the engine): levels, saved settings, time, input, the immediate
// GUI, logging, sound and rendering, with only the members that the game calls. Nothing is drawn or heard:
// the GUI records what each frame draws, and a sound prints its clip's name.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Application
	{
		public static string loadedLevelName = string.Empty;
		public static string absoluteURL = string.Empty;

		// This is the standalone build.
		public static bool isWebPlayer { get { return false; } }

		// Takes effect at the end of the frame.
		public static void LoadLevel (string name) { Engine.pendingLevel = name; }
		public static void OpenURL (string url) { Engine.Print ("Open URL " + url); }
	}

	// Kept in memory for the run.
	public static class PlayerPrefs
	{
		internal static Dictionary<string, object> values = new Dictionary<string, object> ();

		public static bool HasKey (string key) { return values.ContainsKey (key); }
		public static int GetInt (string key) { return values.ContainsKey (key) && values[key] is int ? (int)values[key] : 0; }
		public static string GetString (string key) { return values.ContainsKey (key) && values[key] is string ? (string)values[key] : string.Empty; }
		public static void SetInt (string key, int value) { values[key] = value; }
		public static void SetString (string key, string value) { values[key] = value; }
	}

	// A fixed frame step, set by the loop.
	public static class Time
	{
		internal static float time, levelStart;

		public static float deltaTime { get { return Engine.frameTime; } }
		public static float fixedDeltaTime { get { return Engine.frameTime; } }
		public static float timeSinceLevelLoad { get { return time - levelStart; } }
		public static float realtimeSinceStartup { get { return time; } }
	}

	public static class Screen
	{
		public static int width = 800;
		public static int height = 600;
	}

	// The "Jump" button is the left mouse button, as the game's input settings bind it.
	public static class Input
	{
		public static Vector3 mousePosition;
		static bool held, pressed, released;

		public static bool GetButton (string name) { return name == "Jump" && held; }
		public static bool GetButtonDown (string name) { return name == "Jump" && pressed; }
		public static bool GetButtonUp (string name) { return name == "Jump" && released; }

		// The stand-in's own: move, press and release the mouse, in GUI pixels (y down).
		public static void MoveMouse (float x, float y) { mousePosition = new Vector3 (x, Screen.height - y, 0); }
		public static void Press (float x, float y) { MoveMouse (x, y); held = pressed = true; }
		public static void Release () { held = false; released = true; }

		internal static void EndFrame () { pressed = released = false; }
		internal static void Reset () { held = pressed = released = false; mousePosition = Vector3.zero; }
	}

	public class GUISkin : Object { }

	public class GUIEntry
	{
		public string kind, text, style;
		public Rect rect;
	}

	public static class GUI
	{
		public static GUISkin skin;
		public static int depth;
		// What OnGUI drew on the last frame.
		public static List<GUIEntry> drawn = new List<GUIEntry> ();

		static void Draw (string kind, Rect rect, string text, string style)
		{
			drawn.Add (new GUIEntry { kind = kind, rect = rect, text = text, style = style });
		}

		static bool MouseIn (Rect rect) { return rect.Contains (new Vector2 (Input.mousePosition.x, Screen.height - Input.mousePosition.y)); }

		public static void Box (Rect position, string text, string style) { Draw ("Box", position, text, style); }
		public static void Label (Rect position, string text, string style) { Draw ("Label", position, text, style); }

		// True on the frame the mouse is released inside it.
		public static bool Button (Rect position, string text, string style = "button")
		{
			Draw ("Button", position, text, style);
			return Input.GetButtonUp ("Jump") && MouseIn (position);
		}

		// True while the mouse is held inside it.
		public static bool RepeatButton (Rect position, string text, string style)
		{
			Draw ("RepeatButton", position, text, style);
			return Input.GetButton ("Jump") && MouseIn (position);
		}
	}

	public static class Debug
	{
		public static void Log (object message) { Engine.Print ("Log: " + message); }
		public static void LogError (object message) { Engine.Print ("Error: " + message); }
	}

	// Editor-only drawing: does nothing here.
	public static class Gizmos
	{
		public static Color color;

		public static void DrawIcon (Vector3 center, string name) { }
		public static void DrawLine (Vector3 from, Vector3 to) { }
	}

	public class AudioClip : Object { }
	public class Texture : Object { }
	public class Texture2D : Texture { }

	public class Material : Object
	{
		public Texture mainTexture;
	}

	public class AudioSource : Behaviour
	{
		public float volume = 1;
		public bool isPlaying;

		public void Play (ulong delay) { isPlaying = true; }
		public void Pause () { isPlaying = false; }
		public void PlayOneShot (AudioClip clip) { Engine.Print ("Sound " + clip.name); }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		[NonSerialized] Material ownMaterial;

		// Each renderer gets a material of its own, as Unity's renderer.material does.
		public Material material {
			get {
				if (ownMaterial == null) ownMaterial = new Material ();
				return ownMaterial;
			}
		}
	}

	public class MeshRenderer : Renderer { }

	public class LineRenderer : Renderer
	{
		public Vector3[] positions = new Vector3[2];

		public void SetPosition (int index, Vector3 position) { positions[index] = position; }
	}

	public class Camera : Behaviour
	{
		public float orthographicSize = 5;

		public float aspect { get { return (float)Screen.width / Screen.height; } }
	}

	public class ParticleEmitter : Component
	{
		public bool emit = true;
	}

	public class ParticleSystem : Component
	{
		public float duration = 1;
	}

	public class Animation : Behaviour { }
}
