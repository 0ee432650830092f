// Stand-in for the analytics service's client (not the service): each call prints what it would send.
using System.Collections;
using UnityEngine;

public static class Metrics
{
	public static object API;

	public static void Initialize (string apiKey, string platform)
	{
		API = platform;
		Engine.Print ("Metrics Initialize " + platform);
	}

	public static void View () { Engine.Print ("Metrics View"); }
	public static void Play () { Engine.Print ("Metrics Play"); }
	public static void Log (string name) { Engine.Print ("Metrics Log " + name); }

	public static void LogLevel (string name, string level, int index, Hashtable properties = null)
	{
		string line = "Metrics LogLevel " + name + " " + level + " " + index;
		if (properties != null)
			foreach (DictionaryEntry entry in properties) line += " " + entry.Key + "=" + entry.Value;
		Engine.Print (line);
	}
}
