// Stand-in for the Google Play Games plug-in: the client types that PlayGamesClientFactory names.
// Sign-in is a service that is not here, so neither client signs anyone in.
namespace GooglePlayGames.BasicApi
{
	public interface IPlayGamesClient { }

	/// <summary>The editor's client: does nothing.</summary>
	public class DummyClient : IPlayGamesClient { }
}

namespace GooglePlayGames.Android
{
	/// <summary>The device's client; here it only says that it was made.</summary>
	public class AndroidClient : GooglePlayGames.BasicApi.IPlayGamesClient
	{
		public AndroidClient() { UnityEngine.Debug.Log("Android: Play Games client created"); }
	}
}
