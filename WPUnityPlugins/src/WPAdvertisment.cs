/*
 * WPAdvertisment is the shared base for the ad classes, and here PubCenterAd and NokiaAd override
 * Show and Hide with methods that do nothing.
 */
namespace WPUnityPlugins
{
	public class WPAdvertisment{

		public virtual void Show(){

		}

		public virtual void Hide(){

		}

		/// <summary>
		/// No subclass in these files overrides this, so Admob, InMobi, PubCenterAd and NokiaAd all
		/// report an empty state.
		/// </summary>
		public virtual string GetState(){
			return string.Empty;
		}
	}

	public class PubCenterAd : WPAdvertisment
	{
		public PubCenterAd(string applicationId, string adUnitId)
		{
		}

		public override void Show()
		{
		}

		public override void Hide()
		{
		}
	}

	public class NokiaAd : WPAdvertisment
	{
		public NokiaAd(string applicationId)
		{
		}

		public override void Show()
		{
		}

		public override void Hide()
		{
		}
	}
}
