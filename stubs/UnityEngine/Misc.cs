// Stands in for the Unity engine: Debug, Application, Screen, Random, Handheld, the immediate-mode GUI (compile only).
using System;

namespace UnityEngine
{
	// Every line goes to EngineLoop.LogLines and EngineLoop.OnLog; nothing is printed here.
	public static class Debug
	{
		static string Text(object message) { return message == null ? "Null" : message.ToString(); }
		static void Write(string line)
		{
			EngineLoop.LogLines.Add(line);
			Action<string> onLog = EngineLoop.OnLog;
			if (onLog != null) onLog(line);
		}
		public static void Log(object message) { Write(Text(message)); }
		public static void LogWarning(object message) { Write("Warning: " + Text(message)); }
		public static void LogError(object message) { Write("Error: " + Text(message)); }
		public static void LogException(Exception exception) { Write("Exception: " + exception); }
	}

	public enum SystemLanguage { English = 10 }

	public static class Application
	{
		// Ends the host's loop.
		public static void Quit() { EngineLoop.QuitRequested = true; }
	}

	public static class Handheld
	{
		public static void Vibrate() { Debug.Log("Handheld.Vibrate"); }
	}

	// A 480 x 800 portrait phone screen.
	public static class Screen
	{
		public static int width { get { return 480; } }
		public static int height { get { return 800; } }
	}

	// Unity's Random: Range(int) excludes max, Range(float) includes it; seed makes it repeat.
	public static class Random
	{
		static System.Random s_Rng = new System.Random();
		static int s_Seed;
		public static int seed { get { return s_Seed; } set { s_Seed = value; s_Rng = new System.Random(value); } }
		public static int Range(int min, int max) { return min >= max ? min : s_Rng.Next(min, max); }
		public static float Range(float min, float max)
		{
			if (min >= max) return min;
			return (float)Math.Min(max, min + (max - min) * s_Rng.NextDouble() * (1.0 + 1e-7));
		}
	}

	// DebugMenu's immediate-mode GUI: compiles, draws nothing (DebugMenu is never created).
	public static class GUI
	{
		public static int depth { get; set; }
		public static void Label(Rect position, string text) { }
		public static bool Button(Rect position, string text) { return false; }
		public static bool Toggle(Rect position, bool value, string text) { return value; }
		public static float HorizontalSlider(Rect position, float value, float leftValue, float rightValue) { return value; }
		public static string TextField(Rect position, string text) { return text; }
	}
}
