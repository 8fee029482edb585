using System.Collections.Generic;

namespace WPUnityPlugins
{
	/// <summary>
	/// No purchase runs, and neither event is ever raised here.
	/// </summary>
	public class WPInAppPurchases
	{
		public void Purchase(string productId)
		{
		}

		public void RestoreCompleteProducts(string jsonString)
		{
		}

		/// <summary>
		/// The info callback is never invoked, so code waiting on it never continues.
		/// </summary>
		public void GetProductsInformation(List<string> productIds, System.Action<Dictionary<string, Dictionary<string, string>>> info)
		{
		}

		public event System.Action<string> onPurchaseCompleted;

		public event System.Action<string,string> onPurchaseAborted;
	}
}
