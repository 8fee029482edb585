using System.Collections.Generic;

namespace WPUnityPlugins
{
	/// <summary>
	/// Stands in for the Windows Phone store, which answers as it does for a buyer who has not paid:
	/// no purchase goes through and nothing is restored.
	/// </summary>
	public class WPInAppPurchases
	{
		public void Purchase(string productId)
		{
			if (onPurchaseAborted != null)
			{
				onPurchaseAborted(productId, "The store is not available: no payment was made");
			}
		}

		public void RestoreCompleteProducts(string jsonString)
		{
		}

		/// <summary>
		/// Calls back with each asked product, none of them purchased.
		/// </summary>
		public void GetProductsInformation(List<string> productIds, System.Action<Dictionary<string, Dictionary<string, string>>> info)
		{
			var products = new Dictionary<string, Dictionary<string, string>>();
			foreach (var id in productIds)
			{
				products[id] = new Dictionary<string, string> { { "isPurchsed", "false" } };
			}
			info(products);
		}

		public event System.Action<string> onPurchaseCompleted;

		public event System.Action<string,string> onPurchaseAborted;
	}
}
