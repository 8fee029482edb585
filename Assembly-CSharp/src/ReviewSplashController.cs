/*
 * Review prompt splash with localized texts. Review opens SharedConfig's review URL and then
 * destroys the splash, while Close only destroys it.
 */
using UnityEngine;

public class ReviewSplashController : MonoBehaviour
{
    public tk2dTextMesh txtCancel;
    public tk2dTextMesh txtReview;
    public tk2dTextMesh text;

    void Start()
    {
        UpdateText();
    }

    void UpdateText()
    {
        txtCancel.SetText(Localization.Instance.GetLocalization("ReviewClose"));
        txtReview.SetText(Localization.Instance.GetLocalization("Review"));
        text.SetText(Localization.Instance.GetLocalization("ReviewText"));
    }

    public void Review()
    {
        Application.OpenURL(SharedConfig.Instance.ReviewURL);
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
}
