// Shared set-up for the tests: one FMP stand-in server for the whole run, reached through the proxy
// setting as the game's web requests honour it, a data folder of the run's own, and before each test
// a clean engine (the stand-in is static, so the tests run one at a time) and game state.
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest
{
	protected static readonly string EventLog;

	static GameTest()
	{
		Host.DataPath = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
		Directory.CreateDirectory(Host.DataPath);
		EventLog = Path.Combine(Host.DataPath, "events.log");
		var server = FMPServer.Server.Start(0, EventLog);
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:" + FMPServer.Server.Port(server));
	}

	protected GameTest()
	{
		Host.Reset();
		PlayerPrefs.DeleteAll();
		PlayerPrefs.Save();
		SetStatic(typeof(PurchaseManager), "_isFullVersion", false);
		SetStatic(typeof(MenuController), "isAdShowed", false);
		MenuController.loadingFromLogoScene = false;
		MenuController.diffLevel = 7;
		SetStatic(typeof(FlurryController), "isInit", false);
		AKAppStore.AllProducts = null;
		var mainThreadTasks = typeof(UnityTaskScheduler).GetNestedType("InternalTaskScheduler", BindingFlags.NonPublic).GetField("scheduledTasks").GetValue(null);
		mainThreadTasks.GetType().GetMethod("Clear").Invoke(mainThreadTasks, null);
		serverMark = File.Exists(EventLog) ? new FileInfo(EventLog).Length : 0;
	}

	readonly long serverMark;

	protected static void SetStatic(Type type, string field, object value)
	{
		type.GetField(field, BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic).SetValue(null, value);
	}

	/// <summary>Runs frames in real time until the condition holds, for work done on other threads.</summary>
	protected static bool WaitFor(Func<bool> condition, float seconds = 15)
	{
		var end = DateTime.Now.AddSeconds(seconds);
		while (!condition())
		{
			if (DateTime.Now > end) return false;
			Host.Frame();
			Thread.Sleep(20);
		}
		return true;
	}

	/// <summary>What the FMP stand-in logged since this test began. Every FMP client's sender waits on one
	/// auto-reset handle and a set wakes only one, so with the extra clients that tests make, each read
	/// wakes one more.</summary>
	protected string ServerEvents()
	{
		((EventWaitHandle)typeof(FMPClient).GetField("EventsWait", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null)).Set();
		if (!File.Exists(EventLog)) return string.Empty;
		using (var log = new FileStream(EventLog, FileMode.Open, FileAccess.Read, FileShare.ReadWrite) { Position = serverMark })
			return new StreamReader(log).ReadToEnd();
	}

	protected bool ServerLogged(string part) { return ServerEvents().Contains(part); }
	protected static int LogCount(string part) { return Host.Log.Count(l => l.Contains(part)); }
	protected static T Find<T>() where T : UnityEngine.Object { return (T)UnityEngine.Object.FindObjectOfType(typeof(T)); }

	protected static GameObject MainCamera()
	{
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		camera.AddComponent<InputDetector>();
		return camera;
	}

	protected static T Add<T>(string name, Transform parent = null) where T : Component
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<T>();
	}

	/// <summary>A tk2d button with a unit collider that sends message to target on release.</summary>
	protected static tk2dButton Button(string name, Vector3 position, GameObject target, string message, Transform parent = null)
	{
		var button = Add<tk2dButton>(name, parent);
		button.transform.position = position;
		button.gameObject.AddComponent<BoxCollider>();
		button.targetObject = target;
		button.messageName = message;
		return button;
	}
}
