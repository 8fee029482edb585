/*
 * Turns a touch that begins on this object's collider into a message to a target object plus an
 * optional sound. It subscribes to the static InputDetector.OnTouch event at start and
 * unsubscribes on destroy, so the static event never keeps a destroyed button.
 */
using UnityEngine;

public class Button : MonoBehaviour {
	
	
	public GameObject targetObject;
	public string messageName = string.Empty;
	public string audioClipName;
	
	Collider myCollider;
	
	void Start ()
	{
		myCollider = collider;
		
		InputDetector.OnTouch += OnTouch;
	}

	
	void SendMessage ()
	{
		if(targetObject) {
			targetObject.SendMessage (messageName);
		}
	}
	
	void OnTouch (Ray ray, TouchPhase phase)
	{
		if(phase == TouchPhase.Began) {
			RaycastHit hit;
			// Raycast reports only the nearest hit, so any collider in front of this one blocks
			// the button.
			if(Physics.Raycast(ray, out hit)) {
				if(hit.collider == myCollider) {
					
					SendMessage ();
					
					if(audioClipName.Length > 0) {
						AudioManager.Instance.PlayClip (audioClipName);
					}
				}
			}
		}
	}
	
	void OnDestroy ()
	{
		InputDetector.OnTouch -= OnTouch;
	}
}
