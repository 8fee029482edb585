/*
 * Runs the remove-ads in-app purchase across scenes. Purchase records a location label, starts the
 * store purchase and shows the wait overlay. On success, the game unlocks the full version, saves
 * a flag, hides ads, removes buy buttons and locks, and reloads the scene. On failure, it closes
 * the overlay for cancellations and shows the failure panel otherwise. A coroutine started in
 * Awake polls the store for an already-owned purchase, and each scene load strips the purchase UI
 * when it is no longer needed.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Linq;
using System.Collections.Generic;

public class PurchaseManager : MonoBehaviour
{
    private string purchaseLocation = string.Empty;
    private static bool _isFullVersion;
    private static bool _isSavedStateChecked;

    public GameObject buySplash;
    public GameObject calculatorSplash;

    private BuySplashController splash;

    private static PurchaseManager instance = null;
    /// <summary>
    /// The instance is found in the scene on first use and cached. It returns null when none
    /// exists, which the ad splash checks for.
    /// </summary>
    public static PurchaseManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = FindObjectOfType(typeof(PurchaseManager)) as PurchaseManager;
            }
            return instance;
        }
    }

    /// <summary>
    /// Once true, the value stays true for the session. While false, each read checks the
    /// pro-version setting and the stored TrainState again, where 1 counts as purchased.
    /// </summary>
    public static bool fullVersion
    {
        get
        {
            if (!_isFullVersion)
            {
                int trainState = 0;
                if (!_isSavedStateChecked)
                {
                    trainState = EncryptedPlayerPrefs.GetInt("TrainState", 0);
                }

                if (SharedConfig.Instance.IsProVersion)
                {
                    _isFullVersion = true;
                }
                else
                {
                    if (trainState == 1)
                    {
                        _isFullVersion = true;
                    }
                }
            }            
            return _isFullVersion;
        }

        set
        {
            _isFullVersion = value;
        }
    }

	void Awake () 
    {
        // The object survives scene loads, so one instance owns the overlay, the coroutine and the
        // reload.
        DontDestroyOnLoad(gameObject);
        StartCoroutine(CheckRestoredPurchases());
	}


    void OnLevelWasLoaded(int level)
    {
        // The purchase UI is also removed when in-app purchases are turned off in the config, even
        // if nothing was bought.
        if (fullVersion || !SharedConfig.Instance.IsIAP)
        {
            DestroyButtonBuy();
            DestroyLocks();
        }
    }
	
    IEnumerator CheckRestoredPurchases()
    {
        while (true)
        {
            if (fullVersion)
            {
                yield break;
            }

            // A null product list means the store has not loaded yet, so the coroutine waits five
            // seconds and tries again. Once the list exists, it checks once and stops either way.
            if (AKAppStore.AllProducts != null)
            {
                var product = AKAppStore.AllProducts.Where(it => it.Id == SharedConfig.Instance.InAppRemoveAdsId).FirstOrDefault();
                if (product != null && product.IsPurchased != null && product.IsPurchased.Value)
                {
                    // Passing false unlocks in place, with no scene reload and no purchase event
                    // logged.
                    RestoreProduct(false);
                }

                yield break;
            }

            yield return new WaitForSeconds(5);
        }
    }	

    public void Purchase(string _purchaseLocation)
    {
        purchaseLocation = _purchaseLocation;
        Retry();
    }

    public void ShowCalculatorSplash()
    {
        if (calculatorSplash)
        {           
            GameObject go = Instantiate(calculatorSplash) as GameObject;
            CalculatorSplashController ctrl = go.GetComponent<CalculatorSplashController>();
            // A right answer on the calculator splash starts the store purchase in the same way
            // Retry does.
            ctrl.onRightAnswer = () => Retry();
        }

        SharedConfig.Instance.FMP.LogView("Show calculator splash", string.Empty);
    }

    public void Retry()
    {        
        // Success goes to OnComplete and the failure message goes to OnAborted; the wait overlay
        // is shown right after the request is made.
        AKAppStore.Purchase(SharedConfig.Instance.InAppRemoveAdsId, () =>
        {
            OnComplete();
        }, (obj) =>
        {
            OnAborted(obj);
        }, false);

        ShowBuySplash(BuySplashController.SplashType.Wait);
    }

    public void RestoreCompleteProducts(bool restatrScene)
    {    
        var dictAction = new Dictionary<string, Action>();
        purchaseLocation = "Restore products";
        // Only the remove-ads product is mapped. Passing true sends a restore through OnComplete,
        // which reloads the scene.
        dictAction.Add(SharedConfig.Instance.InAppRemoveAdsId, () => RestoreProduct(restatrScene));
        
        AKAppStore.RestoreCompleteProducts(dictAction);
    }

    private void RestoreProduct(bool restatrScene)
    {
        if (restatrScene)
        {
            OnComplete();
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("TrainState", 1);
            fullVersion = true;
            DestroyButtonBuy();
            DestroyLocks();
        }        
    }

    private void OnComplete()
    {
        CloseBuySplash();

        // The flag is saved before the in-memory value is set, so the unlock survives the reload
        // that follows.
        EncryptedPlayerPrefs.SetInt("TrainState", 1);

        fullVersion = true;
        SharedConfig.Advertisement.Hide();

        DestroyButtonBuy();
        DestroyLocks();

        // The reload waits 1.1 seconds, with the loading screen shown first.
        StartCoroutine(ReloadLevel(1.1f));

        SharedConfig.Instance.FMP.LogEvent("Purchase from " + purchaseLocation, DateTime.Now.ToString());
    }

    /// <summary>
    /// Отмена покупки
    /// </summary>
    private void OnAborted(string message)
    {
        // These are case-sensitive substring checks. A message containing any of these texts
        // counts as a cancellation and just closes the overlay; any other message shows the
        // failure panel.
        if (message.Contains("User canceled")
            || message.Contains("Canceled")
            || message.Contains("Unknown Reason"))
        {
            CloseBuySplash();
        }
        else
        {
            ShowBuySplash(BuySplashController.SplashType.Fail);
        }
    }

    private void ShowBuySplash(BuySplashController.SplashType splType)
    {
        // Unity treats a destroyed object as false here, so after Close a fresh overlay is created
        // from the prefab.
        if (splash)
        {
            splash.ShowSplash(splType);
        }
        else
        {
            if (buySplash)
            {           
                GameObject go = (GameObject)Instantiate(buySplash);
                splash = go.GetComponent<BuySplashController>();
                splash.ShowSplash(splType);
            }
        }
        SharedConfig.Instance.FMP.LogView("ShowBuySplash", string.Empty);
    }

    private void CloseBuySplash()
    {
        if (splash)
        {
            splash.Close();
        }
    }

    private void DestroyButtonBuy()
    {
        var buttons = (ButtonBuyController[])FindObjectsOfType(typeof(ButtonBuyController));
        for (int i = 0; i < buttons.Length; i++)
        {
            GameObject.Destroy(buttons[i].gameObject);
        }
    }

    private void DestroyLocks()
    {
        // Locked buttons are not destroyed; each one is asked to remove its lock.
        var buttons = (LockedButtonController[])FindObjectsOfType(typeof(LockedButtonController));
        for (int i = 0; i < buttons.Length; i++)
        {
            buttons[i].RemoveLock();
        }
    }

    IEnumerator ReloadLevel(float time)
    {
        LoadingScreenController.InstantiateScreen();
        yield return new WaitForSeconds(time);
        Application.LoadLevel(Application.loadedLevelName);
    }
}
