/*
 * Shows a full-screen advertising splash that offers the in-app purchase. A static helper loads
 * and instantiates a prefab chosen by language. Awake scales the image to the screen and places
 * the close and buy buttons against its edges. Update keeps the splash in front of whichever
 * camera is current. Buying hands off to PurchaseManager and then destroys the splash, and
 * destruction releases unused assets.
 */
using UnityEngine;

public class AdSplashController : MonoBehaviour
{
    public tk2dSprite image;
    public tk2dSprite closeButton;
    public tk2dSprite buyButton;
    public tk2dTextMesh btnBuyText;

    private Transform cameraTransform;
    private Camera currentCamera;

    private Vector2 padding = new Vector2(0.05f, 0.05f);

    public static void InstantiateAd()
    {
        // The Russian prefab is used only when the localization language is Russian; every other
        // language falls back to the English one.
        string[] imgs = {"AdSplashRu", "AdSplashEn"};   //should be in Resources/AdSplashes/*
        string prefabName = imgs[0];
        if (Localization.Instance.lng != SystemLanguage.Russian)
        {
            prefabName = imgs[1];
        }

        GameObject prefab = Resources.Load<GameObject>(string.Format("AdSplashes/{0}", prefabName));
        // If the resource is missing, Load returns null and no splash appears.
        if (prefab)
        {            
            Instantiate(prefab);
            prefab = null;
        }
    }

    void Awake()
    {
        // The buttons are placed from the image's mesh bounds, so the image is resized before they
        // are laid out.
        ResizeImage();
        UpdateCloseButton();
        UpdateBuyButton();
        btnBuyText.SetText(Localization.Instance.GetLocalization("Buy").ToUpper());
    }
    
    void Update()
    {
        // The camera is looked up on the first frame and cached; if the cached transform becomes
        // null later, it is looked up again.
        if (!cameraTransform)
        {
            currentCamera = HelpersEx.GetCurrentCamera();
            cameraTransform = currentCamera.transform;
        }
        Vector3 pos = cameraTransform.position;
        // The depth is fixed at -35 whatever the camera's own z.
        pos.z = -35;
        // When the orthographic size is above 1, the splash moves up by the excess, so a size of
        // 1.5 raises it by 0.5; at 1 or below it stays centred on the camera.
        float yShift = currentCamera.orthographicSize - 1;
        if (yShift > 0)
        {
            pos.y += yShift;
        }
        transform.position = pos;
    }
    
    public void OnBuyButtonClick()
    {
        if (PurchaseManager.Instance)
        {
            PurchaseManager.Instance.Purchase("Advertisment splash");
        }
        // The splash closes whether or not a PurchaseManager was found.
        Close();
    }

    public void Close()
    {
        Destroy(gameObject);
    }
    
    void ResizeImage()
    {
        var bgSize = HelpersEx.GetScreenSize(1f);
                    
        var imgSize = image.GetBounds().size;
        
        // The smaller of the two ratios keeps the aspect ratio and fits the whole image on screen.
        // For example, a 4×3 screen and a 2×2 image give 2 and 1.5, so 1.5 is used, and with an
        // orthographic size of 1.5 the final multiplier is 1.
        float xScale = bgSize.width/imgSize.x;
        float yScale = bgSize.height/imgSize.y;
        
        float xyMin = Mathf.Min(xScale, yScale);

        float cameraZoom = Camera.main.orthographicSize;              
        image.scale *= xyMin / cameraZoom;               
    }
    
    void UpdateCloseButton()
    {        
        var btnCloseBounds = closeButton.GetBounds();
        var bgBounds = image.GetComponent<MeshFilter>().sharedMesh.bounds;        
        var imgTransform = image.transform;
        // The close button sits in the image's top-right corner, pulled inward by its own
        // half-size plus the padding.
        Vector3 btnPos = new Vector3(
            imgTransform.position.x + (bgBounds.extents.x*imgTransform.localScale.x) - btnCloseBounds.extents.x - padding.x,
            imgTransform.position.y + (bgBounds.extents.y*imgTransform.localScale.y) - btnCloseBounds.extents.y - padding.y, 
            closeButton.transform.position.z);
        closeButton.transform.position = btnPos;
    }

    void UpdateBuyButton()
    {        
        var btnBuyBounds = buyButton.GetBounds();                
        var bgBounds = image.GetComponent<MeshFilter>().sharedMesh.bounds;
        var imgTransform = image.transform;
        // The buy button is centred at world x 0 and rests on the image's bottom edge, raised by
        // its half-height plus the padding.
        Vector3 btnPos = new Vector3(
            0,
            imgTransform.position.y - (bgBounds.extents.y * imgTransform.localScale.y) + btnBuyBounds.extents.y + padding.y,
            buyButton.transform.position.z);
        buyButton.transform.position = btnPos;
    }    

    void OnDestroy()
    {
        image = null;
        Resources.UnloadUnusedAssets();
    }
}
