/*
 * Sends content out of the app on Android in three ways. One passes a screenshot and a caption to
 * a Java share dialog class. One starts an ACTION_SEND intent on the current Unity activity. One
 * opens a mailto URL through the OS. The two Java-backed methods fetch the current activity from
 * UnityPlayer on each call and wrap the Java class and object references they create in using
 * blocks.
 */
using UnityEngine;
using System;
using System.IO;

public class AndroidShare
{
    public static void ShareScreenshot(string text, string filename)
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        {
            using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
            {
                using (AndroidJavaObject share = new AndroidJavaObject("by.rallenex.share.ShareDialog"))
                {
                    // The screenshot is requested under the bare file name, and the next step
                    // rebuilds its full location under persistentDataPath so the Java side gets an
                    // absolute path; a name such as shot.png becomes persistentDataPath/shot.png.
                    Application.CaptureScreenshot(filename);
                    var path = Path.Combine(Application.persistentDataPath, filename);
                    share.Call("Share", currentActivity, path, text);
                }
            }
        }
    }

    public static void SendEmailIntent(string email, string subject, string body, bool isHTML)
    {
        using (AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent"))
        {
            // The intent's action comes from the ACTION_SEND constant read from the Java Intent
            // class rather than a literal string.
            using (AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent", new object[] { intentClass.GetStatic<string>("ACTION_SEND") }))
            {
                // HTML mode declares text/html and later converts the body through Html.fromHtml;
                // plain mode declares message/rfc822 and passes the body string unchanged.
                if (isHTML)
                {
                    intentObject.Call<AndroidJavaObject>("setType", "text/html");
                }
                else
                {
                    intentObject.Call<AndroidJavaObject>("setType", "message/rfc822");
                }
                // EXTRA_EMAIL expects a string array, so the single address is wrapped in a
                // one-element array.
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_EMAIL"), new string[] { email });
                intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), subject);

                if (isHTML)
                {
                    using (AndroidJavaClass htmlClass = new AndroidJavaClass("android.text.Html"))
                    {
                        AndroidJavaObject htmlBody = htmlClass.CallStatic<AndroidJavaObject>("fromHtml", body);
                        intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), htmlBody);
                    }
                }
                else
                {
                    intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), body);
                }

                using (AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
                {
                    using (AndroidJavaObject currentActivity = jc.GetStatic<AndroidJavaObject>("currentActivity"))
                    {
                        // Starting the intent from the Unity activity hands it to whatever Android
                        // app accepts ACTION_SEND with the chosen type.
                        currentActivity.Call("startActivity", intentObject);
                    }
                }
            }
        }
    }

	public static void SendEmail(string email, string subject, string body)
	{
		// Subject and body are percent-escaped so spaces, & or ? in them do not break the query,
		// e.g. subject "Hi there" becomes Hi%20there; the address is inserted unescaped.
		var url = string.Format("mailto:{0}?subject={1}&body={2}"
			, email
			, Uri.EscapeDataString(subject)
			, Uri.EscapeDataString(body)
			);
		Application.OpenURL( url);
	}
}
