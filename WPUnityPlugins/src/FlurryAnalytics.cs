/*
 * Static analytics calls for sessions and events that accept their arguments and do nothing, so no
 * session or event state is kept between StartSession and EndSession.
 */
using System;

namespace WPUnityPlugins
{
	public class FlurryAnalytics
	{
		public static void StartSession(String apiKey) {

		}

		public static void EndSession() {

		}

		public static void LogEvent(String eventName, String eventParam) {

		}

		public static void LogEventStart(String eventName, String eventParam) {

		}

		public static void LogEventEnd(String eventName) {

		}
	}
}
