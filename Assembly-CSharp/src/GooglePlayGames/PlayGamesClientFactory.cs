/*
 * Returns a dummy Play Games client when running inside the Unity editor, and the Android client
 * everywhere else.
 */
using GooglePlayGames.Android;
using GooglePlayGames.BasicApi;
using UnityEngine;

namespace GooglePlayGames
{
    internal class PlayGamesClientFactory
    {
        internal static IPlayGamesClient GetPlatformPlayGamesClient()
        {
			if (Application.isEditor){
				return new DummyClient();
			}
			
			return new AndroidClient ();
        }
    }
}
