/*
 * Difficulty picker splash. Each of the three buttons runs its own optional callback and then
 * destroys the splash, while a touch that begins on the splash collider closes it with no
 * callback. The touch handler is added to the static InputDetector.OnTouch in Start and removed in
 * OnDestroy, so the event never holds a destroyed splash.
 */
using UnityEngine;

public class DiffSplashController : MonoBehaviour
{
    public Collider splashCollider;
    public tk2dSprite buttonDiffEasy;
    public tk2dSprite buttonDiffNormal;
    public tk2dSprite buttonDiffHard;
    public System.Action onButtonEasyClick;
    public System.Action onButtonNormalClick;
    public System.Action onButtonHardClick;

    void Start()
    {
        InputDetector.OnTouch += OnTouch;
        UpdateButtons();
    }

    void UpdateButtons()
    {
        string lng = Localization.Instance.GetLanguageString();
        // Each sprite name combines the current language string with a fixed number per button,
        // such as "btn_diff_" + language + "_4" for easy.
        buttonDiffEasy.SetSprite(string.Format("btn_diff_{0}_{1}", lng, 4));
        buttonDiffNormal.SetSprite(string.Format("btn_diff_{0}_{1}", lng, 7));
        buttonDiffHard.SetSprite(string.Format("btn_diff_{0}_{1}", lng, 10));
    }

    public void OnEasyButtonClick()
    {
        OnClick(onButtonEasyClick);
    }

    public void OnNormalButtonClick()
    {
        OnClick(onButtonNormalClick);
    }

    public void OnHardButtonClick()
    {
        OnClick(onButtonHardClick);
    }

    void OnClick(System.Action action)
    {
        if (action != null)
            action();
        Close();
    }

    void OnTouch(Ray ray, TouchPhase phase)
    {
        RaycastHit hit;
        // Only the nearest collider hit by the ray counts. A button collider in front of the
        // splash collider therefore stops the splash from closing here.
        if (phase == TouchPhase.Began && Physics.Raycast(ray, out hit) && hit.collider == splashCollider)
        {
            Close();
        }
    }

    public void Close()
    {
        Destroy(gameObject);
    }

    void OnDestroy()
    {
        InputDetector.OnTouch -= OnTouch;
    }
}
