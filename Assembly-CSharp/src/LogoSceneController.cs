/*
 * Runs on the opening scene. It starts the services and the store with IDs from SharedConfig,
 * refreshes news, flags the menu as entered from here, and loads MainMenu after waitTime seconds.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Collections;

public class LogoSceneController : MonoBehaviour
{
	public float waitTime = 1f;
	
	void Start ()
	{
		StartCoroutine( LoadingScreen( waitTime ) );
		MenuController.loadingFromLogoScene = true;
		
		FlurryController.Init (SharedConfig.Instance.FlurryAnalyticsID);
		
		GCMService.RequestRegId(SharedConfig.Instance.GCMSenderId);
		
		AKAppStore.AndroidPublicKey = SharedConfig.Instance.AndroidPublicKey;
		AKAppStore.Init (new string[] {SharedConfig.Instance.InAppRemoveAdsId});

		SharedConfig.Advertisement.GetState ();
		
		SharedConfig.news.UpdateNews();
		SharedConfig.newsBanner.UpdateNews();
	}
	
	/// <summary>
	/// The wait runs alongside the setup calls in Start, which finish before it ends.
	/// </summary>
	IEnumerator LoadingScreen( float time ) {
		yield return new WaitForSeconds( time );
		Application.LoadLevel( "MainMenu" );
	}
}
