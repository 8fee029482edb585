// What the scenes rest on: sounds, colour maths, helpers, fades, layout, tasks, Android, Play Games, sessions.
extern alias game;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using Tasks = game::System.Threading.Tasks;

public class SupportTests : GameTest
{
	/// <summary>
	/// The text the host logs for the current activity, used inside expected Android call lines as
	/// the activity argument.
	/// </summary>
	const string Activity = "com.unity3d.player.UnityPlayer.currentActivity";
	/// <summary>
	/// Counts the server event lines containing part; callers poll it through WaitFor rather than
	/// reading it once.
	/// </summary>
	int ServerCountHere(string part) { return ServerEvents().Split('\n').Count(l => l.Contains(part)); }

	[Fact]
	public void SoundsComeFromTheGameFolderFirstAndADelayedClipHoldsOthersBack()
	{
		// Set before AudioManager.Instance is first used, and the camera's audio volume is then
		// expected to equal it.
		PlayerPrefs.SetFloat("music", 0.25f);
		var camera = MainCamera();
		// Both the game folder and the us folder hold a clip named "good"; the log checks expect
		// the game folder's clip and never the us one.
		Host.Resource("Sounds/game/good", new AudioClip("good", 2f));
		Host.Resource("Sounds/us/good", new AudioClip("good-us", 2f));
		Host.Resource("Sounds/us/red", new AudioClip("red", 0.5f));
		var audio = AudioManager.Instance;
		Assert.Equal(0.25f, camera.audio.volume);

		audio.PlayClip("good");
		Assert.True(Host.Logged("Audio: play one shot good") && !Host.Logged("good-us"));
		Assert.Equal(0.5f, audio.GetAudioClipLength("red"));
		// A name with no clip gives a length of 1 rather than failing.
		Assert.Equal(1f, audio.GetAudioClipLength("missing"));

		// A delayed play of red returns true and holds back later delayed plays: good is refused
		// at once and at 0.9 s, then allowed at 1.1 s, so the hold follows the 1-second delay
		// argument, not red's 0.5-second length.
		Assert.True(audio.PlayClip("red", 1f));
		Assert.False(audio.PlayClip("good", 1f));
		Host.Seconds(0.9f);
		Assert.False(audio.PlayClip("good", 1f));
		Host.Seconds(0.2f);
		Assert.True(audio.PlayClip("good", 1f));
		// Refused plays log nothing: red plays once, and good plays once before the hold and once
		// after it.
		Assert.Equal(1, LogCount("Audio: play one shot red"));
		Assert.Equal(2, LogCount("Audio: play one shot good"));
	}

	[Fact]
	public void SoundsOfTheLanguageFolderFallBackToUsForEnglishOnly()
	{
		MainCamera();
		Host.Resource("Sounds/us/blue", new AudioClip("blue", 3f));
		Host.Resource("Sounds/ru/green", new AudioClip("green", 4f));
		// With German selected, blue is found in the us folder, while green exists only under ru
		// and so gives the default length of 1.
		Host.Language(SystemLanguage.German);
		var audio = AudioManager.Instance;
		Assert.Equal(3f, audio.GetAudioClipLength("blue"));
		Assert.Equal(1f, audio.GetAudioClipLength("green"));

		// Changing the language alone is not enough; UpdateSounds reloads, after which blue is no
		// longer found and ru's green is.
		Localization.Instance.lng = SystemLanguage.Russian;
		audio.UpdateSounds();
		Assert.Equal(1f, audio.GetAudioClipLength("blue"));
		Assert.Equal(4f, audio.GetAudioClipLength("green"));
	}

	/// <summary>
	/// Accepts an actual channel equal to or one below the expected one, never above; alpha is not
	/// compared.
	/// </summary>
	static void Near(Color32 expected, Color32 actual)
	{
		Assert.InRange(expected.r - actual.r, 0, 1);
		Assert.InRange(expected.g - actual.g, 0, 1);
		Assert.InRange(expected.b - actual.b, 0, 1);
	}

	[Fact]
	public void ColourConversionsRoundTripTheGamesPalette()
	{
		// The game's colouring and background colours, plus black and white as the extremes of
		// every scale.
		var palette = GameColors.coloringColors.Select(c => c.ColorRGB).Concat(GameColors.backgroundColors)
			.Concat(new[] { new Color32(0, 0, 0, 255), new Color32(255, 255, 255, 255) });
		// Pure red, green and blue give hues of 0, 120 and 240 degrees.
		Assert.Equal(new[] { 0f, 120f, 240f }, new[] { GameColors.Red, GameColors.Green, GameColors.Blue }.Select(c => GameColors.RGBToHSL(c)[0]));
		// White's lightness comes out at 100, checked to two decimal places.
		Assert.Equal(100f, GameColors.ToLab(GameColors.RGBToXYZ(new Color32(255, 255, 255, 255)))[0], 2);
		// Black gives C, M and Y of 0 and K of 255, so CMYK runs on a 0 to 255 scale here.
		Assert.Equal(new[] { 0f, 0f, 0f, 255f }, GameColors.RGBToCMYK(new Color32(0, 0, 0, 255)));
		foreach (var c in palette)
		{
			var hsl = GameColors.RGBToHSL(c);
			var cmyk = GameColors.RGBToCMYK(c);
			// The conversions cut to a byte rather than round, so a channel may come back one lower.
			Near(c, GameColors.HSLToRGB(hsl[0], hsl[1], hsl[2]));
			// Goes RGB to XYZ to Lab and back through XYZ to RGB, so the rounding of all four
			// steps adds up in one check.
			Near(c, GameColors.XyzToRGB(GameColors.LabToXYZ(GameColors.ToLab(GameColors.RGBToXYZ(c)))));
			Near(c, GameColors.CMYKToRGB(cmyk[0], cmyk[1], cmyk[2], cmyk[3]));
		}
	}

	[Fact]
	public void HelpersMeasureTheViewAndSpritesShowHideSetTextAndTime()
	{
		// With the camera at (0.5, 0.2) and size 1, the view spans y from 0.2 - 1 = -0.8, and a
		// 4:3 screen makes the half-width 4/3, so x = 0.5 - 4/3 and width = 8/3.
		MainCamera().transform.position = new Vector3(0.5f, 0.2f, 0);
		var view = HelpersEx.GetScreenSize(1);
		Assert.Equal(new Vector3(0.5f - 4f / 3, -0.8f, 8f / 3), new Vector3(view.x, view.y, view.width));
		// Height is twice the argument: 0.5 gives 1.
		Assert.Equal(1, HelpersEx.GetScreenSize(0.5f).height, 3);

		var train = new GameObject("Train");
		Add<tk2dSprite>("Loco", train.transform);
		var wagon = Add<tk2dSprite>("Wagon", train.transform);
		wagon.scale = new Vector3(2, 1, 1);
		wagon.transform.position = new Vector3(2, 0.25f, 0);
		// The result matches unit sprites centred on their positions: Loco covers x -0.5..0.5, the
		// doubled Wagon x 1..3, giving 3.5; y runs from -0.5 to 0.75, giving 1.25.
		Assert.Equal(new Vector3(3.5f, 1.25f, 0), (Vector3)HelpersEx.GetSize(train));
		// An object with no sprites gives a default size of 1 by 1.
		Assert.Equal(new Vector3(1, 1, 0), (Vector3)HelpersEx.GetSize(new GameObject("Empty")));

		// Hiding is done by zeroing the local scale.
		train.OnOff(false);
		Assert.Equal(Vector3.zero, train.transform.localScale);
		var text = Add<tk2dTextMesh>("Text");
		text.SetText("Hi");
		Assert.Equal("Hi", text.text);

		// Even starting at -5, DelayEachSeconds reports true on the fourth frame and leaves the
		// timer at 0.
		float timer = -5;
		int frames = 0;
		do { Host.Frame(); frames++; } while (!HelpersEx.DelayEachSeconds(ref timer, 0.11f));
		Assert.Equal(4, frames);
		Assert.Equal(0, timer);
		// Angles are measured from the second point: down gives 0, right 90, up 180.
		Assert.Equal(new[] { 0f, 90f, 180f }, new[] { Vector3.up * -1, new Vector3(1, 0, 0), Vector3.up }
			.Select(v => (float)Math.Round(HelpersEx.GetAngleRotationZ(v, Vector3.zero))));
	}

	[Fact]
	public void FadesReachTheirTargetsAndCallBack()
	{
		var fadeIn = Add<tk2dSprite>("FadeIn");
		var fadeOut = Add<tk2dSprite>("FadeOut");
		var tint = Add<tk2dSprite>("Tint");
		var text = Add<tk2dTextMesh>("Text");
		var done = new List<string>();
		fadeIn.StartSpriteAnimation(1, 0, 0.5f, 0, () => done.Add("in"));
		fadeOut.StartAnimation(0, 0.5f, 0.2f, () => done.Add("out"));
		text.StartAnimation(0.5f, 0, 0.5f, 0, () => done.Add("text"));
		tint.StartSpriteAnimationColor(GameColors.Red, 3, 0.1f, () => done.Add("tint"));
		// At 0.15 s the fade-in is part way, the fade-out has not yet moved from full alpha, and
		// the tint has not finished.
		Host.Seconds(0.15f);
		Assert.InRange(fadeIn.color.a, 0.2f, 0.4f);
		Assert.Equal(1, fadeOut.color.a);
		Assert.DoesNotContain("tint", done);
		Host.Seconds(0.7f);
		// Sorted because the four callbacks finish at different times; each must have run.
		Assert.Equal(new[] { "in", "out", "text", "tint" }, done.OrderBy(s => s));
		// within one frame's step of the target
		Assert.InRange(fadeIn.color.a, 0.93f, 1.07f);
		Assert.InRange(fadeOut.color.a, -0.07f, 0.07f);
		Assert.InRange(text.color.a, 0.46f, 0.54f);
		// Unlike the alpha fades, the tint is expected to land exactly on red.
		Assert.Equal((Color)GameColors.Red, tint.color);
	}

	[Fact]
	public void LayoutScriptsScaleTheBackgroundAndPinObjectsToTheViewsEdges()
	{
		// At 1280x720 the view's half-height is 1 and half-width 16/9; the background's scale of
		// 4/3 is 16/9 divided by 4/3, applied to both axes.
		Host.ScreenSize(1280, 720);
		var camera = MainCamera();
		camera.AddComponent<tk2dCamera>();
		var background = Add<BackgroundResizer>("Background").gameObject.AddComponent<tk2dSprite>();
		var corner = Add<PositionController>("Corner");
		corner.transform.localScale = new Vector3(0.4f, 0.2f, 1);
		corner.Position = PositionController.pos.UpperRight;
		corner.LocalPosition = PositionController.locPos.UpperRight;
		var button = Add<PositionController>("Button");
		button.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.5f, 0.3f, 1);
		button.colliderSize = true;
		button.shiftX = 0.1f;
		button.Position = PositionController.pos.LowerLeft;
		button.LocalPosition = PositionController.locPos.LowerLeft;
		Host.Frame();
		Assert.Equal(new Vector3(4f / 3, 4f / 3, 1), background.scale);
		// The upper-right edge (16/9, 1) less half the corner's scale (0.2, 0.1) gives (16/9 -
		// 0.2, 0.9).
		Assert.Equal(new Vector3(16f / 9 - 0.2f, 0.9f, 0), corner.transform.position);
		// With colliderSize the collider's half-size (0.25, 0.15) is used instead of the scale,
		// and shiftX adds 0.1: x = -16/9 + 0.35, y = -1 + 0.15.
		Assert.Equal(new Vector3(-16f / 9 + 0.35f, -0.85f, 0), button.transform.position);
		// SetPosition reads the camera again, so the edge moves to 16/9 × 1.25.
		camera.camera.orthographicSize = 1.25f;
		corner.SetPosition();
		Assert.Equal(16f / 9 * 1.25f - 0.2f, corner.transform.position.x, 4);

		var side = Add<PositionController>("Side");
		// Resets the position to (7, 7) on every call, so the result shows only what SetPosition
		// changed.
		Func<string, bool, Vector3> place = (name, centre) =>
		{
			side.transform.localPosition = new Vector3(7, 7, 0);
			side.side = name;
			side.centerX = centre;
			side.SetPosition();
			return side.transform.localPosition;
		};
		// Side names match whatever their case; right and left differ by 1280 on y, and top and
		// bottom by 720 on x.
		Assert.Equal(1280, place("right", false).y - place("Left", false).y, 3);
		Assert.Equal(720, place("TOP", false).x - place("bottom", false).x, 3);
		// An unknown side name leaves the position untouched.
		Assert.Equal(new Vector3(7, 7, 0), place("middle", false));
		// With centerX, top is expected to give x of 360, half of 720.
		Assert.Equal(360, place("top", true).x, 3);
	}

	[Fact]
	public void SpritesWanderToTheirTargetFacingTheWayTheyGoAndQuadsGetTheirMesh()
	{
		var right = Add<SpriteMovement>("GoesRight");
		var left = Add<SpriteMovement>("GoesLeft");
		left.transform.position = new Vector3(3, 0, 0);
		foreach (var m in new[] { right, left })
		{
			// Equal bounds make (2, 0) the only target, so the direction of travel is known.
			m.minBounds = m.maxBounds = new Vector3(2, 0, 0);
			m.flipWhenMoveRight = true;
		}
		Host.Seconds(1);
		Assert.InRange(right.transform.position.x, 0.05f, 0.5f);
		// Moving right with flipWhenMoveRight mirrors the sprite to x scale -1; the one moving
		// left keeps 1.
		Assert.Equal(-1, right.transform.localScale.x);
		Assert.Equal(1, left.transform.localScale.x);
		Host.Seconds(10);
		// Given enough time the sprite stops exactly on the target rather than overshooting.
		Assert.Equal(new Vector3(2, 0, 0), right.transform.position);

		var quad = Add<AKSpriteTextured>("Quad");
		quad.TX = quad.TY = 0.5f;
		quad.TW = quad.TH = 0.25f;
		// One frame is run before the quad's mesh methods are called.
		Host.Frame();
		quad.SetTriangles(0, 0, 2, 1);
		quad.SetColor(GameColors.Red);
		var mesh = quad.GetComponent<MeshFilter>().sharedMesh;
		// SetTriangles(0, 0, 2, 1) makes a 2 by 1 rectangle from the origin, split into triangles
		// 0-1-2 and 2-3-0.
		Assert.Equal(new[] { new Vector3(0, 0, 0), new Vector3(2, 0, 0), new Vector3(2, 1, 0), new Vector3(0, 1, 0) }, mesh.vertices);
		Assert.Equal(new[] { 0, 1, 2, 2, 3, 0 }, mesh.triangles);
		// UVs start at (TX, TY) = (0.5, 0.5) and reach 0.5 + 0.25 = 0.75 at the far corner.
		Assert.Equal(new Vector3(0.5f, 0.5f, 0), (Vector3)mesh.uv[0]);
		Assert.Equal(new Vector3(0.75f, 0.75f, 0), (Vector3)mesh.uv[2]);
		Assert.Equal((Color)GameColors.Red, mesh.colors[3]);
	}

	[Fact]
	public void ContinuationsDelayUnwrapAndFromResultRunInTheBackgroundOrOnTheMainThread()
	{
		// worker starts as main so that the final inequality proves the continuation ran on
		// another thread.
		int main = Thread.CurrentThread.ManagedThreadId, worker = main;
		var product = Tasks.Task.FromResult(2).ContinueWith(t => { worker = Thread.CurrentThread.ManagedThreadId; return t.Result * 3; });
		// The continuation returns a Task<int>; Unwrap turns it into a task of 7 that cannot
		// finish before the 300 ms delay.
		var delayed = Tasks.TaskExtensions.Unwrap(Tasks.Task.Delay(TimeSpan.FromMilliseconds(300)).ContinueWith(t => Tasks.Task.FromResult(7)));
		Assert.False(delayed.IsCompleted);
		Assert.True(SpinWait.SpinUntil(() => product.IsCompleted && delayed.IsCompleted, 5000));
		Assert.Equal(6, product.Result);
		Assert.Equal(7, delayed.Result);
		Assert.NotEqual(main, worker);

		var ranOn = new List<int>();
		for (int i = 0; i < 3; i++)
			product.ContinueWith(t => ranOn.Add(Thread.CurrentThread.ManagedThreadId), UnityTaskScheduler.Default);
		Thread.Sleep(50);
		Assert.Empty(ranOn);
		Add<UnityTaskScheduler>("Tasks");
		Host.Frame();
		Assert.Single(ranOn);
		Host.Frames(2);
		Assert.Equal(new[] { main, main, main }, ranOn);
	}

	[Fact]
	public void AFaultedTaskKeepsItsException()
	{
		// A negative delay other than -1 ms is rejected at once.
		Assert.Throws<ArgumentOutOfRangeException>(() => Tasks.Task.Delay(TimeSpan.FromSeconds(-1)));
		var boom = new InvalidOperationException("boom");
		var failed = Tasks.Task.Factory.StartNew<int>(() => { throw boom; });
		Assert.True(SpinWait.SpinUntil(() => failed.IsCompleted, 5000));
		Assert.Equal(System.Threading.Tasks.TaskStatus.Faulted, failed.Status);
		Assert.Same(boom, failed.Exception.InnerException);

		var after = failed.ContinueWith(t => t.Exception.InnerException);
		// Unwrap of a task that returns a faulted task must carry the same exception object as the
		// inner task.
		var unwrapped = Tasks.TaskExtensions.Unwrap(Tasks.Task.Run(() => Tasks.Task.Factory.StartNew<int>(() => { throw boom; })));
		Assert.True(SpinWait.SpinUntil(() => after.IsCompleted && unwrapped.IsCompleted, 5000));
		Assert.Same(boom, after.Result);
		Assert.Same(boom, unwrapped.Exception.InnerException);
	}

	[Fact]
	public void ContinuationsAddedWhileTheTaskFinishesAllRun()
	{
		// 3000 short tasks with four continuations each, 12000 in all, are attached while the
		// tasks may already be finishing; every one must run and see RanToCompletion.
		var continuations = new List<Tasks.Task<int>>();
		for (int i = 0; i < 3000; i++)
		{
			var task = Tasks.Task.Run(() => { });
			for (int j = 0; j < 4; j++)
				continuations.Add(task.ContinueWith(t => t.Status == System.Threading.Tasks.TaskStatus.RanToCompletion ? 1 : 0));
		}
		Assert.True(SpinWait.SpinUntil(() => continuations.All(c => c.IsCompleted), 10000));
		Assert.All(continuations, c => Assert.Equal(1, c.Result));
	}

	[Fact]
	public void FlurrySessionFollowsTheAppInAndOutAndLogsEvents()
	{
		// Logged before Init, so it is not sent: later only ColorGame.Start appears as a logEvent.
		FlurryController.LogEvent("Early");
		// An empty key logs an error and starts no session.
		FlurryController.Init("");
		Assert.True(Host.Logged("Error: Flurry Analytics ID is not set"));
		FlurryController.Init("FLURRY-KEY");
		// A second Init with another key is ignored; one session starts, with the first key.
		FlurryController.Init("OTHER-KEY");
		const string agent = "Android: com.flurry.android.FlurryAgent.";
		Assert.Equal(1, LogCount(agent + "onStartSession(" + Activity + ", FLURRY-KEY)"));
		// Losing focus ends the session, and regaining it starts a new one with the same key.
		Host.Focus(false);
		Assert.Equal(1, LogCount(agent + "onEndSession(" + Activity + ")"));
		Host.Focus(true);
		Assert.Equal(2, LogCount(agent + "onStartSession(" + Activity + ", FLURRY-KEY)"));
		FlurryController.LogEvent("ColorGame.Start");
		// An empty event name is not sent.
		FlurryController.LogEvent("");
		Assert.Equal(new[] { agent + "logEvent(ColorGame.Start)" }, Host.Log.Where(l => l.StartsWith(agent + "logEvent")));
		// Quitting ends the second session.
		Application.Quit();
		Assert.Equal(2, LogCount(agent + "onEndSession("));
	}

	[Fact]
	public void GcmRegistrationSendsTheDeviceIdToTheServer()
	{
		AndroidJavaProxy listener = null;
		// Captures the third constructor argument, the registration listener, so the test can
		// answer it.
		AndroidJavaObject.Classes["by.rallenex.googleservices.gcm.GCMService"] = (o, m, args) => listener = (AndroidJavaProxy)args[2];
		// An empty sender id makes no service call.
		GCMService.RequestRegId("");
		Assert.Null(listener);
		Assert.NotNull(SharedConfig.Instance.FMP); // the analytics client, made at start
		GCMService.RequestRegId("123456789012");
		Assert.True(Host.Logged("GCMService.<init>(" + Activity + ", 123456789012, by.rallenex.googleservices.gcm.IRegIdListener)"));
		// Answering the listener makes the analytics client send a device_notification_id event to
		// the server.
		listener.Invoke("onRegIdRecieved", "APA91-device");
		Assert.True(WaitFor(() => ServerCountHere("eventName=device_notification_id clientTime=") > 0 && ServerCountHere("eventParam=gcm_123_12://APA91-device") > 0));
	}

	[Fact]
	public void ScreenshotIsSharedByItsPathAndEmailGoesOutAsAnIntent()
	{
		// The screenshot is captured first, then shared by its full path under persistentDataPath.
		AndroidShare.ShareScreenshot("Look at my train!", "train.png");
		Assert.True(Host.Logged("Application.CaptureScreenshot: train.png"));
		Assert.True(Host.Logged("Android: by.rallenex.share.ShareDialog.Share(" + Activity + ", " + Path.Combine(Application.persistentDataPath, "train.png") + ", Look at my train!)"));

		// With the HTML flag set, the type is text/html and the body goes through Html.fromHtml.
		AndroidShare.SendEmailIntent("support@example.com", "Bug Report", "<b>Hello</b>", true);
		const string intent = "Android: android.content.Intent.";
		foreach (var call in new[] { intent + "<init>(android.intent.action.SEND)", intent + "setType(text/html)", intent + "putExtra(android.intent.extra.EMAIL, [support@example.com])",
			intent + "putExtra(android.intent.extra.SUBJECT, Bug Report)", intent + "putExtra(android.intent.extra.TEXT, android.text.Html.fromHtml())", Activity + ".startActivity(android.content.Intent)" })
			Assert.True(Host.Logged(call), call);
	}

	[Fact]
	public void SpritesWanderingInLocalSpaceStayWithinTheirBoundsUnderAMovedParent()
	{
		// The parent is moved away from the origin, so bounds are only kept if they are applied in
		// local space.
		var parent = new GameObject("Parent");
		parent.transform.position = new Vector3(5, 3, 0);
		var sprite = Add<SpriteMovement>("Sprite", parent.transform);
		sprite.transform.localPosition = Vector3.zero;
		sprite.localPosition = true;
		sprite.maxSpeed = 2;
		sprite.minBounds = new Vector3(-1, -1, 0);
		sprite.maxBounds = new Vector3(1, 1, 0);
		// Each of 150 frames is checked, not just the end position.
		for (int i = 0; i < 150; i++)
		{
			Host.Frame();
			Assert.InRange(sprite.transform.localPosition.x, -1, 1);
			Assert.InRange(sprite.transform.localPosition.y, -1, 1);
		}
	}

	[Fact]
	public void PlayGamesGivesTheDevicesClientOutsideTheEditor()
	{
		// Reflection is used because the factory method is static and non-public.
		var factory = typeof(PurchaseManager).Assembly.GetType("GooglePlayGames.PlayGamesClientFactory");
		var client = factory.GetMethod("GetPlatformPlayGamesClient", BindingFlags.Static | BindingFlags.NonPublic).Invoke(null, null);
		Assert.IsType<GooglePlayGames.Android.AndroidClient>(client);
		Assert.True(Host.Logged("Android: Play Games client created"));
	}

	[Fact]
	public void LeavingAndComingBackLogsSessionPausedAndResumed()
	{
		Assert.NotNull(SharedConfig.Instance.FMP);
		// A frame runs before the focus changes, and then exactly one SessionPaused and one
		// SessionResume event must reach the server.
		Add<FMPClientIsActive>("FMP");
		Host.Frame();
		Host.Focus(false);
		Host.Focus(true);
		Assert.True(WaitFor(() => ServerCountHere("eventName=SessionPaused ") == 1 && ServerCountHere("eventName=SessionResume ") == 1));
	}
}
