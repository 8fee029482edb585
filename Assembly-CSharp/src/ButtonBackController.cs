/*
 * Returns to the main menu: it shows the loading screen, stops any camera move, and loads MainMenu
 * after 1.1 seconds.
 */
using UnityEngine;
using System.Collections;

public class ButtonBackController : MonoBehaviour {
	
	
	void SceneMainMenu()
	{
		StartCoroutine (LoadMainMenu (1.1f));

		CameraController cam = Camera.main.GetComponent<CameraController>();
		if(cam != null) {
			cam.StopCameraMove();
		}
	}
	
	IEnumerator LoadMainMenu(float time)
	{
		LoadingScreenController.InstantiateScreen ();
		yield return new WaitForSeconds (time);
		Application.LoadLevel ("MainMenu");
	}
}
