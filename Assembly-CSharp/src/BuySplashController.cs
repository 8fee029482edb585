/*
 * Drives the purchase status overlay, which has two panels shown one at a time: a waiting panel,
 * and a failure panel with retry. PurchaseManager calls ShowSplash with the panel type. The
 * overlay then attaches itself to the main camera and fills in localized button and error text.
 * Cancel only moves the overlay away, while Close destroys it.
 */
using UnityEngine;

public class BuySplashController : MonoBehaviour
{
    public GameObject waitSplash;
    public GameObject failSplash;

    public tk2dButton btnCancelWait;
    public tk2dButton btnCancelFail;
    public tk2dButton btnRetryFail;

    public tk2dTextMesh errorText;

    public enum SplashType { Wait, Fail}

    void Awake()
    {
        // Both panels start hidden until ShowSplash picks one.
        waitSplash.OnOff(false);
        failSplash.OnOff(false);
    }

    public void ShowSplash(SplashType splType)
    {
        Transform camTransform = Camera.main.transform;
        // The overlay takes the camera's x and is then parented to it, so it follows the camera
        // from then on.
        transform.position = new Vector3(camTransform.position.x, 0, -20);
        transform.parent = camTransform;
        if (splType == SplashType.Wait)
        {
            ShowWaitSplash();
        }
        else
        {
            ShowFailSplash();
        }
    }

    void ShowWaitSplash()
    {
        failSplash.OnOff(false);
        waitSplash.OnOff(true);

        var txtCancel = btnCancelWait.GetComponentInChildren<tk2dTextMesh>();
        txtCancel.SetText(Localization.Instance.GetLocalization("Cancel"));        
    }

    void ShowFailSplash()
    {
        waitSplash.OnOff(false);
        failSplash.OnOff(true);

        var txtCancel = btnCancelFail.GetComponentInChildren<tk2dTextMesh>();
        txtCancel.SetText(Localization.Instance.GetLocalization("Cancel"));

        var txtRetry = btnRetryFail.GetComponentInChildren<tk2dTextMesh>();
        txtRetry.SetText(Localization.Instance.GetLocalization("Retry"));

        errorText.SetText(Localization.Instance.GetLocalization("Error_android"));
    }

    public void Cancel()
    {        
        // This sets world position 0, 0, 20 instead of destroying the object, so the same instance
        // stays available for the next ShowSplash.
        transform.position = new Vector3(0, 0, 20);        
    }

    public void Retry()
    {
        PurchaseManager.Instance.Retry();   
    }

    public void Close()
    {
        Destroy(gameObject);
    }

}
