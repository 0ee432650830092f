using System.Collections.Generic;
using UnityEngine;
using Xunit;

// The engine stand-in is static: tests run one at a time.
[assembly: CollectionBehavior (DisableTestParallelization = true)]

// Each test starts from a fresh engine, empty PlayerPrefs and example/'s scenes.
public abstract class GameTest : System.IDisposable
{
	protected GameTest ()
	{
		Engine.Reset ();
		Scenes.Register ();
	}

	// A script's exception is logged as an error and the frame goes on, as in Unity; none may happen.
	public void Dispose ()
	{
		Assert.DoesNotContain (Engine.log, l => l.StartsWith ("Error:"));
	}

	protected static LevelLogic Logic { get { return (LevelLogic)UnityEngine.Object.FindObjectOfType (typeof(LevelLogic)); } }
	protected static List<GameObject> Team { get { return Logic.activeTeam; } }
	protected static GameObject Top { get { return Team[Team.Count - 1]; } }

	protected static T Get<T> (GameObject go) where T : Component { return (T)go.GetComponent (typeof(T)); }
	protected static void Wait (float seconds) { Engine.Run (seconds); }
	protected static int Logged (string line) { return Engine.log.FindAll (l => l == line).Count; }
	protected static string Frame (GameObject unit) { return ((MeshRenderer)unit.GetComponentInChildren (typeof(MeshRenderer))).material.mainTexture.name; }

	protected static GUIEntry Drawn (string style, string text = null)
	{
		return GUI.drawn.Find (e => e.style == style && (text == null || e.text == text));
	}

	// Press, release, and one frame more to draw what the click did.
	protected static void Click (float x, float y)
	{
		Input.Press (x, y);
		Engine.Step ();
		Input.Release ();
		Engine.Step ();
		Engine.Step ();
	}

	protected static void Click (string style, string text = null)
	{
		GUIEntry entry = Drawn (style, text);
		Assert.True (entry != null, style + " is not drawn");
		Click (entry.rect.center.x, entry.rect.center.y);
	}

	// Press at one point, release at another.
	protected static void Drag (Vector2 from, Vector2 to)
	{
		Input.Press (from.x, from.y);
		Engine.Step ();
		Input.MoveMouse (to.x, to.y);
		Input.Release ();
		Engine.Step ();
	}

	// Into a level with the tutorials done, through the order menu's Start and the countdown.
	protected static void StartLevel (string level)
	{
		PlayerPrefs.SetInt ("tutorial_state", (int)TutorialState.Complete);
		Engine.LoadLevel (level);
		Wait (0.6f);
		Click ("large_button_green", "Start");
		Wait (2.2f);
		MusicManager.GetInstance ().On ();
	}
}
