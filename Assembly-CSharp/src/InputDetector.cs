/*
 * Turns touches into world rays for other scripts. Each frame with one to three touches, the last
 * entry in Input.touches is cast through mainCamera, and the ray and touch phase go to OnTouch
 * subscribers.
 */
using UnityEngine;

public class InputDetector : MonoBehaviour
{
    public delegate void OnTouchEvent(Ray ray, TouchPhase touchPhase);
    public static event OnTouchEvent OnTouch;

    public Camera mainCamera;

    void Awake()
    {
        if (!mainCamera)
        {
            mainCamera = Camera.main;
        }
    }

    void Update()
    {
        // Four or more touches send nothing.
        if (Input.touchCount > 0 && Input.touchCount <= 3)
        {
            var touch = Input.touches[Input.touches.Length - 1];
            DoTouchEvent(touch.position, touch.phase);
        }
    }

    void DoTouchEvent(Vector2 position, TouchPhase touchPhase)
    {
        if (OnTouch != null)
        {
            OnTouch(mainCamera.ScreenPointToRay(position), touchPhase);
        }
    }
}
