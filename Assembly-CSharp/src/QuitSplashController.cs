/*
 * Quit confirmation splash with localized texts. Quit calls Application.Quit, while Close only
 * destroys the splash.
 */
using UnityEngine;

public class QuitSplashController : MonoBehaviour
{
    public tk2dTextMesh txtCancel;
    public tk2dTextMesh txtQuit;
    public tk2dTextMesh text;

    void Start()
    {
        UpdateText();
    }

    void UpdateText()
    {
        txtCancel.SetText(Localization.Instance.GetLocalization("Close"));
        txtQuit.SetText(Localization.Instance.GetLocalization("Quit"));
        text.SetText(Localization.Instance.GetLocalization("QuitText"));
    }

    public void Quit()
    {
        Application.Quit();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
