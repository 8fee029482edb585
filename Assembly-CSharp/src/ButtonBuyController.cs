/*
 * Starts a purchase tagged "Main menu" when a PurchaseManager instance exists.
 */
using UnityEngine;

public class ButtonBuyController : MonoBehaviour {
	
	public bool removeAdButton = true;
	
	public void Purchase ()
	{
		if(PurchaseManager.Instance) {
			PurchaseManager.Instance.Purchase ("Main menu");
		}
	}
}
