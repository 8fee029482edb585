// Stand-in for the Unity engine: the host's side, which Unity itself does not have. A host (the
// example, a test) registers what each scene and prefab holds, sets input, screen and language, and
// runs frames on the simulated clock.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	public static class Host
	{
		static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
		static List<string> sceneOrder = new List<string>();
		internal static Dictionary<string, Object> resources = new Dictionary<string, Object>();
		/// <summary>Every line logged through Debug, in order.</summary>
		public static readonly List<string> Log = new List<string>();
		public static float DeltaTime = 1f / 30f;
		public static bool QuitRequested;
		/// <summary>The folder under which persistentDataPath and temporaryCachePath lie; UNITY_DATA_PATH sets it.</summary>
		public static string DataPath = Environment.GetEnvironmentVariable("UNITY_DATA_PATH") ?? System.IO.Path.Combine(System.IO.Path.GetTempPath(), "unity-standin");

		/// <summary>Destroys the scene (OnDestroy runs) and empties the clock, input and log; saved
		/// PlayerPrefs are read again from disk.</summary>
		public static void Reset()
		{
			Engine.Reset();
			scenes.Clear(); sceneOrder.Clear(); resources.Clear();
			lock (Log) Log.Clear();
			Time.Reset();
			Input.touches = new Touch[0];
			Input.keys.Clear();
			Input.deviceOrientation = DeviceOrientation.Unknown;
			Screen.width = 1024; Screen.height = 768;
			Application.systemLanguage = SystemLanguage.English;
			Application.loadedLevelName = string.Empty;
			Application.loadedLevel = -1;
			QuitRequested = false;
			PlayerPrefs.Reload();
			AndroidJavaObject.Reset();
		}

		/// <summary>What the scene holds, built when the scene loads.</summary>
		public static void Scene(string name, Action build)
		{
			if (!sceneOrder.Contains(name)) sceneOrder.Add(name);
			scenes[name] = build;
		}

		internal static int SceneIndex(string name) { return sceneOrder.IndexOf(name); }
		internal static void BuildScene(string name)
		{
			Action build;
			if (scenes.TryGetValue(name, out build)) Engine.Build(build);
		}

		/// <summary>Opens the first scene at once, as the player does at launch.</summary>
		public static void Start(string name)
		{
			Application.loadedLevelName = name;
			Application.loadedLevel = SceneIndex(name);
			Debug.Log("Scene loaded: " + name);
			BuildScene(name);
		}

		/// <summary>A prefab: an object tree that is an asset, never awake or updated, only instantiated.</summary>
		public static GameObject Prefab(Func<GameObject> build)
		{
			GameObject go = null;
			Engine.buildingAsset++;
			try { Engine.Build(() => go = build()); }
			finally { Engine.buildingAsset--; }
			return go;
		}

		/// <summary>An entry that Resources.Load finds under that path (without extension).</summary>
		public static void Resource(string path, Object asset)
		{
			if (string.IsNullOrEmpty(asset.name)) asset.name = path.Substring(path.LastIndexOf('/') + 1);
			resources[path] = asset;
		}

		public static void Frame() { Engine.Frame(); }
		public static void Frames(int count) { for (int i = 0; i < count; i++) Engine.Frame(); }
		public static void Seconds(float seconds) { Frames(Mathf.CeilToInt(seconds / DeltaTime - 0.001f)); }

		public static void Touches(params Touch[] touches) { Input.touches = touches; }
		public static void Key(KeyCode key, bool down) { if (down) Input.keys.Add(key); else Input.keys.Remove(key); }
		public static void ScreenSize(int width, int height) { Screen.width = width; Screen.height = height; }
		public static void Language(SystemLanguage language) { Application.systemLanguage = language; }

		/// <summary>A finger down on the screen point for one frame, then up for one frame.</summary>
		public static void Tap(Vector2 screenPoint)
		{
			Touches(new Touch { position = screenPoint, phase = TouchPhase.Began });
			Frame();
			Touches(new Touch { position = screenPoint, phase = TouchPhase.Ended });
			Frame();
			Touches();
		}

		/// <summary>Taps the centre of the object's collider as the main camera sees it.</summary>
		public static void Tap(GameObject go) { Tap(ScreenPoint(go)); }

		public static Vector2 ScreenPoint(GameObject go)
		{
			var cam = Camera.main;
			Vector3 p = go.collider != null ? go.collider.bounds.center : go.transform.position;
			Vector3 c = cam.transform.position;
			return new Vector2((float)((p.x - c.x) / (cam.orthographicSize * cam.aspect) + 1) / 2 * Screen.width,
				(float)((p.y - c.y) / cam.orthographicSize + 1) / 2 * Screen.height);
		}

		/// <summary>The player leaves (false) or comes back to (true) the game.</summary>
		public static void Focus(bool focus)
		{
			Engine.Broadcast("OnApplicationPause", !focus);
			Engine.Broadcast("OnApplicationFocus", focus);
		}

		internal static void Write(string line)
		{
			lock (Log) Log.Add(line);
			Console.WriteLine(line);
		}

		public static bool Logged(string part) { lock (Log) return Log.Any(l => l.Contains(part)); }
	}
}
