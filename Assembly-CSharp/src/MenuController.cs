/*
 * Drives the main menu. On entry it localizes button text and logo, and either counts a launch for
 * the review splash or shows one ad per run after two minutes. It also watches for unread news.
 * Game buttons set the static diffLevel, which PaletteController reads, then show the loading
 * screen and load a scene. The 4 and 10 options run only in the full version and otherwise start a
 * purchase.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 0618

public class MenuController : MonoBehaviour
{
	public tk2dTextMesh btnParentText;
	
	public GameObject[] logo;
	
	public GameObject newsInd;
	
	public tk2dTextMesh btnBuyText1;
	public tk2dTextMesh btnBuyText2;
	
	public GameObject ReviewSplash;
	public GameObject parentSplash;
	public GameObject calculatorSplash;
	public GameObject diffSpalsh;

	/// <summary>
	/// Set by the logo scene, so only the first menu entry of a launch counts as a start.
	/// </summary>
	static public bool loadingFromLogoScene = false;
	
	static public int diffLevel = 7;

	private static bool isAdShowed = false;
	
	int appStartCount
	{
		get
		{
			return PlayerPrefs.GetInt ("app_start_count", 0);
		}
		set
		{
			PlayerPrefs.SetInt ("app_start_count", value);
			PlayerPrefs.Save();
		}
	}

	/// <summary>
	/// Width over height at most 1.45: 1024x768 gives 1.33 and counts, while 1920x1080 gives 1.78
	/// and does not.
	/// </summary>
	public static bool isIPad { 
		get {
			return (float) Screen.width / Screen.height <= 1.45f;
		}
	}
	
	void Start () 
	{
		Application.targetFrameRate = 35;
		
		UpdateMenuSprite ();
		
		if (loadingFromLogoScene) {
			appStartCount++;
			UpdateStartTime();
			
			// With ReviewSessionCountInt 3 the splash shows on the 3rd, 6th and 9th start; a value
			// of 0 makes the modulo throw.
			if(appStartCount % (SharedConfig.Instance.ReviewSessionCountInt) == 0 && SharedConfig.Instance.ReviewURL != string.Empty)
			{
				ShowReviewSplash ();
			}
			loadingFromLogoScene = false;
		}else if( !isAdShowed 
			&& !PurchaseManager.fullVersion 
			&& TimeDiff()) {
			AdSplashController.InstantiateAd ();
			isAdShowed = true;
		}
		
		UpdateNewsIndicator();
		StartCoroutine(CoUpdate());
	}
	
	/// <summary>
	/// Stays DateTime.MinValue unless UpdateStartTime runs, in which case TimeDiff is true at once.
	/// </summary>
	static DateTime appStartTime;
	static TimeSpan advBannerTimeFromStart = new TimeSpan(0, 2, 0);
	
	void UpdateStartTime () {
		appStartTime = DateTime.Now;	
	}
	
	bool TimeDiff () {
		TimeSpan ts = DateTime.Now - appStartTime;
		if(ts >= advBannerTimeFromStart) {
			return true;	
		} else {
			return false;	
		}
	}
	
	/// <summary>
	/// Without the full version, a purchase labelled "Main menu" starts only if a PurchaseManager
	/// exists; onFull is not run.
	/// </summary>
	void OpenIfFullVersion(Action onFull)
	{
		if(PurchaseManager.fullVersion)
		{
			onFull ();
		}
		else if(PurchaseManager.Instance)
		{
			PurchaseManager.Instance.Purchase ("Main menu");
		}
	}
	
	public void OpenSceneColorSelect4()
	{
		OpenIfFullVersion(() => OpenSceneColorSelect(4));
	}
	
	
	public void OpenSceneColorSelect7()
	{
		OpenSceneColorSelect(7);
	}
	
	public void OpenSceneColorSelect10()
	{
		OpenIfFullVersion(() => OpenSceneColorSelect(10));
	}
	
	void OpenSceneColorSelect(int _diffLevel)
	{
		diffLevel = _diffLevel;
		StartCoroutine(LoadingScreen("ColorSelect", 1.2f));
	}
	
	public void OpenTrainGameScene()
	{
		// The difficulty splash gets one action per button, with easy and hard wrapped in the
		// full-version check.
		ShowDiffSplash (() => OpenIfFullVersion (() => OpenSceneTrainGame (4)), () => OpenSceneTrainGame (7), () => OpenIfFullVersion (() => OpenSceneTrainGame (10)));
	}
	
	void OpenSceneTrainGame(int _diffLevel)
	{
		diffLevel = _diffLevel;
		StartCoroutine(LoadingScreen("TrainGame", 1.2f));
	}
	
	public void OpenFindGameScene()
	{
		ShowDiffSplash (() => OpenIfFullVersion (() => OpenSceneFindGame (4)), () => OpenSceneFindGame (7), () => OpenIfFullVersion (() => OpenSceneFindGame (10)));
	}
	
	void OpenSceneFindGame(int _diffLevel)
	{
		diffLevel = _diffLevel;
		StartCoroutine(LoadingScreen("FindGame", 1.2f));
	}
	
	public void SceneColoringGame()
	{
		StartCoroutine(LoadingScreen("ColoringGame", 1.2f));
	}
	
	/// <summary>
	/// Polls every two seconds until unread news exists, then shows the indicator and stops.
	/// </summary>
	IEnumerator CoUpdate()
	{
		while(true)
		{
			if(SharedConfig.news.HasNews && SharedConfig.news.HasUnreadNews)
			{
				UpdateNewsIndicator();
				yield break;
			}
			
			yield return new WaitForSeconds(2);
		}
	}
	
	public void UpdateNewsIndicator()
	{
		if(SharedConfig.news.HasUnreadNews)
		{
			newsInd.SetActive(true);
		} else
		{
			newsInd.SetActive(false);
		}
	}
	
	public void UpdateMenuSprite()
	{
		if(btnBuyText1 && btnBuyText2)
		{
			HelpersEx.SetText(btnBuyText1, Localization.Instance.GetLocalization("Buy").ToUpper());
			HelpersEx.SetText(btnBuyText2, Localization.Instance.GetLocalization("RemoveAds"));
		}
		HelpersEx.SetText(btnParentText, Localization.Instance.GetLocalization("Parent"));
		
		UpdateLogo ();
	}

	public void ShowDiffSplash (Action onEasyClick, Action onNormalClick, Action onHardClick)
	{
		if (diffSpalsh)
		{
			GameObject splash = Instantiate(diffSpalsh) as GameObject;
			DiffSplashController d = splash.GetComponent<DiffSplashController>();
			d.onButtonEasyClick = onEasyClick;
			d.onButtonNormalClick = onNormalClick;
			d.onButtonHardClick = onHardClick;
		}
	}
		
	public void ShowOptions()
	{
		ShowParentSplash();
	}
	
	public void ShowCalculatorSplash()
	{
		if(calculatorSplash)
		{
			GameObject splash = Instantiate(calculatorSplash) as GameObject;
			CalculatorSplashController c = splash.GetComponent<CalculatorSplashController>();
			c.onRightAnswer = () => ShowParentSplash();
		}
		
		SharedConfig.Instance.FMP.LogView("Show calculator splash", string.Empty);
	}
	
	public void ShowParentSplash()
	{
		if(parentSplash)
		{
			Instantiate(parentSplash);
		}
		
		SharedConfig.Instance.FMP.LogView("Show parent splash", string.Empty);
	}
	
	/// <summary>
	/// Logo order is Russian, English, French; Unknown shares the English logo.
	/// </summary>
	void UpdateLogo()
	{
		if(Localization.Instance.lng == SystemLanguage.Russian)
		{
			SwitchLogo(0);
		}
		else if(Localization.Instance.lng == SystemLanguage.English || Localization.Instance.lng == SystemLanguage.Unknown)
		{
			SwitchLogo(1);
		}
		else if(Localization.Instance.lng == SystemLanguage.French)
		{
			SwitchLogo(2);
		}
	}
	
	void SwitchLogo(int index)
	{
		for (int i = 0; i < logo.Length; i++) 
		{
			if( i == index)
			{
				logo[i].SetActive(true);
			} else {
				logo[i].SetActive(false);
			}
		}
	}
	
	/// <summary>
	/// The loading screen is spawned first and persists, so it stays up across the load and removes
	/// itself once the next level has loaded.
	/// </summary>
	IEnumerator LoadingScreen( string sceneName, float time ) {
		LoadingScreenController.InstantiateScreen();
		yield return new WaitForSeconds( time );
		Application.LoadLevel( sceneName );
	}
	
	void ShowReviewSplash()
	{
		if(ReviewSplash)
		{
			Instantiate(ReviewSplash);
		}
	}
}
