/*
 * Holds app-wide settings as a singleton derived from AKConfig and created on first use. The
 * constructor starts a background load of remote data and logs identity fields through the
 * analytics client. Settings are fields or properties tagged with AKConfigPropertyInfo, some with
 * a remote name and default value. Static properties build the shared news feeds and the
 * advertisement object from these settings on first use.
 */
using System.Threading.Tasks;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;


public class SharedConfig : AKConfig
{
    #region static

    static SharedConfig _instance = null;
    /// <summary>
    /// This is computed once, from the device language, and used for both news feeds.
    /// </summary>
    public readonly static string newsLanguage = Application.systemLanguage.ToString();

    public static SharedConfig Instance
    {
        get
        {
            if (_instance == null)
            {
                // The first access creates the instance with a client keyed by the device's unique
                // identifier.
                _instance = new SharedConfig(new FMPClient("YOUR_FMP_APP_ID", SystemInfo.deviceUniqueIdentifier));
            }
            return _instance;
        }
    }

    public string ReviewURL
    {
        get
        {
            return "market://details?id=" + BundleID + "&reviewId=0";
        }
    }

    public FMPClient FMP { get; private set; }

    private static AKNews _news;
    private static AKNews _newsBanner;
    private static AKAdvertisement _advertisement = null;

    public static AKNews news
    {
        get
        {
            if (_news == null)
            {
                _news = new AKNews(Instance.FMP, Instance.NewsStoreName, newsLanguage);
            }
            return _news;
        }
    }

    public static AKNews newsBanner
    {
        get
        {
            if (_newsBanner == null)
            {
                // The banner feed uses the store name with a "Banner" suffix, and its article
                // count is logged when it is created.
                _newsBanner = new AKNews(Instance.FMP, Instance.NewsStoreName + "Banner", newsLanguage);
                Debug.Log("_newsBanner:" + _newsBanner.Articles.Count);
            }
            return _newsBanner;
        }
    }

    #endregion static

    private SharedConfig(FMPClient fmp)
    {
        Debug.Log("SharedConfig started...");
        // The remote load runs on a background task, and the constructor returns without waiting
        // for it.
        Task.Factory.StartNew(() => LoadRemoteData(fmp, 2d, null));
        FMP = fmp;

        // Field initializers run before this body, so these fields already hold their inline
        // values when logged.
        fmp.LogEvent("Application.BundleID", BundleID);
        fmp.LogEvent("Application.BundleVersion", BundleVersion);
        fmp.LogEvent("Application.AdMobId", AdmobID);

        Debug.Log("SharedConfig finished");
    }

    public string BundleID = "by.rallenex.train";
    public string BundleVersion = "1.9.1";
    public string ProductName = "Train";

    /// <summary>
    /// When true, PurchaseManager.fullVersion treats the game as unlocked.
    /// </summary>
    [AKConfigPropertyInfo] public bool IsProVersion;

    [AKConfigPropertyInfo] public string FlurryAnalyticsID = "YOUR_FLURRY_API_KEY";
    [AKConfigPropertyInfo] public string AdmobID = "YOUR_ADMOB_AD_UNIT_ID";
    [AKConfigPropertyInfo] public string AmazonAdsID = string.Empty;
    [AKConfigPropertyInfo] public string NokiaAdExAppId = string.Empty;    
    [AKConfigPropertyInfo] public string InMobiId = string.Empty;
    /// <summary>
    /// When false, PurchaseManager removes the buy buttons and locks on every scene load.
    /// </summary>
    [AKConfigPropertyInfo] public bool IsIAP = true;
    [AKConfigPropertyInfo] public bool IsShowBanner = true;
    [AKConfigPropertyInfo] public string AdBannerContentProvider = string.Empty;

    #region NEWS SERVICE
    [AKConfigPropertyInfo] public string NewsProductName = "Train";
    [AKConfigPropertyInfo] public string NewsStoreName = "GooglePlay";

	[AKConfigPropertyInfo] public string GameCenterBoardId = string.Empty;
	[AKConfigPropertyInfo] public string InAppRemoveAdsId = "by.rallenex.train.unlock";

    /// <summary>
    /// The ad timings are strings with attribute defaults of 150 and 30, so users of them must
    /// parse them.
    /// </summary>
    [AKConfigPropertyInfo(RemoteName = "AdShowTimeDiff", DefaultValue = "150")]
    public string AdShowTimeDiff { get; set; }
    
    [AKConfigPropertyInfo(RemoteName = "AdShowTimeStart", DefaultValue = "30")]
    public string AdShowTimeStart { get; set; }
    
    [AKConfigPropertyInfo] public string GCMSenderId = "YOUR_GCM_SENDER_ID";
    [AKConfigPropertyInfo] public string FacebookURL = "http://m.facebook.com/rallenex.by";
    [AKConfigPropertyInfo] public string TwitterURL = "https://mobile.twitter.com/RalleNex";
    [AKConfigPropertyInfo] public string DownloadAppUrls = string.Empty;

    [AKConfigPropertyInfo(RemoteName = "SupportEmail", DefaultValue = "support@rallenex.by")]
    public string SupportEmail { get; set; }

    [AKConfigPropertyInfo] public string AdContentProvider = "Admob";
    [AKConfigPropertyInfo] public string TapJoyButtonEnabled = "true";
    [AKConfigPropertyInfo] public string ReviewSessionCount = "4";

    /// <summary>
    /// Parses the string setting, so "6" gives 6.
    /// </summary>
    public int ReviewSessionCountInt
    {
        get
        {
            int toReturn = 4;

            // A value that does not parse gives 4.
            if (int.TryParse(ReviewSessionCount, out toReturn))
            {
                return toReturn;
            }

            return 4;

        }
    }

    public List<string> DownloadAppUrlsList
    {
        get
        {

            // DownloadAppUrls holds a JSON list of strings. A null decode result becomes an empty
            // list, so callers never get null.
            return AKJson.DecodeOrNull<List<string>>(DownloadAppUrls) ?? new List<string>();
        }
    }
    #endregion

    public static AKAdvertisement Advertisement
    {
        get
        {
            // The object is built once from four network IDs and the banner provider setting, so
            // later changes to those IDs do not reach it.
            if (_advertisement == null)
            {
                var dictConfig = new Dictionary<string, string>();

                dictConfig.Add("admob", Instance.AdmobID);
                dictConfig.Add("nokiaAdEx", Instance.NokiaAdExAppId);
                dictConfig.Add("amazon", Instance.AmazonAdsID);
                dictConfig.Add("inMobi", Instance.InMobiId);

                _advertisement = new AKAdvertisement(dictConfig, Instance.AdBannerContentProvider);
            }
            return _advertisement;
        }       
    }

    public string AndroidPublicKey
    {
        get
        {
            return "YOUR_GOOGLE_PLAY_LICENSE_PUBLIC_KEY";
        }
    }
}
