/*
 * Asks a Java GCM service class for a push registration ID and reports the ID to the analytics
 * client when the Java side calls back. RequestRegId stores the sender ID in a static field that
 * the nested callback reads later, so the field is set before the Java object is built.
 */
using UnityEngine;
using System;



public class GCMService
{
	private class RegIdListenerCallback : AndroidJavaProxy
	{
		public RegIdListenerCallback() : base("by.rallenex.googleservices.gcm.IRegIdListener") {}
		void onRegIdRecieved(string regId)
		{
			String sendPushID = String.Format("{0}_{1}", senderId.Substring(0,3), senderId.Substring(senderId.Length-2));
			FMPClient.Default.LogEvent("device_notification_id", "gcm_" + sendPushID + "://" + regId);
		}
	}

	private static string senderId = string.Empty;
	public static void RequestRegId(string _senderId)
	{
		if(string.IsNullOrEmpty(_senderId))
		{
			return;
		}
		senderId = _senderId;

		using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
		{
			using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
			{
				// The proxy is handed to the Java constructor, which calls onRegIdRecieved on it
				// by name, so that method name must match the Java interface.
				AndroidJavaObject gcmService = new AndroidJavaObject("by.rallenex.googleservices.gcm.GCMService", currentActivity, senderId, new RegIdListenerCallback());
				
				if (gcmService == null)
				{
					Debug.Log("GCM Service not started");
				}
			}
		}
		return;
	}
}
