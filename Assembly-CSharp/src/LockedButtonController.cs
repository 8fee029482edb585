/*
 * Greys out a button and keeps its lock icon until PurchaseManager.fullVersion is set. After that,
 * presses send messageName to targetObject; before that, they replay the object's animation.
 */
using UnityEngine;

public class LockedButtonController : MonoBehaviour
{
	public GameObject lockIcon;
	
	public tk2dSprite buttonIcon;
	
	private Color32 lockedColor = new Color32(128, 128, 128, 160);
	
	public GameObject targetObject;
	public string messageName = string.Empty;

	void Awake()
	{
		if(PurchaseManager.fullVersion)
		{
			RemoveLock();
		}
		else
		{
			if(buttonIcon != null)
				buttonIcon.color = lockedColor;
			
			targetObject = GameObject.Find("Menu");
		}
		
	}
	
	public void RemoveLock()
	{
		Destroy(lockIcon);
		// Resets only the exact tint applied in Awake, so a different colour is kept.
		if(buttonIcon != null && buttonIcon.color == lockedColor) buttonIcon.color = Color.white;
	}
	
	public void OnButtonPress()
	{
		if(PurchaseManager.fullVersion)
		{
			if(targetObject)
				targetObject.SendMessage(messageName);
		}
		else
		{
			animation.Stop();
			animation.Play();
		}
	}
}
