/*
 * Shows a splash that outlives a scene change: InstantiateScreen spawns the prefab from Resources,
 * and Awake makes it persistent and animates the sprite up from zero alpha. The next level load
 * animates it back to 0 and then destroys it.
 */
using UnityEngine;

public class LoadingScreenController : MonoBehaviour
{
	public tk2dSprite splash;

	Transform cameraTransform;
	Camera currentCamera;

	static string[] screens = new string[] {
		"LoadingScreen",
		"LoadingScreenBuyRu",
		"LoadingScreenBuyEn"
	};

	Color colorIn = new Color (255, 255, 255, 0);
	float animationTime = 1f;

	public static void InstantiateScreen ()
	{
		string screenName = screens [0];
		GameObject prefab = Resources.Load<GameObject> (string.Format ("LoadingScreens/{0}", screenName));
		if (prefab) {
			GameObject.Instantiate (prefab);
		}
	}

	void Awake ()
	{
		GameObject.DontDestroyOnLoad (gameObject);
		splash.color = colorIn;
		ColorAnimators.StartSpriteAnimation (splash, 1, animationTime);
	}

	void OnLevelWasLoaded (int level)
	{
		ColorAnimators.StartSpriteAnimation (splash, 0, animationTime, 0, () => {
			Destroy (gameObject);
		});
	}

	void Update ()
	{
		if (!cameraTransform) {
			currentCamera = HelpersEx.GetCurrentCamera ();
			cameraTransform = currentCamera.transform;
		}
		Vector3 v = cameraTransform.position;
		v.z = -40;
		// The splash is raised by orthographicSize minus 1, so a size of 5 puts it 4 units above
		// the camera and sizes of 1 or less leave it centred.
		float dist = currentCamera.orthographicSize - 1;
		if (dist > 0) {
			v.y += dist;
		}
		transform.position = v;
	}

	void OnDestroy ()
	{
		splash = null;
		Resources.UnloadUnusedAssets ();
	}
}
