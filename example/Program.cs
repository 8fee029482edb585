// The start: does the host's part of launching the game. It builds the first scene, Logo, as the game
// holds it, then runs frames in real time on the engine stand-in until MainMenu has loaded and a few
// seconds more. What the game does shows on stdout through Debug.Log.
using System;
using System.Threading;
using UnityEngine;

public static class Program
{
	static tk2dSprite Sprite(string name, Transform parent)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go.AddComponent<tk2dSprite>();
	}

	/// <summary>What the first scene holds.</summary>
	public static void Logo()
	{
		var camera = new GameObject("Main Camera") { tag = "MainCamera" };
		camera.AddComponent<Camera>();
		camera.AddComponent<AudioSource>();
		camera.AddComponent<InputDetector>();

		var logo = new GameObject("Logo");
		logo.AddComponent<LogoSceneController>();
		logo.AddComponent<UnityTaskScheduler>();
		logo.AddComponent<FMPClientIsActive>();
		new GameObject("PurchaseManager").AddComponent<PurchaseManager>();

		var splash = new GameObject("LogoSplash");
		var controller = splash.AddComponent<LogoSplashController>();
		controller.splash = Sprite("splash", splash.transform);
		controller.bizSparkLogo = Sprite("bizSparkLogo", splash.transform);
		controller.background = Sprite("background", splash.transform);
	}

	static void Main()
	{
		Host.Reset();
		Host.Scene("Logo", Logo);
		Host.Start("Logo");

		float end = float.MaxValue;
		while (Time.time < end)
		{
			Host.Frame();
			Thread.Sleep((int)(Host.DeltaTime * 1000));
			if (end == float.MaxValue && Application.loadedLevelName == "MainMenu") end = Time.time + 4;
		}
		Environment.Exit(0);
	}
}
