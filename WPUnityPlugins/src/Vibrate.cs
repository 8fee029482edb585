/*
 * Start ignores its duration, Stop does nothing, and the class keeps no state.
 */
using System;

namespace WPUnityPlugins
{
	public class Vibrate
	{
		public static void Start(TimeSpan duration)
		{

		}

		public static void Stop()
		{

		}
	}
}
