/*
 * End-of-level overlay that covers the screen. On a touch it shows the loading screen and loads a
 * level after 1.1 seconds. It attaches itself to the main camera, centres itself horizontally and
 * stretches its collider to the screen size. The touch subscription is dropped before the reload
 * starts and again in OnDestroy.
 */
using UnityEngine;
using System.Collections;

public class EndLevelSplashController : MonoBehaviour
{
    public Transform splashCollider;
    public tk2dTextMesh text;
    private Collider myCollider;

    private string loadingLevelName = string.Empty;
    public string LoadingLevelName
    {
        get
        {
            // Falls back to the currently loaded level when no name was set, so by default the
            // same level is played again.
            if (string.IsNullOrEmpty(loadingLevelName))
                return Application.loadedLevelName;
            else
                return loadingLevelName;
        }
        set
        {
            loadingLevelName = value;
        }
    }

    void Start()
    {
        myCollider = splashCollider.collider;
        InputDetector.OnTouch += OnTouch;
        // Parenting to the camera keeps the overlay in view. Only x is zeroed, so the configured
        // height and depth offset stay.
        transform.parent = Camera.main.transform;
        Vector3 pos = transform.localPosition;
        transform.localPosition = new Vector3(0, pos.y, pos.z);
        Rect r = HelpersEx.GetScreenSize(1);
        splashCollider.localScale = new Vector3(r.width, r.height, 1);
        text.SetText(Localization.Instance.GetLocalization("TouchToPlayAgain"));
    }

    void OnTouch(Ray ray, TouchPhase phase)
    {
        if(phase == TouchPhase.Began)
        {
            RaycastHit hit;
            if(Physics.Raycast(ray, out hit))
            {
                if(hit.collider == myCollider)
                {
                    // Unsubscribing first means further touches during the 1.1-second wait cannot
                    // start a second reload.
                    InputDetector.OnTouch -= OnTouch;
                    StartCoroutine(ReloadLevel(1.1f));
                }
            }
        }
    }

    IEnumerator ReloadLevel(float time)
    {
        LoadingScreenController.InstantiateScreen();
        yield return new WaitForSeconds(time);
        Application.LoadLevel(LoadingLevelName);
    }

    void OnDestroy()
    {
        // Removing a handler that is no longer attached does nothing, so this also runs without
        // effect after a touch has already removed it.
        InputDetector.OnTouch -= OnTouch;
    }
}
