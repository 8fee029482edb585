/*
 * InMobi derives from WPAdvertisment, but the constructor discards its ad unit id and debug flag,
 * and Show and Hide do nothing.
 */
namespace WPUnityPlugins
{
	public class InMobi : WPAdvertisment {
		public InMobi(string adUnitId, bool isDebug)
        {
        }

        public override void Show() {
            
        }

        public override void Hide() {
            
		}
	}
}
