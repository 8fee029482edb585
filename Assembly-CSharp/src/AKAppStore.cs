/*
 * Drives a Java billing plugin from Unity through JNI. Init creates the plugin once, sending it
 * the public key and product ids, and fills AllProducts from the JSON product map it sends back.
 * Purchase and RestoreCompleteProducts each pass a new callback proxy. The proxy does not invoke
 * handlers directly; it starts them as Tasks on UnityTaskScheduler.Default. Each product's
 * purchased flag is also stored in PlayerPrefs, and IsProductPurchased reconciles that stored flag
 * with AllProducts. AndroidPublicKey must be set before Init, and Purchase and restore do nothing
 * until Init has created the plugin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using UnityEngine;

public class AKAppStore
{
    public static string AndroidPublicKey;
    static AndroidJavaObject billingPluginObject;
    static bool isInit;
    /// <summary>
    /// Null until the plugin sends its product list, then replaced wholesale.
    /// </summary>
    public static List<Product> AllProducts = null;

    public class Product
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string Description { get; set; }
        public string ProductType { get; set; }
        public string Price { get; set; }
        private bool? _isPurchased;
        public bool? IsPurchased
        {
            get
            {
                return _isPurchased;
            }
            // A non-null value triggers IsProductPurchased, which writes the PlayerPrefs flag to
            // match. The lookup goes through AllProducts, so products still being built during
            // Init are not yet found there.
            set
            {
                _isPurchased = value;
                if (_isPurchased.HasValue)
                {
                    AKAppStore.IsProductPurchased(Id);
                }
            }
        }



        /// <summary>
        /// Fields missing from info stay null. "isPurchsed" counts as purchased only when it equals
        /// "true" ignoring case; any other value gives false, and a missing key leaves IsPurchased
        /// null.
        /// </summary>
        public Product(string productId, Dictionary<string, string> info)
        {
            Id = productId;
            if (info.ContainsKey("title"))
            {
                Title = info["title"];
            }

            if (info.ContainsKey("description"))
            {
                Description = info["description"];
            }

            if (info.ContainsKey("type"))
            {
                ProductType = info["type"];
            }

            if (info.ContainsKey("price"))
            {
                Price = info["price"];
            }

            if (info.ContainsKey("isPurchsed"))
            {
                IsPurchased = info["isPurchsed"].ToLower() == "true" ? true : false;
            }
        }
        public Product(string id, string title, string description, string price, string productType, bool? isPurchased)
        {
            this.Id = id;
            this.Title = title;
            this.Description = description;
            this.ProductType = productType;
            this.Price = price;
            this.IsPurchased = isPurchased;
        }
        public Product() { }

        public override string ToString()
        {
            return string.Format("Product id: {0}, title: {1}, price: {2}, type: {3}, description: {4}, isPurchase: {5}", Id, Title, Price, ProductType, Description, IsPurchased);
        }
    }
    /// <summary>
    /// Starts from the stored flag, where a missing key reads as 0 and so false. A matching product
    /// with a known IsPurchased overrides it and is written back. For example, stored 0 with the
    /// product set to true stores 1 and returns true.
    /// </summary>
    public static bool IsProductPurchased(string productId)
    {
        bool isPurchased = PlayerPrefs.GetInt("AKAppStore.65492318." + productId, 0) != 0;
        if (AllProducts != null)
        {
            foreach (var product in AllProducts)
            {
                if (product.Id == productId)
                {
                    if (product.IsPurchased.HasValue)
                    {
                        if (isPurchased != product.IsPurchased.Value)
                        {
                            isPurchased = product.IsPurchased.Value;
                            PlayerPrefs.SetInt("AKAppStore.65492318." + productId, isPurchased ? 1 : 0);
                        }
                    }
                }
            }
        }

        return isPurchased;
    }

    /// <summary>
    /// The Java side calls these methods by name. Each non-null action is started as a Task on
    /// UnityTaskScheduler.Default rather than being called on the callback's own thread.
    /// </summary>
    private class IABGoogleCallback : AndroidJavaProxy
    {
        private Action onComplete;
        private Action<string> onAborted;
        private Action<string> onPurchasesListRecieved;
        public IABGoogleCallback(Action onComplete, Action<string> onAborted, Action<string> onPurchasesListRecieved)
            : base("by.rallenex.iab.IBillingListener")
        {
            this.onComplete = onComplete;
            this.onAborted = onAborted;
            this.onPurchasesListRecieved = onPurchasesListRecieved;
        }

        void OnComplete()
        {
            if (onComplete != null)
            {
                var t = new Task(() => onComplete());
                t.Start(UnityTaskScheduler.Default);
            }
        }

        void OnAborted(string error)
        {
            if (onAborted != null)
            {
                var t = new Task(() => onAborted(error));
                t.Start(UnityTaskScheduler.Default);
            }
        }

        void OnPurchasesListRecieved(string jsonPurchases)
        {
            if (onPurchasesListRecieved != null)
            {
                var t = new Task(() => onPurchasesListRecieved(jsonPurchases));
                t.Start(UnityTaskScheduler.Default);
            }
        }

        private string toString()
        {
            return "by.rallenex.iab.IBillingListener";
        }
    }

    public static void Init(params string[] productsId)
    {
        // Later calls return at once, even when they pass different product ids.
        if (isInit)
        {
            return;
        }
        isInit = true;
        billingPluginObject = new AndroidJavaObject("by.rallenex.iab.Billing");

        // Only the product-list callback is supplied. JSON that cannot be decoded as an id-to-info
        // map leaves AllProducts unchanged.
        var googleCallback = new IABGoogleCallback(null, null, e => {
            var dict = AKJson.DecodeOrNull<Dictionary<string, Dictionary<string, string>>>(e);
            if (dict != null) {
                AllProducts = dict.Select(it => new Product(it.Key, it.Value)).ToList();
            }
        });
        billingPluginObject.Call("Init", AndroidPublicKey, googleCallback, productsId, false);
    }

    public static void Purchase(string productId, Action complete, Action<string> aborted, bool isConsumable)
    {

        // Before Init, nothing is sent and neither callback is ever called.
        if (billingPluginObject != null)
        {
            FMPClient.Default.LogEvent("Purchase_Start", productId);

            // Marks each matching product as purchased, which also saves the flag through the
            // IsPurchased setter. It then runs the caller's complete action and logs analytics
            // events.
            Action complete1 = () =>
            {
                if (AllProducts != null)
                {
                    foreach (var p in AllProducts.Where(it => it.Id == productId))
                    {
                        p.IsPurchased = true;
                    }
                }
                complete();
                FMPClient.Default.LogEvent("Purchase_Complete", productId);
                FlurryController.LogEvent(string.Format("PurchaseCompleted_{0}", productId));
            };
            // Runs the caller's handler first, then logs the failure together with its error text.
            Action<string> aborted1 = e => {
                aborted(e);
                FMPClient.Default.LogEvent("Purchase_Failed", productId + "; " + e);
            };
            
            
            var googleCallback = new IABGoogleCallback(complete1, aborted1, null);

            billingPluginObject.Call("Purchase", productId, googleCallback, isConsumable);
        }
    }

    /// <summary>
    /// The dictionary keys are the product ids sent to Java. When the restored-id list arrives,
    /// each callback whose key appears in it runs once, and undecodable JSON runs none of them.
    /// </summary>
    public static void RestoreCompleteProducts(Dictionary<string, Action> callbacks)
    {

        if (billingPluginObject != null)
        {
            var googleCallback = new IABGoogleCallback(null, null, e =>
            {
                var restoredItems = AKJson.DecodeOrNull<List<string>>(e);
                if (restoredItems != null)
                {
                    foreach (var item in callbacks.Where(it => restoredItems.Contains(it.Key)))
                    {
                        item.Value();
                    }
                }
            });
            billingPluginObject.Call("RestoreCompleteProducts", callbacks.Keys.ToArray(), googleCallback);
        }
    }
}
