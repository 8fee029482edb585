/*
 * Parents' settings panel. It cycles the language, music volume and game timer, opens the social
 * and review links, and composes share, bug-report and feature-request e-mails. It also restores
 * purchases and shows news. The timer and music settings live in PlayerPrefs under "timer" and
 * "music" and are saved on every change. Each button label is a child text mesh found once in
 * Start, and after any text change every label is rescaled to fit the width of the language
 * button. A coroutine polls every two seconds until news arrives, then shows the news button and,
 * when needed, the unread indicator.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ParentSplashController : MonoBehaviour
{
    public GameObject buttonLng;
    public GameObject buttonMusic;
    public GameObject buttonTimer;
    public GameObject buttonReview;
    public GameObject buttonFacebook;
    public GameObject buttonTwitter;
    public GameObject buttonFriend;
    public GameObject buttonFeature;
    public GameObject buttonBug;
    public GameObject buttonRestore;
    public GameObject buttonNews;
    public tk2dSprite lngSprite;
    public tk2dSprite musicSprite;
    public GameObject newsInd;
    public GameObject newsSplash;
    private MenuController menu;
    /// <summary>
    /// Filled in Start before any Update method runs, because they all look up labels here.
    /// </summary>
    private Dictionary<GameObject, tk2dTextMesh> buttonTexts = new Dictionary<GameObject, tk2dTextMesh>();

    void Start()
    {
        // UpdateLanguage uses this later to refresh the menu sprite.
        menu = FindObjectOfType(typeof(MenuController)) as MenuController;

        buttonTexts.Add(buttonLng, buttonLng.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonMusic, buttonMusic.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonTimer, buttonTimer.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonReview, buttonReview.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonFacebook, buttonFacebook.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonTwitter, buttonTwitter.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonFriend, buttonFriend.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonFeature, buttonFeature.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonBug, buttonBug.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonRestore, buttonRestore.GetComponentInChildren<tk2dTextMesh>());
        buttonTexts.Add(buttonNews, buttonNews.GetComponentInChildren<tk2dTextMesh>());

        UpdateRestoreButton();
        UpdateLanguage();
        UpdateMusicSprite();
        UpdateGameTimerText();
        UpdateNewsButton();
        UpdateNewsIndicator();

        StartCoroutine(CoUpdate());
    }

    void UpdateMusicSprite()
    {
        // The name follows the volume times 100, so 0.75 gives "btn_music_75" and 0 gives
        // "btn_music_0".
        musicSprite.SetSprite(string.Format("btn_music_{0}", music * 100));
    }

    void UpdateLanguage()
    {
        string lng = Localization.Instance.GetLanguageStringEn();
        // The English form of the current language picks the language button sprite.
        lngSprite.SetSprite(string.Format("btn_lng_{0}", lng));
        buttonTexts[buttonLng].SetText(Localization.Instance.GetLocalization("Language"));
        buttonTexts[buttonMusic].SetText(Localization.Instance.GetLocalization("Music"));
        buttonTexts[buttonReview].SetText(Localization.Instance.GetLocalization("Review"));
        buttonTexts[buttonFacebook].SetText(Localization.Instance.GetLocalization("Facebook"));
        buttonTexts[buttonTwitter].SetText(Localization.Instance.GetLocalization("Twitter"));
        buttonTexts[buttonFriend].SetText(Localization.Instance.GetLocalization("TellFriend"));
        buttonTexts[buttonFeature].SetText(Localization.Instance.GetLocalization("FeatureRequest"));
        buttonTexts[buttonBug].SetText(Localization.Instance.GetLocalization("BugReport"));
        buttonTexts[buttonRestore].SetText(Localization.Instance.GetLocalization("Restore"));
        buttonTexts[buttonNews].SetText(Localization.Instance.GetLocalization("News"));

        // The timer label mixes localized words with a number, so it is rebuilt here as well; this
        // call also rescales all labels.
        UpdateGameTimerText();
        AudioManager.Instance.UpdateSounds();
        UpdateTextScale();
        menu.UpdateMenuSprite();
    }

    void UpdateTextScale()
    {
        // The language button's rendered size is the width every label must fit into.
        Vector3 max = buttonLng.renderer.bounds.size;

        foreach (tk2dTextMesh box in buttonTexts.Values)
        {
            Vector3 size = box.renderer.bounds.size;
            // Scales each label to span 90% of that width, capped at 0.45. A label 1 wide at scale
            // 0.3 under a 2-wide button gives 1.8 / 1 × 0.3 = 0.54, which is clipped to 0.45.
            // Labels can grow as well as shrink.
            float t = ((max.x * 0.9f) / size.x);
            t *= box.scale.x;
            t = Mathf.Min(0.45f, t);
            box.scale = new Vector3(t, t, t);
            box.Commit();
        }
    }

    void UpdateGameTimerText()
    {
        // A value of 0 means no time limit and shows the infinity sign. Other values show the
        // minutes, such as 2 placed between the "Timer" and "Min" texts.
        if (gameTimer == 0)
            buttonTexts[buttonTimer].SetText(Localization.Instance.GetLocalization("Timer") + "∞");
        else
            buttonTexts[buttonTimer].SetText(Localization.Instance.GetLocalization("Timer") + gameTimer + Localization.Instance.GetLocalization("Min"));
        UpdateTextScale();
    }

    void UpdateRestoreButton()
    {
        // Restore is offered only when the full version is not owned and in-app purchases are
        // enabled.
        if (!PurchaseManager.fullVersion && SharedConfig.Instance.IsIAP)
        {
            buttonRestore.SetActive(true);
        }
        else
        {
            buttonRestore.SetActive(false);
            // When restore is hidden, the news button moves into its place.
            buttonNews.transform.SetLocalXY(buttonRestore.transform.localPosition.x, buttonRestore.transform.localPosition.y);
        }
    }

    /// <summary>
    /// Minutes per game, defaulting to 2; SetGameTimer moves it around the cycle 1, 2, 3, 0.
    /// </summary>
    private int gameTimer 
    { 
        get { return PlayerPrefs.GetInt("timer", 2); }
        set { PlayerPrefs.SetInt("timer", value); PlayerPrefs.Save(); } 
    }

    /// <summary>
    /// Music volume from 0 to 1, defaulting to 0.5, stepped by NextVolume.
    /// </summary>
    private float music
    {
        get { return PlayerPrefs.GetFloat("music", 0.5f); }
        set { PlayerPrefs.SetFloat("music", value); PlayerPrefs.Save(); }
    }

    IEnumerator CoUpdate()
    {
        while (true)
        {
            // Once news exists, the button and indicator are updated and the loop ends; until then
            // it checks again every 2 seconds.
            if (SharedConfig.news.HasNews)
            {
                UpdateNewsButton();
                if (SharedConfig.news.HasUnreadNews)
                {
                    UpdateNewsIndicator();
                }
                break;
            }
            yield return new WaitForSeconds(2);
        }
    }

    public void UpdateNewsIndicator()
    {
        if (SharedConfig.news.HasUnreadNews)
        {
            newsInd.SetActive(true);
        }
        else
        {
            newsInd.SetActive(false);
        }
    }

    void UpdateNewsButton()
    {
        if(SharedConfig.news.Articles.Count > 0)
        {
            buttonNews.gameObject.SetActive(true);
        }
        else
        {
            buttonNews.gameObject.SetActive(false);
        }
    }

    public void SetLanguage()
    {
        // Cycles English, French, Russian, Unknown and back to English. Any other current language
        // jumps to English.
        if (Localization.Instance.lng == SystemLanguage.English)
        {
            Localization.Instance.lng = SystemLanguage.French;
        }
        else if (Localization.Instance.lng == SystemLanguage.French)
        {
            Localization.Instance.lng = SystemLanguage.Russian;
        }
        else if (Localization.Instance.lng == SystemLanguage.Russian)
        {
            Localization.Instance.lng = SystemLanguage.Unknown;
        }
        else
        {
            Localization.Instance.lng = SystemLanguage.English;
        }
        UpdateLanguage();
    }

    public void SetMusicVolume()
    {
        // With sound false the cycle wraps from 1 back to 0, which is silence.
        music = NextVolume(music, false);
        UpdateMusicSprite();
        // After the step the new volume is 0 or 0.25 here. Play is called on the camera's audio
        // source before the volume is set.
        if (music < 0.5f)
        {
            Camera.main.audio.Play();
        }
        Camera.main.audio.volume = music;
    }

    public void SetGameTimer()
    {
        // A stored value outside 0..3 matches no branch and stays unchanged, though the label is
        // still rebuilt.
        if (gameTimer == 1)
        {            
            gameTimer = 2;
        }
        else if (gameTimer == 2)
        {            
            gameTimer = 3;
        }
        else if (gameTimer == 3)
        {            
            gameTimer = 0;
        }
        else if(gameTimer == 0)
        {            
            gameTimer = 1;
        }
        UpdateGameTimerText();
    }

    public void OpenFacebook()
    {
        Application.OpenURL(SharedConfig.Instance.FacebookURL);
        LogExtensions.LogUserAction(this, "MainMenu.ForParents.Facebook(ParentSplashController)");
    }

    public void OpenTwitter()
    {
        Application.OpenURL(SharedConfig.Instance.TwitterURL);
        LogExtensions.LogUserAction(this, "MainMenu.ForParents.Twitter(ParentSplashController)");
    }

    public void TellFriend()
    {
        LogExtensions.LogUserAction(this, "MainMenu.ForParents.TellAFriend(ParentSplashController)");

        string message = Localization.Instance.GetLocalization("MessageBodyTellFriend");        
        // Download links are appended one per line after the localized body.
        message += string.Join("\n", SharedConfig.Instance.DownloadAppUrlsList.ToArray());

        // The recipient argument is empty here, while BugReport and RequestFeature pass the
        // support address.
        AndroidShare.SendEmail(string.Empty,
            Localization.Instance.GetLocalization("MessageSubjTellFriend"),
            message);
    }

    public void BugReport()
    {
        LogExtensions.LogUserAction(this, "MainMenu.ForParents.BugReport(ParentSplashController)");

        // The body adds the device model, GPU vendor and version, memory, system language, and the
        // FMP application and client ids to the localized text.
        AndroidShare.SendEmail(SharedConfig.Instance.SupportEmail,
            Localization.Instance.GetLocalization("MessageSubjBugReport"),
            (Localization.Instance.GetLocalization("MessageBodyBugReport") +
            "\n\nDevice model: " + SystemInfo.deviceModel +
            "\nGPU Vendor: " + SystemInfo.graphicsDeviceVendor + ", " + SystemInfo.graphicsDeviceVersion +
            "\nAvailable memory: " + SystemInfo.systemMemorySize +
            "\nLanguage: " + Application.systemLanguage +
            "\nApplication ID: " + SharedConfig.Instance.FMP.ApplicationId + ":" + SharedConfig.Instance.FMP.ClientId));
    }

    public void RequestFeature()
    {
        LogExtensions.LogUserAction(this, "MainMenu.ForParents.FeatureRequest(MenuController)");

        AndroidShare.SendEmail(SharedConfig.Instance.SupportEmail,
            Localization.Instance.GetLocalization("MessageSubjFeature"),
            Localization.Instance.GetLocalization("MessageBodyFeature"));
    }

    public void RestorePurchases()
    {
        PurchaseManager.Instance.RestoreCompleteProducts(true);
    }

    void ShowNewsSplash()
    {
        if(SharedConfig.news.Articles.Count > 0)
            Instantiate(newsSplash);
        // The view is logged even when there are no articles and nothing is opened.
        SharedConfig.Instance.FMP.LogView(new string[] { "ShowNews", string.Empty });
    }

    public void LeaveReview()
    {
        Application.OpenURL(SharedConfig.Instance.ReviewURL);
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    float NextVolume(float volume, bool sound)
    {
        // Steps 0 → 0.25 → 0.5 → 0.75 → 1. From 0.8 upward it wraps to 0.25 when sound is true and
        // to 0 otherwise. The thresholds sit midway between levels, so a stored 0.49 still steps
        // to 0.75.
        if(volume < 0.2f)
        {
            volume = 0.25f;
        }
        else if (volume < 0.4f)
        {
            volume = 0.5f;
        }
        else if (volume < 0.6f)
        {
            volume = 0.75f;
        }
        else if (volume < 0.8f)
        {
            volume = 1f;
        }
        else if(sound)
        {
            volume = 0.25f;
        }
        else
        {
            volume = 0;
        }

        return volume;
    }
}
