// Starts at the title screen and reads commands from standard input until it ends:
//   click X Y       press and release the mouse at X,Y (GUI pixels, y down)
//   down X Y        press it there; up [X Y] releases it (moved to X,Y first, to drag)
//   wait S          run S seconds of frames
//   screen          print what the GUI drew on the last frame, and each unit
//   menu NAME       run the [ContextMenu("NAME")] methods of the scene's scripts
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main ()
	{
		Scenes.Register ();
		Engine.LoadLevel ("MainMenu");
		string line;
		while ((line = Console.ReadLine ()) != null) {
			string[] words = line.Split (new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (words.Length == 0) continue;
			try {
				Run (words, line);
			} catch (Exception e) when (e is FormatException || e is IndexOutOfRangeException) {
				Console.WriteLine ("Bad command: " + line.Trim ());
			}
		}
	}

	static void Run (string[] words, string line)
	{
		switch (words[0]) {
		case "click":
			Input.Press (Number (words, 1), Number (words, 2));
			Engine.Step ();
			Input.Release ();
			Engine.Step ();
			break;
		case "down":
			Input.Press (Number (words, 1), Number (words, 2));
			Engine.Step ();
			break;
		case "up":
			if (words.Length > 2) Input.MoveMouse (Number (words, 1), Number (words, 2));
			Input.Release ();
			Engine.Step ();
			break;
		case "wait":
			Engine.Run (Number (words, 1));
			break;
		case "screen":
			Console.Write (Scenes.Screen ());
			break;
		case "menu":
			string name = line.Trim ().Substring (4).Trim ();
			if (Engine.ContextMenu (name) == 0) Console.WriteLine ("No menu command " + name);
			break;
		default:
			Console.WriteLine ("Unknown command: " + line.Trim ());
			break;
		}
	}

	static float Number (string[] words, int index)
	{
		return float.Parse (words[index], CultureInfo.InvariantCulture);
	}
}
