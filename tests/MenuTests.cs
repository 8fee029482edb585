// The menu and the shell around the games: launch, loading screen, news pages and banner, review and
// ad splashes, difficulty choice and locks, the parent zone and its gate, banner strip, back key, languages.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Tests the menu shell by building MenuController and its splash prefabs in code, then driving
/// them with taps, keys, SendMessage and Host time. Checks go against Host.Log, PlayerPrefs,
/// component state and the events the server logged since the test began. Menu() makes the camera
/// and menu and stores the menu in a field the other helpers read, so after each Host.Reset it has
/// to be called again. Settings and news come from other threads, so those tests poll in real time
/// through WaitFor.
/// </summary>
public class MenuTests : GameTest
{
	/// <summary>
	/// Set by Menu(); OpenParentZone and the assertions read it.
	/// </summary>
	MenuController menu;

	// What the scenes hold.
	MenuController Menu()
	{
		MainCamera().transform.position = new Vector3(0, 0, -10);
		menu = Add<MenuController>("Menu");
		// Logo order is ru, en, fr: French shows index 2, Russian 0, and German falls to English
		// at 1.
		menu.logo = new[] { new GameObject("logo_ru"), new GameObject("logo_en"), new GameObject("logo_fr") };
		menu.newsInd = new GameObject("newsInd");
		menu.btnParentText = Add<tk2dTextMesh>("ParentText", menu.transform);
		return menu;
	}

	static GameObject Child(string name, Component parent) { var go = new GameObject(name); go.transform.parent = parent.transform; return go; }
	static tk2dTextMesh Text(string name, Component parent) { return Add<tk2dTextMesh>(name, parent.transform); }
	static string Label(GameObject button) { return button.GetComponentInChildren<tk2dTextMesh>().text; }
	/// <summary>
	/// "Application.OpenURL: " is 21 characters, so Substring(21) leaves just the URL.
	/// </summary>
	static string[] Opened() { return Host.Log.Where(l => l.StartsWith("Application.OpenURL: ")).Select(l => l.Substring(21)).ToArray(); }

	/// <summary>A prefab whose root holds the script T, filled in as the scene has it.</summary>
	static GameObject Prefab<T>(Action<T> fill, string name = null) where T : Component
	{
		// The root is named after the script unless a name is given, so clones come out as, for
		// example, "AdSplashEn(Clone)".
		return Host.Prefab(() => { var root = Add<T>(name ?? typeof(T).Name); fill(root); return root.gameObject; });
	}

	static GameObject LoadingScreen() => Prefab<LoadingScreenController>(s => s.splash = Add<tk2dSprite>("splash", s.transform));
	static GameObject ReviewSplash() => Prefab<ReviewSplashController>(r => { r.txtCancel = Text("Cancel", r); r.txtReview = Text("Review", r); r.text = Text("Text", r); });
	static GameObject QuitSplash() => Prefab<QuitSplashController>(q => { q.txtCancel = Text("Cancel", q); q.txtQuit = Text("Quit", q); q.text = Text("Text", q); });
	/// <summary>
	/// The answer starts at "0", as the scene has it.
	/// </summary>
	static GameObject Calculator() => Prefab<CalculatorSplashController>(g => { g.equationText = Text("Equation", g); (g.answerText = Text("Answer", g)).text = "0"; });

	/// <summary>
	/// The name decides the clone's name, which the ad test reads back to tell the English and
	/// Russian splashes apart.
	/// </summary>
	static GameObject AdSplash(string name) => Prefab<AdSplashController>(ad =>
	{
		(ad.image = Add<tk2dSprite>("Image", ad.transform)).scale = new Vector3(2, 1.5f, 1);
		ad.closeButton = Add<tk2dSprite>("Close", ad.transform);
		ad.buyButton = Add<tk2dSprite>("Buy", ad.transform);
		ad.btnBuyText = Text("BuyText", ad.buyButton);
	}, name);

	static GameObject DiffSplash() => Prefab<DiffSplashController>(splash =>
	{
		// The 4 × 4 background is the splash's collider, so a tap outside the three buttons lands
		// on it.
		var background = splash.gameObject.AddComponent<BoxCollider>();
		background.size = new Vector3(4, 4, 1);
		splash.splashCollider = background;
		Func<string, float, string, tk2dSprite> button = (name, x, message) =>
		{
			// Buttons sit at z = −1, in front of the background, so a tap on them hits the button
			// first.
			var b = Button(name, new Vector3(x, 0.5f, -1), splash.gameObject, message, splash.transform);
			b.transform.localScale = Vector3.one * 0.5f;
			return b.gameObject.AddComponent<tk2dSprite>();
		};
		splash.buttonDiffEasy = button("Easy", -0.8f, "OnEasyButtonClick");
		splash.buttonDiffNormal = button("Normal", 0, "OnNormalButtonClick");
		splash.buttonDiffHard = button("Hard", 0.8f, "OnHardButtonClick");
	});

	static GameObject NewsSplash() => Host.Prefab(() =>
	{
		// The controller sits on a child, so callers find it with GetComponentInChildren on the
		// instantiated root.
		var news = Add<NewsSceneController>("News", new GameObject("NewsSplash").transform);
		news.prevButton = Child("Prev", news);
		news.nextButton = Child("Next", news);
		(news.image = Child("Image", news)).AddComponent<MeshRenderer>();
		return news.transform.parent.gameObject;
	});

	static GameObject ParentSplash(GameObject newsSplash = null) => Prefab<ParentSplashController>(p =>
	{
		// Each button is a sprite with a text child, which is what Label reads.
		Func<string, GameObject> button = name => { var b = Add<tk2dSprite>(name, p.transform); Text(name + "Text", b); return b.gameObject; };
		p.buttonLng = button("Lng"); p.buttonMusic = button("Music"); p.buttonTimer = button("Timer");
		p.buttonReview = button("Review"); p.buttonFacebook = button("Facebook"); p.buttonTwitter = button("Twitter");
		p.buttonFriend = button("Friend"); p.buttonFeature = button("Feature"); p.buttonBug = button("Bug");
		p.buttonRestore = button("Restore"); p.buttonNews = button("News");
		p.lngSprite = Add<tk2dSprite>("LngIcon", p.transform);
		p.musicSprite = Add<tk2dSprite>("MusicIcon", p.transform);
		p.newsInd = Child("NewsInd", p);
		p.newsSplash = newsSplash;
	});

	ParentSplashController OpenParentZone(GameObject newsSplash = null)
	{
		// A frame before and after ShowOptions lets the menu and then the splash come up before
		// the instance is looked up by type.
		Menu().parentSplash = ParentSplash(newsSplash);
		Host.Frame();
		menu.ShowOptions();
		Host.Frame();
		return Find<ParentSplashController>();
	}

	/// <summary>The camera of a game scene with its banner holder, which starts hidden; the ad view is
	/// made anew for the screen at hand.</summary>
	static CameraController BannerCamera(out GameObject adNews)
	{
		SetStatic(typeof(SharedConfig), "_advertisement", null);
		var camera = MainCamera();
		adNews = Child("AdNews", camera.transform);
		adNews.SetActive(false);
		var controller = camera.AddComponent<CameraController>();
		controller.adNews = adNews;
		return controller;
	}

	/// <summary>Holds the key down for that long.</summary>
	static void Press(KeyCode key, float seconds) { Host.Key(key, true); Host.Seconds(seconds); Host.Key(key, false); }

	static void Arrived(AKNews news)
	{
		if (!news.HasNews) news.UpdateNews();
		// Waits up to 15 s of real time, because news is fetched off the main thread.
		Assert.True(WaitFor(() => news.HasNews));
	}

	[Fact]
	public void LaunchStartsTheServicesThenOpensTheMenuWhileTheLogoFadesAway()
	{
		// Service flags and cached config are cleared so the Logo scene starts every service
		// again.
		SetStatic(typeof(AKAppStore), "isInit", false);
		SetStatic(typeof(SharedConfig), "_advertisement", null);
		SetStatic(typeof(SharedConfig), "_newsBanner", null);
		Host.Scene("Logo", Program.Logo);
		Host.Scene("MainMenu", () => Menu());
		Host.Start("Logo");
		Host.Frame();
		foreach (var call in new[] { "FlurryAgent.onStartSession(", "gcm.GCMService.<init>(", "iab.Billing.Init(", "ads.AdView.loadAd(" })
			Assert.True(Host.Logged(call), call);
		var logo = GameObject.Find("LogoSplash").GetComponent<LogoSplashController>();
		Assert.False(logo.bizSparkLogo.gameObject.activeSelf);
		// At 0.9 s the logo is still up, by 1.5 s the menu is loaded and counts one launch while
		// the logo is still fading, and by 2.2 s the logo is gone.
		Host.Seconds(0.9f);
		Assert.Equal("Logo", Application.loadedLevelName);
		Host.Seconds(0.6f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("app_start_count"));
		Assert.InRange(logo.splash.color.a, 0.1f, 0.9f);
		Host.Seconds(0.7f);
		Assert.Null(GameObject.Find("LogoSplash"));
		Assert.True(WaitFor(() => SharedConfig.newsBanner.HasNews));
	}

	[Fact]
	public void ColoringButtonLoadsItsSceneBehindALoadingScreenThatFadesInAndOut()
	{
		Host.Resource("LoadingScreens/LoadingScreen", LoadingScreen());
		Host.Scene("MainMenu", () => Menu());
		Host.Scene("ColoringGame", () => MainCamera());
		Host.Start("MainMenu");
		var coloring = Button("Coloring", new Vector3(0.8f, -0.5f, 0), menu.gameObject, "SceneColoringGame");
		Host.Frame();
		Host.Tap(coloring.gameObject);
		var screen = Find<LoadingScreenController>();
		// The loading screen starts transparent. It is almost opaque by 1.1 s while the menu is
		// still shown, survives the load at 1.3 s, and is gone 1.1 s later.
		Assert.Equal(0, screen.splash.color.a);
		Host.Seconds(1.1f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
		Assert.True(screen.splash.color.a > 0.95f);
		Host.Seconds(0.2f);
		Assert.Equal("ColoringGame", Application.loadedLevelName);
		Assert.NotNull(Find<LoadingScreenController>());
		Host.Seconds(1.1f);
		Assert.Null(Find<LoadingScreenController>());
	}

	[Fact]
	public void NewsPagesWrapBothWaysAndEachArticleShownIsLoggedAndOpens()
	{
		Arrived(SharedConfig.news);
		// Length of the log so far; Substring(mark) looks only at events from the pages shown
		// below.
		int mark = ServerEvents().Length;
		var news = ((GameObject)Object.Instantiate(NewsSplash())).GetComponentInChildren<NewsSceneController>();
		Host.Frame();
		// Opens the first article, then after each of two Prev and two Next steps. The alternating
		// URLs show two articles wrapping both ways.
		foreach (var step in new Action[] { null, news.OnPrev, news.OnPrev, news.OnNext, news.OnNext })
		{
			if (step != null) step();
			news.OnUrl();
		}
		var opened = Opened();
		Assert.NotEqual(opened[0], opened[1]);
		Assert.Equal(new[] { opened[0], opened[1], opened[0], opened[1], opened[0] }, opened);
		// Each opened URL must reach the server as a News event; the check polls because logging
		// runs off the main thread.
		Assert.True(WaitFor(() => opened.All(url => Regex.IsMatch(ServerEvents().Substring(mark), @"eventName=News clientTime=\d+ eventParam=" + Regex.Escape(url)))));
	}

	[Fact]
	public void ParentZoneNewsButtonShowsTheNewsAndItsMarkerGoesOffOnceAllAreRead()
	{
		Arrived(SharedConfig.news);
		var parent = OpenParentZone(NewsSplash());
		Assert.True(parent.buttonNews.activeSelf);
		Assert.True(parent.newsInd.activeSelf);
		parent.SendMessage("ShowNewsSplash");
		Host.Frame();
		Assert.NotNull(Find<NewsSceneController>().image.renderer.material.mainTexture);
		// The marker stays on after only the first page and goes off once Next shows the other
		// article.
		Assert.True(parent.newsInd.activeSelf);
		Find<NewsSceneController>().OnNext();
		Assert.False(parent.newsInd.activeSelf);
	}

	[Fact]
	public void NewsBannerFillsTheBannerStripAndOpensItsArticle()
	{
		Arrived(SharedConfig.newsBanner);
		GameObject adNews;
		BannerCamera(out adNews);
		var banner = adNews.AddComponent<AdNewsController>();
		(banner.image = Child("Image", adNews.transform)).AddComponent<MeshRenderer>();
		Host.Frames(2);
		Assert.True(banner.image.activeInHierarchy);
		Assert.Equal(64, banner.image.renderer.material.mainTexture.width);
		var camera = Camera.main;
		// The strip is 90 of 768 screen units tall; with orthographic size 1 that is 0.234375
		// world units, centred at the bottom edge.
		float strip = 2 * camera.orthographicSize * 90 / 768;
		Assert.Equal(strip, banner.image.transform.lossyScale.y, 4);
		Assert.Equal(camera.transform.position.y - camera.orthographicSize + strip / 2, banner.image.transform.position.y, 4);
		banner.OnUrl();
		Assert.Contains(Opened().Single(), SharedConfig.newsBanner.Articles.Select(a => a.Url));
	}

	[Fact]
	public void EveryFifthLaunchAsksForAReviewThatOpensTheStorePage()
	{
		// Waits for the config that sets the review interval to 5.
		Assert.True(WaitFor(() => SharedConfig.Instance.ReviewSessionCount == "5"));
		// Four saved launches plus this one from the logo make the fifth.
		PlayerPrefs.SetInt("app_start_count", 4);
		MenuController.loadingFromLogoScene = true;
		Menu().ReviewSplash = ReviewSplash();
		Host.Frames(2);
		var review = Find<ReviewSplashController>();
		Assert.Equal("Rate it!", review.txtReview.text);
		review.SendMessage("Review");
		Assert.Equal(new[] { "market://details?id=" + SharedConfig.Instance.BundleID + "&reviewId=0" }, Opened());
		Host.Frame();
		Assert.Null(Find<ReviewSplashController>());
	}

	[Fact]
	public void MenuSpeaksTheSystemLanguageUntilAChoiceIsSavedWhichSurvivesARestart()
	{
		// Each pass resets Host and sets the system language, and the menu text and logo follow
		// that language.
		foreach (var (language, parents, logo) in new[] { (SystemLanguage.French, "Pour parents", 2), (SystemLanguage.German, "For parents", 1), (SystemLanguage.Russian, "Для родителей", 0) })
		{
			Host.Reset();
			Host.Language(language);
			Menu();
			Host.Frame();
			Assert.Equal(parents, menu.btnParentText.text);
			Assert.Equal(new[] { logo }, Enumerable.Range(0, 3).Where(i => menu.logo[i].activeSelf));
		}
		// Saving French makes the menu French after a reset, even though no system language is set
		// to French.
		Localization.Instance.lng = SystemLanguage.French;
		Host.Reset();
		Menu();
		Host.Frame();
		Assert.Equal("Pour parents", menu.btnParentText.text);
	}

	[Fact]
	public void SevenColoursOpenFreelyWhileFourAskToBuyFirst()
	{
		AKAppStore.Init(SharedConfig.Instance.InAppRemoveAdsId);
		Add<UnityTaskScheduler>("Tasks");
		Add<PurchaseManager>("PurchaseManager");
		Menu();
		var four = Button("Colors4", new Vector3(-0.8f, 0, 0), menu.gameObject, "OpenSceneColorSelect4");
		var seven = Button("Colors7", new Vector3(0.8f, 0, 0), menu.gameObject, "OpenSceneColorSelect7");
		// Level 10 before either tap shows the seven button is what sets the level.
		MenuController.diffLevel = 10;
		Host.Frame();
		Host.Tap(four.gameObject);
		Host.Seconds(1.5f);
		// The four-colour button starts a purchase of the remove-ads product and loads nothing.
		Assert.True(Host.Logged("iab.Billing.Purchase(" + SharedConfig.Instance.InAppRemoveAdsId + ","));
		Assert.False(Host.Logged("Scene loaded: ColorSelect"));
		Host.Tap(seven.gameObject);
		Host.Seconds(1.3f);
		Assert.True(Host.Logged("Scene loaded: ColorSelect"));
		Assert.Equal(7, MenuController.diffLevel);
	}

	[Fact]
	public void TrainButtonOffersDifficultiesInTheLanguageAndTheBackgroundClosesThem()
	{
		Host.Language(SystemLanguage.French);
		PurchaseManager.fullVersion = true;
		Menu().diffSpalsh = DiffSplash();
		var train = Button("Train", new Vector3(0, -0.6f, 0), menu.gameObject, "OpenTrainGameScene");
		Host.Frame();
		Host.Tap(train.gameObject);
		Host.Frame();
		var splash = Find<DiffSplashController>();
		Assert.Equal(new[] { "btn_diff_fr_4", "btn_diff_fr_7", "btn_diff_fr_10" },
			new[] { splash.buttonDiffEasy, splash.buttonDiffNormal, splash.buttonDiffHard }.Select(s => s.spriteName));
		// Screen point (50, 50) misses the buttons but lands on the background, which closes the
		// splash.
		Host.Tap(new Vector2(50, 50));
		Assert.Null(Find<DiffSplashController>());
		Host.Tap(train.gameObject);
		Host.Frame();
		Host.Tap(Find<DiffSplashController>().buttonDiffEasy.gameObject);
		Assert.Null(Find<DiffSplashController>());
		Host.Seconds(1.3f);
		Assert.True(Host.Logged("Scene loaded: TrainGame"));
		Assert.Equal(4, MenuController.diffLevel);
	}

	[Fact]
	public void LockedButtonIsGreyAndShakesUntilUnlockedThenOpensItsScene()
	{
		LockedButtonController locked = null;
		Host.Scene("MainMenu", () =>
		{
			Menu();
			var button = Button("Colors10", new Vector3(0.8f, 0, 0), null, "OnButtonPress");
			button.targetObject = button.gameObject;
			button.gameObject.AddComponent<Animation>();
			locked = button.gameObject.AddComponent<LockedButtonController>();
			locked.buttonIcon = Add<tk2dSprite>("Icon", button.transform);
			locked.lockIcon = Child("Lock", button);
			locked.targetObject = menu.gameObject;
			locked.messageName = "OpenSceneColorSelect10";
		});
		Host.Start("MainMenu");
		Host.Frame();
		// A locked icon is grey (128, 128, 128) at alpha 160.
		Assert.Equal((Color)new Color32(128, 128, 128, 160), locked.buttonIcon.color);
		Host.Tap(locked.gameObject);
		Host.Seconds(1.3f);
		// Tapping while locked plays the button's animation and loads nothing.
		Assert.True(Host.Logged("Animation: Colors10 plays"));
		Assert.False(Host.Logged("Scene loaded: ColorSelect"));

		PurchaseManager.fullVersion = true;
		// With the full version, RemoveLock destroys the lock icon and turns the icon white; the
		// next tap opens level 10.
		locked.RemoveLock();
		Host.Frame();
		Assert.True(locked.lockIcon == null);
		Assert.Equal(Color.white, locked.buttonIcon.color);
		Host.Tap(locked.gameObject);
		Host.Seconds(1.3f);
		Assert.True(Host.Logged("Scene loaded: ColorSelect"));
		Assert.Equal(10, MenuController.diffLevel);
	}

	[Fact]
	public void ParentButtonAsksASumAndTheRightAnswerOpensTheParentZone()
	{
		Menu().calculatorSplash = Calculator();
		menu.parentSplash = ParentSplash();
		var parents = Button("Parents", new Vector3(-0.8f, 0.6f, 0), menu.gameObject, "ShowCalculatorSplash");
		Host.Frame();
		Host.Tap(parents.gameObject);
		Host.Frame();
		var gate = Find<CalculatorSplashController>();
		Assert.StartsWith("To enter the parent zone", gate.equationText.text);
		// Adds every number in the equation text to get the answer to enter.
		int sum = Regex.Matches(gate.equationText.text, @"\d+").Sum(m => int.Parse(m.Value));
		// A wrong 9 is wiped by C before the sum is typed.
		gate.SendMessage("OnPressKey9");
		gate.SendMessage("OnPressKeyC");
		foreach (char digit in sum.ToString()) gate.SendMessage("OnPressKey" + digit);
		Host.Frame();
		Assert.Null(Find<CalculatorSplashController>());
		Assert.NotNull(Find<ParentSplashController>());
	}

	[Fact]
	public void ParentZoneOpensSocialPagesAndMailsAndAsksTheStoreToRestore()
	{
		var config = SharedConfig.Instance;
		Assert.True(WaitFor(() => config.SupportEmail == "support@example.com"));
		AKAppStore.Init(config.InAppRemoveAdsId);
		Add<PurchaseManager>("PurchaseManager");
		var parent = OpenParentZone();
		// Order matters: the assertions read the opened URLs by position.
		foreach (var button in new[] { "OpenFacebook", "OpenTwitter", "TellFriend", "BugReport", "RequestFeature", "RestorePurchases" })
			parent.SendMessage(button);
		var opened = Opened();
		Assert.Equal(new[] { config.FacebookURL, config.TwitterURL }, opened.Take(2));
		Assert.StartsWith("mailto:?subject=" + Uri.EscapeDataString(Localization.Instance.GetLocalization("MessageSubjTellFriend")) + "&body=Hello", opened[2]);
		// The app links are joined by newlines and escaped into the mail body.
		Assert.Contains(Uri.EscapeDataString(string.Join("\n", config.DownloadAppUrlsList)), opened[2]);
		Assert.StartsWith("mailto:support@example.com?subject=Bug%20Report&body=Hello", opened[3]);
		Assert.Contains(Uri.EscapeDataString("Device model: Stand-in device"), opened[3]);
		Assert.StartsWith("mailto:support@example.com?subject=Feature%20Request&body=Hello", opened[4]);
		Assert.True(Host.Logged("iab.Billing.RestoreCompleteProducts([" + config.InAppRemoveAdsId + "]"));
	}

	[Fact]
	public void EachSceneShownAndEachParentZoneActionIsLoggedOnTheServer()
	{
		// The Facebook action runs before the menu reloads; both it and the scene view must reach
		// the server.
		OpenParentZone().OpenFacebook();
		Host.Scene("MainMenu", () => { MainCamera(); Add<AudioSource>("Audio").gameObject.AddComponent<AudioManager>(); });
		Application.LoadLevel("MainMenu");
		Host.Frame();
		Assert.True(WaitFor(() => Regex.IsMatch(ServerEvents(), @"eventName=View clientTime=\d+ eventParam=Scene##MainMenu")
			&& Regex.IsMatch(ServerEvents(), @"eventName=UserAction clientTime=\d+ eventParam=MainMenu\.ForParents\.Facebook\(ParentSplashController\)")));
	}

	[Fact]
	public void WithoutAnAdTheNewsBannerGetsAStripBelowTheGameButBuyersGetNone()
	{
		Host.ScreenSize(1280, 800);
		var corner = Add<PositionController>("Corner");
		corner.Position = PositionController.pos.UpperRight;
		GameObject adNews;
		var camera = BannerCamera(out adNews);
		Host.Frame();
		// 90 of the screen's 800 pixels go to the strip, so the orthographic size grows to 800 /
		// 710 ≈ 1.1268 and the camera drops to y = 1 − 1.1268.
		float size = 800f / (800 - 90);
		Assert.True(adNews.activeSelf);
		Assert.True(Host.Logged("AdView.setVisibility(8)"));
		Assert.Equal(size, Camera.main.orthographicSize, 4);
		Assert.Equal(1 - size, camera.transform.position.y, 4);
		// The upper-right corner lands at aspect 1280 / 800 times the new size, about 1.8028.
		Assert.Equal(1280f / 800 * size, corner.transform.position.x, 4);

		Host.Reset();
		PurchaseManager.fullVersion = true;
		BannerCamera(out adNews);
		Host.Frame();
		// Buyers get neither the banner nor a strip, and the size stays 1.
		Assert.False(adNews.activeSelf);
		Assert.Equal(1, Camera.main.orthographicSize);

		// without an ad unit id there is no ad view: the news banner, and no strip
		Host.Reset();
		PurchaseManager.fullVersion = false;
		string admob = SharedConfig.Instance.AdmobID;
		// An empty ad unit id should leave no ad view, so the banner shows and no strip is made.
		SharedConfig.Instance.AdmobID = "";
		try
		{
			BannerCamera(out adNews);
			SharedConfig.Advertisement.GetState().Clear();
			Host.Frame();
			Assert.True(adNews.activeSelf);
			Assert.Equal(1, Camera.main.orthographicSize);
			Assert.False(Host.Logged("Exception"));
		}
		finally
		{
			// The id is put back even when an assert fails, so it does not carry into later tests.
			SharedConfig.Instance.AdmobID = admob;
		}
	}

	[Fact]
	public void BackKeyOpensTheQuitSplashClosesItOnASecondPressAndQuitQuits()
	{
		SetStatic(typeof(AndroidBackButton), "time", 0f);
		Menu();
		var back = Add<AndroidBackButton>("Back");
		back.QuitApplication = true;
		back.quitSplash = QuitSplash();
		// Escape is pressed only after 2.1 s of scene time, once here and again further on.
		Host.Seconds(2.1f);
		// A held press opens the quit splash, and a one-frame press 1.1 s later closes it.
		Press(KeyCode.Escape, 1);
		Assert.Equal("Are you sure\nyou want to quit?", Find<QuitSplashController>().text.text);
		Host.Seconds(1.1f);
		Press(KeyCode.Escape, Host.DeltaTime);
		Assert.Null(Find<QuitSplashController>());
		Host.Seconds(2.1f);
		Press(KeyCode.Escape, Host.DeltaTime);
		Find<QuitSplashController>().SendMessage("Quit");
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void BackKeyInAGameGoesBackToTheMainMenu()
	{
		SetStatic(typeof(AndroidBackButton), "time", 0f);
		Host.Scene("ColoringGame", () =>
		{
			MainCamera();
			var back = Add<AndroidBackButton>("Back");
			back.targetObject = Add<ButtonBackController>("BackButton").gameObject;
			back.messageName = "SceneMainMenu";
		});
		Host.Start("ColoringGame");
		Host.Seconds(2.1f);
		// In a game scene the press goes to the back button's SceneMainMenu and loads the menu.
		Press(KeyCode.Escape, 1.2f);
		Assert.Equal("MainMenu", Application.loadedLevelName);
	}

	// The rules the menu and the shell rest on.

	[Fact]
	public void ParentGateClosesOnAThirdDigitAndLetsNoWrongSumIn()
	{
		Menu().calculatorSplash = Calculator();
		menu.parentSplash = ParentSplash();
		Host.Frame();
		menu.ShowCalculatorSplash();
		Host.Frame();
		var gate = Find<CalculatorSplashController>();
		// Two digits leave the gate open. A third digit closes it, and 111 does not open the
		// parent zone.
		gate.SendMessage("OnPressKey1");
		gate.SendMessage("OnPressKey1");
		Host.Frame();
		Assert.NotNull(Find<CalculatorSplashController>());
		gate.SendMessage("OnPressKey1");
		Host.Frame();
		Assert.Null(Find<CalculatorSplashController>());
		Assert.Null(Find<ParentSplashController>());
	}

	[Fact]
	public void ReviewIsAskedOnlyOnMultiplesOfTheCountAndReturnsToTheMenuDoNotCount()
	{
		Assert.True(WaitFor(() => SharedConfig.Instance.ReviewSessionCount == "5"));
		var asked = new List<int>();
		for (int launch = 1; launch <= 11; launch++)
		{
			Host.Reset();
			// Launches 1–10 come from the logo and count; the 11th is a return to the menu and
			// does not.
			MenuController.loadingFromLogoScene = launch <= 10;
			Menu().ReviewSplash = ReviewSplash();
			Host.Frame();
			if (Find<ReviewSplashController>() != null) asked.Add(launch);
		}
		// With an interval of 5 the review is asked at the fifth and tenth launches only.
		Assert.Equal(new[] { 5, 10 }, asked);
		Assert.Equal(10, PlayerPrefs.GetInt("app_start_count"));
	}

	[Fact]
	public void ParentZoneCyclesLanguageMusicAndPlayingTimeAndWrapsRound()
	{
		var parent = OpenParentZone();
		var seen = new List<string>();
		for (int i = 0; i < 4; i++)
		{
			// Each round presses language, music and timer once; after four rounds all three are
			// back where they started.
			foreach (var button in new[] { "SetLanguage", "SetMusicVolume", "SetGameTimer" }) parent.SendMessage(button);
			seen.Add(string.Join(" ", parent.lngSprite.spriteName, menu.btnParentText.text, parent.musicSprite.spriteName, Camera.main.audio.volume * 100, Label(parent.buttonTimer)));
		}
		Assert.Equal(new[]
		{
			"btn_lng_fr Pour parents btn_music_75 75 Temps de jeu: 3 min",
			"btn_lng_ru Для родителей btn_music_100 100 Время игры: ∞",
			"btn_lng_un For parents btn_music_0 0 Playing time: 1 min",
			"btn_lng_en For parents btn_music_25 25 Playing time: 2 min",
		}, seen);
	}

	[Fact]
	public void TranslationsFallBackToTheirIdAndABadSavedLanguageToTheSystemOne()
	{
		// Saved language 2 is French; an unknown id comes back unchanged.
		PlayerPrefs.SetInt("lang", 2);
		Assert.Equal(("Proche", "Error_samsung"), (Localization.Instance.GetLocalization("Close"), Localization.Instance.GetLocalization("Error_samsung")));
		// Saved language 9 is not valid, so the system language is used.
		PlayerPrefs.SetInt("lang", 9);
		Host.Language(SystemLanguage.Russian);
		Assert.Equal("Закрыть", Localization.Instance.GetLocalization("Close"));
	}

	[Fact]
	public void AdSplashGreetsANonBuyerBackInTheMenuOncePerRunTwoMinutesAfterLaunchInTheirLanguage()
	{
		// Resets Host, sets the system language, registers both ad splashes, and backdates the
		// launch time by the given minutes. Returns the splash name and its buy label, or null if
		// no splash was shown.
		Func<double, SystemLanguage, string> adAfter = (minutes, language) =>
		{
			Host.Reset();
			Host.Language(language);
			Host.Resource("AdSplashes/AdSplashEn", AdSplash("AdSplashEn"));
			Host.Resource("AdSplashes/AdSplashRu", AdSplash("AdSplashRu"));
			SetStatic(typeof(MenuController), "appStartTime", DateTime.Now.AddMinutes(-minutes));
			Menu();
			Host.Frame();
			var ad = Find<AdSplashController>();
			return ad == null ? null : ad.name + " " + ad.btnBuyText.text;
		};
		PurchaseManager.fullVersion = true;
		// Buyers see no ad, and neither does a non-buyer one minute after launch.
		Assert.Null(adAfter(3, SystemLanguage.English));
		PurchaseManager.fullVersion = false;
		Assert.Null(adAfter(1, SystemLanguage.English));
		Assert.Equal("AdSplashEn(Clone) BUY", adAfter(3, SystemLanguage.English));
		// A second menu visit in the same run gets no ad until isAdShowed is cleared.
		Assert.Null(adAfter(3, SystemLanguage.English));
		SetStatic(typeof(MenuController), "isAdShowed", false);
		Assert.Equal("AdSplashRu(Clone) КУПИТЬ", adAfter(3, SystemLanguage.Russian));
	}
}
