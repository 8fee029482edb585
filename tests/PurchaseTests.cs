// The unlock purchase: buy splash, unlock and reload, restore, and the ad and demo splashes' buy buttons.
using System;
using System.Linq;
using UnityEngine;
using Xunit;

public class PurchaseTests : GameTest
{
	/// <summary>
	/// Java class name that the fake AndroidJavaObject registry is keyed by; Answer replaces its
	/// handler, and the log assertions match billing calls against the "Android: " entries for this
	/// name.
	/// </summary>
	const string Billing = "by.rallenex.iab.Billing";

	/// <summary>
	/// xUnit builds a new instance for each test, so every test starts with the store initialised
	/// with the remove-ads product id before any menu or purchase call.
	/// </summary>
	public PurchaseTests()
	{
		AKAppStore.Init(SharedConfig.Instance.InAppRemoveAdsId);
	}

	/// <summary>
	/// Reads the label from the first tk2dTextMesh found on the button or its children, which is
	/// where TextButton puts it.
	/// </summary>
	static string Text(tk2dButton button) { return button.GetComponentInChildren<tk2dTextMesh>().text; }

	/// <summary>
	/// Replaces the Billing handler so that a call to the named Java method invokes the named
	/// callback on the proxy passed as the call's second argument. A null answer gives no callback
	/// arguments; otherwise the answer is the only argument. For example, Answer("Purchase",
	/// "OnAborted", "Network error") turns the next Purchase call into OnAborted("Network error").
	/// Calls to other methods only return null.
	/// </summary>
	static void Answer(string method, string callback, object answer)
	{
		AndroidJavaObject.Classes[Billing] = (billing, m, args) =>
		{
			if (m == method) ((AndroidJavaProxy)args[1]).Invoke(callback, answer == null ? new object[0] : new[] { answer });
			return null;
		};
	}

	// The main menu with a buy button and a locked one; the purchase manager and the main-thread
	// task worker come from the start of the game.
	static ButtonBuyController MainMenu()
	{
		// The buy splash prefab has a wait part and a fail part; the tests use each part's scale
		// as its visibility, with one for shown and zero for hidden.
		Add<PurchaseManager>("PurchaseManager").buySplash = Host.Prefab(() =>
		{
			var splash = Add<BuySplashController>("BuySplash");
			splash.waitSplash = new GameObject("Wait");
			splash.failSplash = new GameObject("Fail");
			// Both parts are children of the splash, so they move with it and are destroyed with
			// it.
			splash.waitSplash.transform.parent = splash.failSplash.transform.parent = splash.transform;
			splash.btnCancelWait = TextButton("CancelWait", -0.5f, splash, "Cancel", splash.waitSplash);
			splash.btnCancelFail = TextButton("CancelFail", 0, splash, "Cancel", splash.failSplash);
			splash.btnRetryFail = TextButton("RetryFail", 0.5f, splash, "Retry", splash.failSplash);
			splash.errorText = Add<tk2dTextMesh>("Error", splash.failSplash.transform);
			return splash.gameObject;
		});
		Add<UnityTaskScheduler>("Tasks");
		Host.Scene("MainMenu", () =>
		{
			MainCamera().transform.position = new Vector3(0, 0, -50);
			Add<ButtonBuyController>("BuyButton");
			var locked = Add<LockedButtonController>("ColoringButton");
			locked.lockIcon = Add<tk2dSprite>("Lock", locked.transform).gameObject;
			locked.buttonIcon = Add<tk2dSprite>("Icon", locked.transform);
		});
		// One frame lets the scene's objects start before the buy button is looked up.
		Host.Start("MainMenu");
		Host.Frame();
		return Find<ButtonBuyController>();
	}

	/// <summary>
	/// Places the button at the given x and at y -0.5, shrinks it to 0.4 scale, and adds the text
	/// mesh child that Text reads. The splash object and the message name go to the shared Button
	/// helper.
	/// </summary>
	static tk2dButton TextButton(string name, float x, BuySplashController splash, string message, GameObject parent)
	{
		var button = Button(name, new Vector3(x, -0.5f, 0), splash.gameObject, message, parent.transform);
		button.transform.localScale = new Vector3(0.4f, 0.4f, 1);
		Add<tk2dTextMesh>(name + "Text", button.transform);
		return button;
	}

	[Fact]
	public void UnpaidPurchaseShowsTheWaitSplashThenTheErrorWhereRetryBuysAgainAndCancelPutsItAway()
	{
		// No Answer is installed, so the wait part is shown at once and the fail part stays hidden
		// until the next frame.
		MainMenu().SendMessage("Purchase");
		var splash = Find<BuySplashController>();
		Assert.Equal(Vector3.one, splash.waitSplash.transform.localScale);
		Assert.Equal(Vector3.zero, splash.failSplash.transform.localScale);
		Assert.Equal("Cancel", Text(splash.btnCancelWait));

		Host.Frame();
		Assert.Equal(Vector3.zero, splash.waitSplash.transform.localScale);
		Assert.Equal(Vector3.one, splash.failSplash.transform.localScale);
		Assert.Equal("Cannot connect\nto Google Play", splash.errorText.text);
		Assert.Equal("Retry", Text(splash.btnRetryFail));

		// Retry issues a second Purchase for the unlock product, so two calls are logged and the
		// wait part shows again until the next frame switches to the error.
		Host.Tap(splash.btnRetryFail.gameObject);
		Assert.Equal(2, LogCount("Android: " + Billing + ".Purchase(by.rallenex.train.unlock"));
		Assert.Equal(Vector3.one, splash.waitSplash.transform.localScale);
		Host.Frame();
		Assert.Equal(Vector3.one, splash.failSplash.transform.localScale);

		// Cancel moves the splash to z 20 rather than destroying it. The game stays locked, and
		// the failure event reaches the server asynchronously, hence WaitFor.
		Host.Tap(splash.btnCancelFail.gameObject);
		Assert.Equal(20, splash.transform.position.z);
		Assert.False(PurchaseManager.fullVersion);
		Assert.True(WaitFor(() => ServerLogged("eventName=Purchase_Failed")));
	}

	[Fact]
	public void PaidPurchaseUnlocksTheMenuReloadsItWithoutBuyButtonsAndLogsWhereItWasBought()
	{
		Answer("Purchase", "OnComplete", null);
		var buy = MainMenu();
		var locked = Find<LockedButtonController>();
		// Until the unlock, the locked button's icon is tinted grey (128) with alpha 160.
		Assert.Equal((Color)new Color32(128, 128, 128, 160), locked.buttonIcon.color);

		buy.SendMessage("Purchase");
		// With OnComplete answered, one frame is enough: the buy button, the splash and the lock
		// icon are destroyed, which the implicit Unity bool checks detect.
		Host.Frame();
		Assert.True(PurchaseManager.fullVersion);
		Assert.False(buy);
		Assert.False(Find<BuySplashController>());
		Assert.False(locked.lockIcon);
		Assert.Equal(Color.white, locked.buttonIcon.color);

		// After 1.2 s the menu scene has been loaded a second time, and the reloaded menu has no
		// buy button and an untinted icon.
		Host.Seconds(1.2f);
		Assert.Equal(2, LogCount("Scene loaded: MainMenu"));
		Host.Frame();
		Assert.False(Find<ButtonBuyController>());
		Assert.Equal(Color.white, Find<LockedButtonController>().buttonIcon.color);
		Assert.True(WaitFor(() => ServerLogged("eventName=Purchase from Main menu")));
	}

	[Fact]
	public void RestoreUnlocksOnlyWhenTheStoreListsTheProductAsBought()
	{
		var buy = MainMenu();
		// Without an answer the restore gets no product list, so after two frames the game is
		// still locked and the buy button remains.
		PurchaseManager.Instance.RestoreCompleteProducts(true);
		Host.Frames(2);
		Assert.False(PurchaseManager.fullVersion);
		Assert.True(buy);

		// The store now answers with a JSON array holding the remove-ads id, which is enough to
		// unlock and remove the buy button within one frame.
		Answer("RestoreCompleteProducts", "OnPurchasesListRecieved", "[\"" + SharedConfig.Instance.InAppRemoveAdsId + "\"]");
		PurchaseManager.Instance.RestoreCompleteProducts(true);
		Host.Frame();
		Assert.True(PurchaseManager.fullVersion);
		Assert.False(buy);
		Assert.True(WaitFor(() => ServerLogged("eventName=Purchase from Restore products")));
	}

	static GameObject AdSplash(string name)
	{
		// Builds an ad splash prefab whose buy sprite carries the text mesh that InstantiateAd
		// fills per language.
		return Host.Prefab(() =>
		{
			var ad = Add<AdSplashController>(name);
			ad.image = Add<tk2dSprite>("Image", ad.transform);
			ad.image.scale = new Vector3(2, 1.5f, 1);
			ad.closeButton = Add<tk2dSprite>("Close", ad.transform);
			ad.buyButton = Add<tk2dSprite>("Buy", ad.transform);
			ad.btnBuyText = Add<tk2dTextMesh>("BuyText", ad.buyButton.transform);
			return ad.gameObject;
		});
	}

	[Fact]
	public void AdSplashOfThePlayersLanguageAndTheDemoSplashSellTheUnlock()
	{
		Answer("Purchase", "OnComplete", null);
		MainMenu();
		var demo = Add<DemoColoringSplashController>("DemoSplash");
		demo.splashText = Add<tk2dTextMesh>("Text", demo.transform);
		demo.btnBuyText1 = Add<tk2dTextMesh>("Buy1", demo.transform);
		demo.btnBuyText2 = Add<tk2dTextMesh>("Buy2", demo.transform);
		// The ads are registered under the resource paths that InstantiateAd picks from by the
		// player's language.
		Host.Resource("AdSplashes/AdSplashRu", AdSplash("AdSplashRu"));
		Host.Resource("AdSplashes/AdSplashEn", AdSplash("AdSplashEn"));
		Host.Language(SystemLanguage.English);
		AdSplashController.InstantiateAd();
		Host.Frame();
		Assert.Equal("+remove ads", demo.btnBuyText2.text);
		Assert.Equal("AdSplashEn(Clone)", Find<AdSplashController>().name);
		// Closing and then passing a frame removes the English ad before the Russian one is
		// created.
		Find<AdSplashController>().Close();
		Host.Frame();
		Host.Language(SystemLanguage.Russian);
		AdSplashController.InstantiateAd();
		var ad = Find<AdSplashController>();
		Assert.Equal("AdSplashRu(Clone)", ad.name);
		Assert.Equal("КУПИТЬ", ad.btnBuyText.text);

		// Both buy buttons call Purchase: the ad destroys itself after a frame, two Purchase calls
		// are logged, and each event names its screen.
		ad.OnBuyButtonClick();
		Host.Frame();
		Assert.False(ad);
		demo.OnButtonBuyClick();
		Host.Frame();
		Assert.Equal(2, LogCount("Android: " + Billing + ".Purchase("));
		Assert.True(WaitFor(() => ServerLogged("eventName=Purchase from Advertisment splash") && ServerLogged("eventName=Purchase from Mix color scene")));

		// Once unlocked, a newly added demo splash destroys itself within one frame.
		var again = Add<DemoColoringSplashController>("DemoSplash");
		Host.Frame();
		Assert.False(again);
	}

	[Fact]
	public void StoreCancelsCloseTheSplashWhileOtherAbortsShowTheError()
	{
		MainMenu();
		foreach (var abort in new[] { "User canceled", "Purchase Canceled", "Unknown Reason", "Network error", "" })
		{
			Answer("Purchase", "OnAborted", abort);
			PurchaseManager.Instance.Purchase("Main menu");
			Host.Frame();
			var splash = Find<BuySplashController>();
			// Reasons containing "anceled" or "Unknown" count as a cancel and close the splash;
			// any other reason, such as "Network error", shows the fail part.
			bool cancel = abort.Contains("anceled") || abort.Contains("Unknown");
			Assert.True(cancel ? !splash : splash.failSplash.transform.localScale == Vector3.one, abort);
			// Closing any remaining splash and passing a frame makes the next reason start without
			// one.
			if (splash) splash.Close();
			Host.Frame();
		}
	}
}
