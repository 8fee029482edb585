/*
 * Keeps a Flurry analytics session open while the app runs on Android and forwards named events to
 * the Java FlurryAgent class. Init stores the ID once, creates a GameObject carrying this
 * component and starts the first session. The component's pause and quit callbacks then end and
 * restart the session. The static flag and ID are shared by all calls, so LogEvent does nothing
 * until Init has succeeded.
 */
using UnityEngine;

public class FlurryController : MonoBehaviour
{
	/// <summary>
	/// Set only after a non-empty ID is stored; a call with an empty ID leaves it false, so a later
	/// Init can still succeed.
	/// </summary>
	private static bool isInit = false;
	private static string flurryAnalyticsID = null;

	private void Awake()
	{
		// Kept across scene loads so the pause and quit callbacks keep reaching the session
		// control.
		DontDestroyOnLoad(gameObject);
	}

	public static void Init(string _flurryAnalyticsID)
	{
		if(!isInit)
		{
			flurryAnalyticsID = _flurryAnalyticsID;
			if (string.IsNullOrEmpty(flurryAnalyticsID))
			{
				Debug.LogError("Flurry Analytics ID is not set");
				return;
			}
			isInit = true;

			GameObject controller = new GameObject("FlurryController");
			controller.AddComponent<FlurryController>();

			StartSessionAndroid();
		}
	}
	
	/// <summary>
	/// Pausing ends the session and resuming starts a new one with the stored ID.
	/// </summary>
	private void OnApplicationPause(bool paused)
	{
		if(paused)
		{
			StopSessionAndroid();
		}
		else
		{
			StartSessionAndroid();
		}
	}
	
	private void OnApplicationQuit()
	{
		StopSessionAndroid();
	}

	public static void LogEvent(string eventId)
	{
		if (string.IsNullOrEmpty(eventId))
		{
			return;
		}
		// Events logged before a successful Init are dropped rather than queued.
		if(isInit)
		{
			LogEventAndroid(eventId);
		}
	}

	//===================================================================
	// Session Control
	//===================================================================
	private static void StartSessionAndroid()
	{
		// This empty-ID guard is repeated in each Java call so FlurryAgent is never called with an
		// empty ID.
		if(string.IsNullOrEmpty(flurryAnalyticsID))
		{
			return;
		}
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaClass flurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent"))
				{
					flurryAgent.CallStatic("onStartSession", currentActivity, flurryAnalyticsID);
				}

				Debug.Log("Flurry(Android): " + flurryAnalyticsID);
			}
		}
	}
	
	private static void StopSessionAndroid()
	{
		if(string.IsNullOrEmpty(flurryAnalyticsID))
		{
			return;
		}
		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				using (AndroidJavaClass flurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent"))
				{
					flurryAgent.CallStatic("onEndSession", currentActivity);
				}
			}
		}
	}
	//===================================================================
	// Events And KPI
	//===================================================================
	private static void LogEventAndroid(string eventId)
	{
		if(string.IsNullOrEmpty(flurryAnalyticsID))
		{
			return;
		}
		using (AndroidJavaClass flurryAgent = new AndroidJavaClass("com.flurry.android.FlurryAgent"))
		{
            Debug.Log ("FLURRY EVENT " + eventId);
            flurryAgent.CallStatic("logEvent", eventId);
		}
	}
}
