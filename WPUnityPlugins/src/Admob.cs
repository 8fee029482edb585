/*
 * Admob derives from WPAdvertisment, but its constructor ignores both arguments and Show and Hide
 * do nothing.
 */
namespace WPUnityPlugins
{
	public class Admob : WPAdvertisment
	{
		public Admob(string adUnitId, bool isDebug)
        {
        }

        public override void Show() {
            
        }

        public override void Hide() {
            
		}
	}
}
