/*
 * IsReady always reports false, and requesting or showing an interstitial has no effect.
 */
namespace WPUnityPlugins
{
	public class AdmobInterstitial 
	{
		public bool IsReady {
			get {
				return false;
			}
		}

		public void RequestInterstitialAd(string adUnitId) 
		{
		}

        public void ShowAd() {
            
        }
	}
}
