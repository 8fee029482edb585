/*
 * Reacts to the Escape key, which Unity reports for the Android back button, at most once every 2
 * seconds. It sends a named message to a target and, when quitting is enabled, either toggles a
 * quit splash or quits directly.
 */
using UnityEngine;

public class AndroidBackButton : MonoBehaviour {
	
	private const float constDelay = 2f;
	/// <summary>
	/// Static, so one 2-second gate is shared by every instance and kept across scenes.
	/// </summary>
	private static float time = 0;
	
	public bool showQuitSplash = true;
	public GameObject quitSplash;
	
	public GameObject targetObject;
	public string messageName;
	
	public bool QuitApplication;
	
	GameObject splash;
	
	void Update ()
	{
		if(Input.GetKey(KeyCode.Escape)) {
			
			if (time + constDelay < Time.time) {
				time = Time.time;
				
				if(targetObject) {
					targetObject.SendMessage (messageName);
				}
				
				if(QuitApplication) {
					if(showQuitSplash) {
						if(!splash) {
							splash = (GameObject)Instantiate (quitSplash);
						} else {
							Destroy (splash);
						}
					} else {
						Application.Quit ();
					}
				}
			}
		}
	}
}
