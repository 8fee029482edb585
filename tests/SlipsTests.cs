// Slips that gave wrong results: the review count fallback, the interpolation segment, the skew that
// was never applied, and the Windows Phone store that never answered.
using System.Collections.Generic;
using UnityEngine;
using WPUnityPlugins;
using Xunit;

public class SlipsTests : GameTest
{
	[Fact]
	public void AnUnparsableReviewCountFallsBackToFourAndTheMenuStillStarts()
	{
		var config = SharedConfig.Instance;
		Assert.True(WaitFor(() => config.ReviewSessionCount == "5"));
		// The word cannot be parsed as a count. With a start count of 3 and loading from the logo
		// scene, the menu still starts and shows the review splash.
		config.ReviewSessionCount = "often";
		try
		{
			PlayerPrefs.SetInt("app_start_count", 3);
			MenuController.loadingFromLogoScene = true;
			var review = Host.Prefab(() => new GameObject("ReviewSplash"));
			Host.Scene("MainMenu", () =>
			{
				MainCamera();
				var menu = new GameObject("Menu").AddComponent<MenuController>();
				menu.logo = new[] { new GameObject("ru"), new GameObject("en"), new GameObject("fr") };
				menu.newsInd = new GameObject("newsInd");
				menu.ReviewSplash = review;
			});
			Host.Start("MainMenu");
			Host.Frame();
			Assert.NotNull(GameObject.Find("ReviewSplash(Clone)"));
		}
		finally
		{
			// Restored in finally so that other tests see the server's value.
			config.ReviewSessionCount = "5";
		}
	}

	[Fact]
	public void InterpolationReadsTheSegmentThatHoldsXAndClampsOutside()
	{
		var line = new HelpersEx.LinearInterp();
		// The points are set out of order at x 2, 0 and 1. Get(0.5) lies between 0 and 10 and
		// gives 5, Get(1.5) lies between 10 and 0 and gives 5, and x outside 0..2 clamps to the
		// end values of 0.
		line.Set(2, 0);
		line.Set(0, 0);
		line.Set(1, 10);
		Assert.Equal(5, line.Get(0.5f));
		Assert.Equal(5, line.Get(1.5f));
		Assert.Equal(0, line.Get(-1));
		Assert.Equal(0, line.Get(3));
	}

	[Fact]
	public void SkewIsAppliedWhenTheAngleChanges()
	{
		var skewed = new GameObject("flag").AddComponent<SkewAnimator>();
		Host.Frame();
		// At angle zero the "flag_scale" object keeps unit scale, and changing skewAngle must
		// change it by the next frame.
		Assert.Equal(Vector3.one, GameObject.Find("flag_scale").transform.localScale);
		skewed.skewAngle = 30;
		Host.Frame();
		Assert.NotEqual(Vector3.one, GameObject.Find("flag_scale").transform.localScale);
	}

	[Fact]
	public void WindowsPhoneStoreAnswersUnpaid()
	{
		var store = new WPInAppPurchases();
		Dictionary<string, Dictionary<string, string>> products = null;
		// The callback runs before the call returns, so products is already filled, and the unlock
		// is reported as not purchased.
		store.GetProductsInformation(new List<string> { "unlock" }, info => products = info);
		Assert.False(new AKAppStore.Product("unlock", products["unlock"]).IsPurchased);

		string aborted = null;
		store.onPurchaseAborted += (id, reason) => aborted = id + ": " + reason;
		// Purchase aborts before returning, with the product id ahead of the reason.
		store.Purchase("unlock");
		Assert.StartsWith("unlock: ", aborted);
	}
}
