/*
 * Shows a demo-scene notice with localized buy and remove-ads labels, or removes itself at once
 * when the full version is owned. The buy button starts the "Mix color scene" purchase through
 * PurchaseManager when an instance exists.
 */
using UnityEngine;

public class DemoColoringSplashController : MonoBehaviour
{
    public tk2dTextMesh splashText;
    public tk2dTextMesh btnBuyText1;
    public tk2dTextMesh btnBuyText2;

    void Start()
    {
        if (PurchaseManager.fullVersion)
        {
            Close();
        }
        else
        {
            splashText.SetText(Localization.Instance.GetLocalization("DemoSceneText"));
            btnBuyText1.SetText(Localization.Instance.GetLocalization("Buy").ToUpper());
            btnBuyText2.SetText(Localization.Instance.GetLocalization("RemoveAds"));
        }
    }

    public void OnButtonBuyClick()
    {
        if (PurchaseManager.Instance)
        {
            PurchaseManager.Instance.Purchase("Mix color scene");
        }
    }

    void Close()
    {
        Destroy(gameObject);
    }
}
