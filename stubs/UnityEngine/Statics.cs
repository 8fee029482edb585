// Stand-in for the Unity engine (UnityEngine.dll): Time, Application, Screen, Input, Debug, PlayerPrefs,
// SystemInfo, Resources and Physics, written from the game's calls. What Unity would show or hand to
// the device (opened URLs, quit, screenshots) is logged through Debug instead.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		static double now;
		public static float time { get { return (float)now; } }
		public static float deltaTime { get; private set; }
		/// <summary>
		/// This moves only with frames, by the host's step, and so equals time, unlike Unity, where
		/// it is wall-clock time since startup.
		/// </summary>
		public static float realtimeSinceStartup { get { return (float)now; } }
		public static float timeSinceLevelLoad { get { return (float)(now - levelLoadTime); } }
		public static int frameCount { get; private set; }
		internal static double levelLoadTime;
		internal static void Advance() { deltaTime = Host.DeltaTime; now += deltaTime; frameCount++; }
		internal static void Reset() { now = levelLoadTime = 0; deltaTime = 0; frameCount = 0; }
	}

	public static class Application
	{
		public static string loadedLevelName { get; internal set; } = string.Empty;
		public static int loadedLevel { get; internal set; } = -1;
		public static SystemLanguage systemLanguage { get; internal set; } = SystemLanguage.English;
		public static bool isEditor { get { return false; } }
		public static int targetFrameRate { get; set; }

		public static string persistentDataPath { get { return Folder("persistent"); } }
		public static string temporaryCachePath { get { return Folder("cache"); } }
		static string Folder(string name)
		{
			string path = Path.Combine(Host.DataPath, name);
			Directory.CreateDirectory(path);
			return path;
		}

		/// <summary>Loads at the end of the frame.</summary>
		public static void LoadLevel(string name) { Engine.levelToLoad = name; }
		public static void OpenURL(string url) { Debug.Log("Application.OpenURL: " + url); }
		public static void Quit()
		{
			Debug.Log("Application.Quit");
			Host.QuitRequested = true;
			Engine.Broadcast("OnApplicationQuit");
		}
		public static void CaptureScreenshot(string filename) { Debug.Log("Application.CaptureScreenshot: " + filename); }
	}

	public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation }
	public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

	public static class Screen
	{
		public static int width { get; internal set; } = 1024;
		public static int height { get; internal set; } = 768;
		public static ScreenOrientation orientation { get; set; }
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
	public enum KeyCode { None, Escape }

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		internal static HashSet<KeyCode> keys = new HashSet<KeyCode>();
		public static Touch[] touches { get; internal set; } = new Touch[0];
		public static int touchCount { get { return touches.Length; } }
		public static DeviceOrientation deviceOrientation { get; set; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
	}

	public enum SystemLanguage
	{
		Afrikaans, Arabic, Basque, Belarusian, Bulgarian, Catalan, Chinese, Czech, Danish, Dutch, English, Estonian,
		Faroese, Finnish, French, German, Greek, Hebrew, Hugarian, Icelandic, Indonesian, Italian, Japanese, Korean,
		Latvian, Lithuanian, Norwegian, Polish, Portuguese, Romanian, Russian, SerboCroatian, Slovak, Slovenian,
		Spanish, Swedish, Thai, Turkish, Ukrainian, Vietnamese, Unknown
	}

	public static class Debug
	{
		public static void Log(object message) { Host.Write(Convert.ToString(message)); }
		public static void LogWarning(object message) { Host.Write("Warning: " + message); }
		public static void LogError(object message) { Host.Write("Error: " + message); }
	}

	public static class SystemInfo
	{
		/// <summary>Made once for this data folder and kept, as a device keeps its own.</summary>
		public static string deviceUniqueIdentifier
		{
			get
			{
				string path = Path.Combine(Application.persistentDataPath, "device-id");
				lock (typeof(SystemInfo))
				{
					if (!File.Exists(path)) File.WriteAllText(path, Guid.NewGuid().ToString("N"));
					return File.ReadAllText(path);
				}
			}
		}
		/// <summary>
		/// These are fixed values here, unlike Unity, which reports the running device's model,
		/// graphics and memory.
		/// </summary>
		public static string deviceModel { get { return "Stand-in device"; } }
		public static string graphicsDeviceVendor { get { return "none"; } }
		public static string graphicsDeviceVersion { get { return "none"; } }
		public static int systemMemorySize { get { return 1024; } }
	}

	/// <summary>Kept in a file under persistentDataPath; Save writes it.</summary>
	public static class PlayerPrefs
	{
		static Dictionary<string, string> values;
		static readonly object sync = new object();
		static string FilePath { get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); } }

		static Dictionary<string, string> Values
		{
			get
			{
				if (values == null)
					values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
				return values;
			}
		}

		internal static void Reload() { lock (sync) values = null; }

		static string Get(string key, char type)
		{
			lock (sync)
			{
				string v;
				return Values.TryGetValue(key, out v) && v[0] == type ? v.Substring(2) : null;
			}
		}
		static void Set(string key, char type, string value) { lock (sync) Values[key] = type + ":" + value; }

		public static int GetInt(string key, int defaultValue = 0) { string v = Get(key, 'i'); return v == null ? defaultValue : int.Parse(v); }
		public static void SetInt(string key, int value) { Set(key, 'i', value.ToString()); }
		public static float GetFloat(string key, float defaultValue = 0) { string v = Get(key, 'f'); return v == null ? defaultValue : float.Parse(v, System.Globalization.CultureInfo.InvariantCulture); }
		public static void SetFloat(string key, float value) { Set(key, 'f', value.ToString("R", System.Globalization.CultureInfo.InvariantCulture)); }
		public static string GetString(string key, string defaultValue = "") { return Get(key, 's') ?? defaultValue; }
		public static void SetString(string key, string value) { Set(key, 's', value); }
		public static void DeleteAll() { lock (sync) Values.Clear(); }
		/// <summary>
		/// Nothing reaches the file unless Save is called, unlike Unity, which also writes the
		/// prefs when the application quits.
		/// </summary>
		public static void Save() { lock (sync) File.WriteAllText(FilePath, JsonSerializer.Serialize(Values)); }
	}

	/// <summary>Entries are what the host registered with Host.Resource.</summary>
	public static class Resources
	{
		public static Object Load(string path) { return Load(path, typeof(Object)); }
		public static T Load<T>(string path) where T : Object { return (T)Load(path, typeof(T)); }
		public static Object Load(string path, Type type)
		{
			Object o;
			return Host.resources.TryGetValue(path, out o) && type.IsInstanceOfType(o) ? o : null;
		}
		public static Object[] LoadAll(string path, Type type)
		{
			return Host.resources.Where(r => r.Key.StartsWith(path + "/") && type.IsInstanceOfType(r.Value)).Select(r => r.Value).ToArray();
		}
		public static void UnloadUnusedAssets() { }
	}

	/// <summary>Rays against the world bounds of the enabled colliders of active objects.</summary>
	public static class Physics
	{
		public static bool Raycast(Ray ray, out RaycastHit hit)
		{
			hit = new RaycastHit();
			float best = float.MaxValue;
			foreach (var c in Engine.LiveObjects().Where(go => go.activeInHierarchy).SelectMany(go => go.components.OfType<Collider>()))
			{
				RaycastHit h;
				if (c.Raycast(ray, out h, best) && h.distance < best) { best = h.distance; hit = h; }
			}
			return hit.collider != null;
		}

		public static bool Raycast(Ray ray, float distance)
		{
			RaycastHit hit;
			return Raycast(ray, out hit) && hit.distance <= distance;
		}
	}
}
