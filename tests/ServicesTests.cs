// The game's own services that the stand-ins lacked: the analytics queue, remote config, news, the
// unlock kept in encrypted prefs, and the task library's workers.
extern alias game;
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Threading;
using UnityEngine;
using Xunit;
using GameTask = game::System.Threading.Tasks.Task;

public class ServicesTests : GameTest
{
	[Fact]
	public void EventQueueIsKeptOnDiskAndSentAfterARestart()
	{
		var proxy = WebRequest.DefaultWebProxy;
		// A proxy on a closed local port stops every send, so the event stays in the JSON queue
		// file under temporaryCachePath/FMPClient/QueueTest.
		WebRequest.DefaultWebProxy = new WebProxy("http://127.0.0.1:1");
		try
		{
			var client = new FMPClient("QueueTest", "first-run");
			client.LogEvent("Coloured", "red");
			// the sender does not keep the process alive
			Assert.True(((Thread)typeof(FMPClient).GetField("EventThread", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(client)).IsBackground);
			var saved = (IEnumerable)AKJson.Decode(File.ReadAllText(Path.Combine(Application.temporaryCachePath, "FMPClient", "QueueTest")));
			Assert.Contains(saved.Cast<IDictionary>(), e => (string)e["eventName"] == "Coloured");
		}
		finally
		{
			// The proxy is restored in finally so that later sends, and other tests, reach the
			// server.
			WebRequest.DefaultWebProxy = proxy;
		}
		// A new client with the same queue name and a new client id sends the saved event, and the
		// server logs it under the new id.
		new FMPClient("QueueTest", "second-run");
		Assert.True(WaitFor(() => ServerLogged("clientId=second-run eventName=Coloured clientTime=")));
	}

	[Fact]
	public void ConfigTakesTheServersValuesAndKeepsTheDefaultsOfTheRest()
	{
		var config = SharedConfig.Instance;
		// The config loads asynchronously; the review count of "5" shows that the server's values
		// have arrived.
		Assert.True(WaitFor(() => config.ReviewSessionCount == "5"));
		Assert.Equal("support@example.com", config.SupportEmail);
		Assert.Equal("150", config.AdShowTimeDiff);
		Assert.Equal(2, config.DownloadAppUrlsList.Count);
	}

	[Fact]
	public void NewsArriveWithTheirImagesAndTheMenuMarkerGoesOffOnceAllAreRead()
	{
		MainCamera();
		var menu = Add<MenuController>("Menu");
		menu.logo = new[] { new GameObject("ru"), new GameObject("en"), new GameObject("fr") };
		menu.newsInd = new GameObject("newsInd");
		SharedConfig.news.UpdateNews();
		// The menu marker turns on once news exists, and every article's image file must decode as
		// an image.
		Assert.True(WaitFor(() => SharedConfig.news.HasNews && menu.newsInd.activeSelf));
		foreach (var article in SharedConfig.news.Articles)
			Assert.True(new Texture2D(4, 4, TextureFormat.DXT5, false).LoadImage(File.ReadAllBytes(article.GetImageFilename())));

		var news = Add<NewsSceneController>("News", new GameObject("NewsSplash").transform);
		news.prevButton = new GameObject("prev");
		news.nextButton = new GameObject("next");
		news.image = new GameObject("image");
		news.image.AddComponent<MeshRenderer>();
		Host.Frame();
		// The marker stays on after the news scene starts, and a single OnNext turns it off here.
		Assert.True(menu.newsInd.activeSelf);
		news.OnNext();
		Assert.False(menu.newsInd.activeSelf);
		Assert.Equal(64, news.image.renderer.material.mainTexture.width);
	}

	/// <summary>
	/// Answers every Purchase call at once with OnComplete and no arguments.
	/// </summary>
	static object PaidBilling(AndroidJavaObject billing, string method, object[] args)
	{
		if (method == "Purchase") ((AndroidJavaProxy)args[1]).Invoke("OnComplete");
		return null;
	}

	[Fact]
	public void UnlockSurvivesARestartWhileAHandWrittenValueUnlocksNothing()
	{
		// A plain int written to prefs does not count as an unlock.
		PlayerPrefs.SetInt("TrainState", 1);
		PlayerPrefs.Save();
		Assert.False(PurchaseManager.fullVersion);

		AndroidJavaObject.Classes["by.rallenex.iab.Billing"] = PaidBilling;
		AKAppStore.Init(SharedConfig.Instance.InAppRemoveAdsId);
		MainCamera().AddComponent<UnityTaskScheduler>();
		Add<PurchaseManager>("PurchaseManager");
		PurchaseManager.Instance.Purchase("test");
		Host.Seconds(0.5f);
		Assert.True(PurchaseManager.fullVersion);

		// Clearing the cached flag and resetting the host forces the unlock to be read back from
		// stored prefs.
		SetStatic(typeof(PurchaseManager), "_isFullVersion", false);
		Host.Reset();
		Assert.True(PurchaseManager.fullVersion);
	}

	[Fact]
	public void StartNewAndDelayComplete()
	{
		int ran = 0;
		// StartNew must run its work on a thread other than the test's, and both tasks must finish
		// within 5 seconds.
		var work = GameTask.Factory.StartNew(() => ran = Thread.CurrentThread.ManagedThreadId);
		var delay = GameTask.Delay(TimeSpan.FromMilliseconds(100));
		Assert.True(SpinWait.SpinUntil(() => work.IsCompleted && delay.IsCompleted, 5000));
		Assert.NotEqual(Thread.CurrentThread.ManagedThreadId, ran);
	}
}
