/*
 * Creates an Android banner ad from Unity through JNI, sizes it from the screen's pixel metrics,
 * puts it in a full-screen LinearLayout laid over the activity's content, starts loading it, and
 * then shows or hides it. The constructor calls Init, which calls EnableAds, which posts all view
 * work to the Android UI thread. isAdEnable and adView are therefore set only after that posted
 * work runs, and Show and Hide do nothing until then. Sizes and load status go into one static
 * dictionary: Init writes it, the Java listener proxy updates it, and Width, Height and Available
 * read it. A separate static path loads and shows an interstitial ad.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class AKAdvertisement
{
    private AndroidJavaObject currentActivity;
    private AndroidJavaObject currAdSize;
    private AndroidJavaObject layout;
    private AndroidJavaObject adView;
    /// <summary>
    /// Set to true only inside EnableAds' UI-thread work, once the view is attached and loading.
    /// Show and Hide check it, and DisableAds clears it.
    /// </summary>
    private bool isAdEnable;
    /// <summary>
    /// Tracks the view's visibility, so Show and Hide call setVisibility only when the state
    /// actually changes.
    /// </summary>
    private bool isAdVisible;
    private bool debug;
    private string pubId = string.Empty;
    /// <summary>
    /// The two gravity fields are OR-ed together in EnableAds to place the ad inside the
    /// full-screen container.
    /// </summary>
    private int advOrientation = 1;
    private int verticalGravity = 80;
    private int horizontalGravity = 1;

    public AKAdvertisement(Dictionary<string, string> options, string adBannerContentProvider)
    {
        Init(options, adBannerContentProvider);
    }
    /// <summary>
    /// The Java side calls these methods by name through the listener interface. They write only
    /// static state, because a nested proxy has no reference to the outer instance.
    /// </summary>
    private class AdListenerCallback : AndroidJavaProxy
    {
        public AdListenerCallback() : base("by.rallenex.googleservices.admob.AdmobProxy$IAdListener") { }

        void onAdLoaded()
        {
            UnityEngine.Debug.Log("Adv Received");
            isReceiveAd = true;
            states["available"] = isReceiveAd ? "1" : "0";
        }

        void onAdFailedToLoad(int errorCode)
        {
            UnityEngine.Debug.Log("Failed to receive ad " + errorCode);
            isReceiveAd = false;
            states["available"] = isReceiveAd ? "1" : "0";
        }
    }
    /// <summary>
    /// Static, so one value is shared by all instances and the proxy can set it.
    /// </summary>
    static bool isReceiveAd = false;
    public int Width
    {
        get
        {
            int i = 0;
            string s;
            // Gives 0 when the key is missing or not an integer. For example, a stored "50"
            // returns 50.
            return GetState().TryGetValue("width", out s) && int.TryParse(s, out i) ? i : 0;
        }
    }

    public int Height
    {
        get
        {
            int i = 0;
            string s;
            return GetState().TryGetValue("height", out s) && int.TryParse(s, out i) ? i : 0;
        }
    }

    public bool Available
    {
        get
        {
            string s = "0";
            // True only when the stored value is exactly "1". A missing key leaves s null, so the
            // result is false.
            return GetState().TryGetValue("available", out s) ? s == "1" : s == "1";
        }
    }
    /// <summary>
    /// Shared by every instance. Init overwrites all three keys, and the listener rewrites
    /// "available".
    /// </summary>
    private static Dictionary<string, string> states = new Dictionary<string, string>();
    public void Init(Dictionary<string, string> options, string adBannerContentProvider)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        // Unity's running Android activity, read from UnityPlayer's static field. Every later UI
        // call goes through it.
        currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");

        // The options dictionary must contain an "admob" key, or the indexer throws. A null or
        // empty id returns here, leaving states unset and no ad view created.
        if (string.IsNullOrEmpty(options["admob"]))
        {
            return;
        }
        pubId = options["admob"];

        AndroidJavaObject resources = currentActivity.Call<AndroidJavaObject>("getResources");
        AndroidJavaObject metrics = resources.Call<AndroidJavaObject>("getDisplayMetrics");
        AndroidJavaClass adSize = new AndroidJavaClass("com.google.android.gms.ads.AdSize");

        // Screens of at least 800 by 750 pixels get the leaderboard size. For example, 1080x1920
        // qualifies, while 720x1280 falls to the random choice below.
        if (metrics.Get<int>("widthPixels") >= 800 && metrics.Get<int>("heightPixels") >= 750)
        {
            currAdSize = adSize.GetStatic<AndroidJavaObject>("LEADERBOARD"); //90 dp
        }
        else
        {
            System.Random rnd = new System.Random();
            // Next(2) yields only 0 or 1, so the full-width auto-height size and BANNER are each
            // picked about half the time.
            switch (rnd.Next(2))
            {
                case 0: currAdSize = new AndroidJavaObject("com.google.android.gms.ads.AdSize", adSize.GetStatic<int>("FULL_WIDTH"), adSize.GetStatic<int>("AUTO_HEIGHT")); break;
                case 1: currAdSize = adSize.GetStatic<AndroidJavaObject>("BANNER"); break;
                default: currAdSize = adSize.GetStatic<AndroidJavaObject>("BANNER"); break;
            }
        }

        int heightInPixels = currAdSize.Call<int>("getHeightInPixels", currentActivity);
        int widthInPixels = currAdSize.Call<int>("getWidthInPixels", currentActivity);
        // When the chosen size reports a width of -1, the screen's pixel width is stored instead.
        if (widthInPixels == -1)
        {
            widthInPixels = metrics.Get<int>("widthPixels");
        }

        states["width"] = widthInPixels.ToString();
        states["height"] = heightInPixels.ToString();
        // Stays "0" until the listener reports a loaded ad.
        states["available"] = "0";

        if (debug)
        {
            // Logs the height before the width.
            UnityEngine.Debug.Log("Init complete - AdSize " + heightInPixels + "x" + widthInPixels);
        }
        EnableAds();
    }

    public void EnableAds()
    {
        if (debug)
        {
            UnityEngine.Debug.Log("Enabling Adv");
        }

        // Android views may only be built on the UI thread. This work runs after EnableAds
        // returns, so fields read right after the call may still be null.
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            layout = new AndroidJavaObject("android.widget.LinearLayout", currentActivity);
            layout.Call("setOrientation", advOrientation);
            layout.Call("setGravity", verticalGravity | horizontalGravity);

            AndroidJavaClass layoutParams = new AndroidJavaClass("android.view.ViewGroup$LayoutParams");
            int match_parent = layoutParams.GetStatic<int>("MATCH_PARENT");
            AndroidJavaObject rootLayoutParams = new AndroidJavaObject("android.view.ViewGroup$LayoutParams", match_parent, match_parent);
            // addContentView lays the container over the existing content rather than replacing
            // it.
            currentActivity.Call("addContentView", layout, rootLayoutParams);

            adView = new AndroidJavaObject("com.google.android.gms.ads.AdView", currentActivity);
            adView.Call("setAdUnitId", pubId);
            adView.Call("setAdSize", currAdSize);

            AndroidJavaObject adMobProxy = new AndroidJavaObject("by.rallenex.googleservices.admob.AdmobProxy");
            // The C# proxy is handed to a Java helper, and the listener it returns is attached to
            // the view.
            adView.Call("setAdListener", adMobProxy.Call<AndroidJavaObject>("GetAdListener", new AdListenerCallback()));

            int wrap_content = layoutParams.GetStatic<int>("WRAP_CONTENT");
            AndroidJavaObject adParams = new AndroidJavaObject("android.view.ViewGroup$LayoutParams", wrap_content, wrap_content);
            layout.Call("addView", adView, adParams);

            AndroidJavaObject adRequestBuilder = new AndroidJavaObject("com.google.android.gms.ads.AdRequest$Builder");
            AndroidJavaObject adRequest = adRequestBuilder.Call<AndroidJavaObject>("build");
            // Loading starts before the view is hidden, so an ad can arrive while the banner is
            // still invisible.
            adView.Call("loadAd", adRequest);

            isAdEnable = true;

            AndroidJavaClass view = new AndroidJavaClass("android.view.View");
            // Every enabled banner starts hidden, and nothing appears until Show is called.
            adView.Call("setVisibility", view.GetStatic<int>("GONE"));
            isAdVisible = false;
            if (debug)
            {
                UnityEngine.Debug.Log("Enabling Complete");
            }
        }));
    }

    public void DisableAds()
    {
        if (debug)
        {
            UnityEngine.Debug.Log("Request Disable Adv");
        }

        // Removes the container from its parent and destroys the view, but only when currently
        // enabled. Afterwards Show and Hide are no-ops until EnableAds builds a new layout and
        // view.
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            if (isAdEnable)
            {
                if (debug)
                {
                    UnityEngine.Debug.Log("Removing AdView");
                }

                isAdEnable = false;
                isAdVisible = false;
                isReceiveAd = false;
                if (layout != null)
                {
                    layout.Call<AndroidJavaObject>("getParent").Call("removeView", layout);
                    adView.Call("destroy");
                }
            }
        }));
    }

    public void Hide()
    {
        if (debug)
        {
            UnityEngine.Debug.Log("Request Hide Adv");
        }
        // Does nothing if the view was never enabled or is already hidden.
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            if (!isAdEnable)
            {
                if (debug)
                {
                    UnityEngine.Debug.Log("AdView not yet initialized");
                }
                return;
            }

            if (isAdVisible)
            {
                if (debug)
                {
                    UnityEngine.Debug.Log("Hiding Adv");
                }

                if (adView != null)
                {
                    AndroidJavaClass view = new AndroidJavaClass("android.view.View");
                    adView.Call("setVisibility", view.GetStatic<int>("GONE"));
                    isAdVisible = false;
                }
            }
        }));
    }


    public void Show()
    {
        if (debug)
        {
            UnityEngine.Debug.Log("Request Show Adv");
        }
        // Does nothing if the view was never enabled or is already visible.
        currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            if (!isAdEnable)
            {
                if (debug)
                {
                    UnityEngine.Debug.Log("AdView not yet initialized");
                }
                return;
            }

            if (!isAdVisible)
            {
                if (debug)
                {
                    UnityEngine.Debug.Log("Visible Adv");
                }

                if (adView != null)
                {
                    AndroidJavaClass view = new AndroidJavaClass("android.view.View");
                    adView.Call("setVisibility", view.GetStatic<int>("VISIBLE"));
                    isAdVisible = true;
                }
            }
        }));
    }

    public void Refresh()
    {
    }

    /// <summary>
    /// Returns the shared static dictionary itself, not a copy, so callers see live values and can
    /// change them.
    /// </summary>
    public Dictionary<string, string> GetState()
    {
        return states;
    }

    /// <summary>
    /// Destroys the view without detaching it or changing any flags.
    /// </summary>
    public void DestroyAdView()
    {
        if (adView != null)
        {
            adView.Call("destroy");
        }
    }

    static AndroidJavaObject interstitialAd;
    static bool isInit = false;
    /// <summary>
    /// Stays false until LoadInterstitialAd's UI-thread work has run, and after that follows the
    /// Java object's isReady.
    /// </summary>
    public static bool isReady
    {
        get
        {
            if (isInit)
            {
                if (interstitialAd.Call<bool>("isReady"))
                {
                    return true;
                }
            }

            return false;
        }
    }
    /// <summary>
    /// Work is posted to the UI thread, so isReady stays false until the interstitial object
    /// exists.
    /// </summary>
    public static void LoadInterstitialAd( string admobId)
    {
        AndroidJavaClass unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject _currActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
        _currActivity.Call("runOnUiThread", new AndroidJavaRunnable(() =>
        {
            interstitialAd = new AndroidJavaObject("com.google.ads.InterstitialAd", _currActivity, admobId);

            AndroidJavaObject adRequestBuilder = new AndroidJavaObject("com.google.ads.AdRequest");
            AndroidJavaObject adRequest = adRequestBuilder.Call<AndroidJavaObject>("addTestDevice", "TEST_DEVICE_ID");
            interstitialAd.Call("loadAd", adRequestBuilder);
            isInit = true;
        }));
    }

    /// <summary>
    /// Does nothing when no interstitial is ready.
    /// </summary>
    public static void ShowInterstitialAd()
    {
        if (isReady)
        {
            interstitialAd.Call("show");
        }
    }
}
