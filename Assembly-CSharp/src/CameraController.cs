/*
 * Sets up the main camera around the bottom banner and moves it on request. In the free version
 * with banners enabled, Start shows the ad banner if one is available. Otherwise it hides the
 * banner, activates adNews, and polls every 5 seconds until an ad appears, then swaps the two. In
 * both cases the view is resized to make room for the banner. MoveCameraTo and StopCameraMove
 * steer the MoveCamera coroutine through the shared isStopped flag.
 */
using UnityEngine;

using System.Collections;

public class CameraController : MonoBehaviour
{
	public GameObject adNews;

	private Transform myTransform;
	
	private bool isStopped;


	void Start () 
	{
		myTransform = transform;
		
		if(!PurchaseManager.fullVersion && SharedConfig.Instance.IsShowBanner) {
			if(SharedConfig.Advertisement.Available) {
				SharedConfig.Advertisement.Show ();
			} else {
				SharedConfig.Advertisement.Hide ();

				StartCoroutine (CoUpdate ());
			
				if(adNews) {
					adNews.SetActive (true);
				}
			}
			UpdateScreenSize (SharedConfig.Advertisement.Height);
		} else {
			SharedConfig.Advertisement.Hide();
		}
	}

	IEnumerator CoUpdate ()
	{
		while(true) {
			if(SharedConfig.Advertisement.Available) {
				SharedConfig.Advertisement.Show ();

				if(adNews) {
					adNews.SetActive (false);
				}
				yield break;
			}
			yield return new WaitForSeconds (5f);
		}
	}

	public void UpdateScreenSize (int rHeight)
	{
		// Example: Screen.height 800 and a 100-pixel banner give size 800/700 ≈ 1.143, and the
		// camera y becomes 1 - 1.143 = -0.143. The top edge therefore stays at y = 1 and the added
		// height lies at the bottom. Every PositionController then re-applies its layout.
		Camera.main.orthographicSize = (float)Screen.height / (Screen.height - rHeight);
		
		Vector3 offSet = transform.position;
		offSet.y = 1f - camera.orthographicSize;
		transform.position = offSet;

		PositionController[] objs = (PositionController[])FindObjectsOfType (typeof(PositionController));
		foreach (PositionController obj in objs) {
			obj.SetPosition ();
		}
	}

	
	public void MoveCameraTo (Vector3 position, float speed, System.Action onMovingEnd)
	{
		isStopped = false;
		StartCoroutine (MoveCamera (position, speed, onMovingEnd));
	}
	
	public void StopCameraMove ()
	{
		isStopped = true;
	}
	
	IEnumerator MoveCamera (Vector3 position, float speed, System.Action onMovingEnd)
	{
		while (true) {
			Vector3 newPos = myTransform.position;
			
			newPos.x = position.x;
			newPos.y = position.y;
			
			myTransform.position = Vector3.MoveTowards (myTransform.position, newPos, speed * Time.deltaTime);
			
			// Checked after the step, so a stop still moves one frame and skips onMovingEnd.
			if(isStopped) {
				yield break;
			}
			
			// Only x is tested: the move ends once x is at or to the right of the target x,
			// whatever y has reached.
			if(myTransform.position.x >= position.x) {
				if (onMovingEnd != null) {
					onMovingEnd ();
				}
				yield break;
			}
			
			yield return new WaitForEndOfFrame ();
		}
	}
}
