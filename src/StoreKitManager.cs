using CodeStage.AntiCheat.ObscuredTypes;
using ElevenEleven;
using Library.Scripts.Utils;
using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Unity IAP listener for the full-game unlock and the five deck products. The store references are
/// static, so they outlive this instance, and Start skips initialization once they are set.
/// </summary>
public class StoreKitManager : Singleton<StoreKitManager>, IStoreListener
{
    public static bool showingMenu;
    public MainMenuManager mainMenu;
    public PurchasingBlock blocker;
    public PurchaseManager purchaseManager;
    public AdManager adManager;
    public GameObject purchaseMenu;
    public bool showingTab;
    public TMPro.TextMeshPro costButtonText;
    public TMPro.TextMeshPro buyText;

    public TWButton button1;
    public TWButton button2;
    public GameObject thanksText;

    public GameObject pitchButton;

    public static string kProductIDFullGameUnlock = "com.zalmevel.flipflopsolitaire.fullgameunlock";
    public const string UnlockedFullGameId = "100GamesWon";

    private IStoreController controller;
    private IExtensionProvider extensions;

    /// <summary>
    /// Reads the locally saved flag, not the store. Only unlockedFullGame sets it.
    /// </summary>
    public static bool FullGameUnlocked
    {
        get
        {
            return EventPrefs.GetBool(UnlockedFullGameId, false);
        }
    }

    #region BoilerplateCodeBelow

    /// <summary>
    /// Shared by all instances. IsInitialized requires both of these, and OnInitialized is the only
    /// place that sets them.
    /// </summary>
    private static IStoreController m_StoreController;      // The Unity Purchasing system.
    private static IExtensionProvider m_StoreExtensionProvider; // The store-specific Purchasing subsystems.

    public Action onInit;

    protected override void Awake()
    {
        base.Awake();
        showingTab = false;
    }

    void Start()
    {
        // The pitch button starts hidden. It reappears only through showTab or OnInitialized once
        // the store is ready.
        hidePitchButton();

        // If we haven't set up the Unity Purchasing reference
        if (m_StoreController == null)
        {
            InitializePurchasing();
        }
    }

    public void InitializePurchasing()
    {
        // If we have already connected to Purchasing ...
        if (IsInitialized()) { return; }

        // Create a builder, first passing in a suite of Unity provided stores.
        var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

        // Add a product to sell / restore by way of its identifier, associating the general identifier
        // with its store-specific identifiers.
        builder.AddProduct(kProductIDFullGameUnlock, ProductType.NonConsumable);

        //add the old decks in app purchases to avoid errors.
        for (int vC = 0; vC < 5; vC++)
        {
            // Registers deck products with the suffixes 0 to 4, lowercased the same way as
            // TryGetNextAvailableDeckPurchase, so receipts for them reach ProcessPurchase. The
            // count of 5 matches the slot array in UnlockedDecks.
            builder.AddProduct("com.zalmevel.flipflopsolitaire.200decksunlocked".ToLower() + vC, ProductType.NonConsumable);
        }

        // Kick off the remainder of the set-up with an asynchronous call, passing the configuration 
        // and this class' instance. Expect a response either in OnInitialized or OnInitializeFailed.
        UnityPurchasing.Initialize(this, builder);
    }


    public bool IsInitialized()
    {
        // Only say we are initialized if both the Purchasing references are set.
        return m_StoreController != null && m_StoreExtensionProvider != null;
    }


    public void BuyProductID(string productId)
    {
        // If Purchasing has been initialized ...
        if (IsInitialized())
        {
            // ... look up the Product reference with the general product identifier and the Purchasing system's products collection.
            Product product = m_StoreController.products.WithID(productId);

            // If the look up found a product for this device's store and that product is ready to be sold ... 
            if (product != null && product.availableToPurchase)
            {
                Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));// ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
                // The blocker stays up until ProcessPurchase or OnPurchaseFailed hides it.
                blocker.show();
                m_StoreController.InitiatePurchase(product);
            }
            // Otherwise ...
            else
            {
                // ... report the product look-up failure situation  
                IOSNativePopUpManager.showMessage("Purchase Failed.", "Not purchasing product, either is not found or is not available for purchase");
            }
        }
        // Otherwise ...
        else
        {
            // ... report the fact Purchasing has not succeeded initializing yet. Consider waiting longer or retrying initialization.
            IOSNativePopUpManager.showMessage("Purchase Failed.", "Store not initialized.");
        }
    }


    // Restore purchases previously made by this customer. Some platforms automatically restore purchases. Apple currently requires explicit purchase restoration for IAP.
    public void RestorePurchases()
    {
        // If Purchasing has not yet been set up ...
        if (!IsInitialized())
        {
            // ... report the situation and stop restoring. Consider either waiting longer, or retrying initialization.
            Debug.Log("RestorePurchases FAIL. Not initialized.");
            return;
        }

        // If we are running on an Apple device ... 
        if (Application.platform == RuntimePlatform.IPhonePlayer ||
            Application.platform == RuntimePlatform.OSXPlayer)
        {
            // ... begin restoring purchases
            Debug.Log("RestorePurchases started ...");

            // Fetch the Apple store-specific subsystem.
            var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions>();
            // Begin the asynchronous process of restoring purchases. Expect a confirmation response in 
            // the Action<bool> below, and ProcessPurchase if there are previously purchased products to restore.
            blocker.show();
            // The callback hides the blocker whether the result is true or false. Restored
            // products still arrive separately through ProcessPurchase.
            apple.RestoreTransactions((result) =>
            {
                // The first phase of restoration. If no more responses are received on ProcessPurchase then 
                // no purchases are available to be restored.
                Debug.Log("RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
                blocker.hide();
            });
        }
        // Otherwise ...
        else
        {
            // We are not running on an Apple device. No work is necessary to restore purchases.
            foreach (var item in m_StoreController.products.all)
            {
                // Outside Apple platforms, products that already hold a receipt are granted again
                // locally. Repeats are harmless: deck unlocks ignore slots already set, and the
                // full-game flag is simply set again.
                if (item.hasReceipt)
                {
                    Debug.Log("Purchased Product: " + item.definition.id);
                    ProcessPurchase(item.definition.id);
                }
            }
        }
    }


    //  
    // --- IStoreListener
    //

    public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
    {
        // Purchasing has succeeded initializing. Collect our Purchasing references.
        Debug.Log("OnInitialized: PASS");

        // Overall Purchasing system, configured with products for this application.
        m_StoreController = controller;
        // Store specific subsystem, for accessing device-specific store features.
        m_StoreExtensionProvider = extensions;

        // Buttons are enabled only here, because setText reads the localized price from the
        // controller that was just stored.
        button1.enable();
        button2.enable();
        setText();

        // If showTab ran before the store was ready, it set showingTab without showing the button,
        // so it is shown here.
        if (showingTab)
        {
            if (!pitchButton.activeSelf)
            {
                showPitchButton();
            }
        }

        // Invoked after the references are set, so handlers can call BuyProductID straight away.
        if (onInit != null)
        {
            onInit();
        }
    }


    public void OnInitializeFailed(InitializationFailureReason error)
    {
        // Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
        Debug.Log("OnInitializeFailed InitializationFailureReason:" + error);
    }


    public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
    {
        // Restored purchases also land here, so the blocker is hidden for them as well.
        blocker.hide();
        // A product has been purchased by this user.
        string productId = args.purchasedProduct.definition.id;

        ProcessPurchase(productId);

        // Return a flag indicating whether this product has completely been received, or if the application needs 
        // to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
        // saving purchased products to the cloud, and when that save is delayed. 
        return PurchaseProcessingResult.Complete;
    }

    void ProcessPurchase(string productId)
    {
        // The exact full-game ID is checked first. Deck IDs share a prefix, and the suffix after
        // it is the slot index: prefix + "3" unlocks slot 3. A suffix outside 0 to 4 would index
        // past the slot array in Unlock.
        if (productId == kProductIDFullGameUnlock)
        {
            unlockedFullGame();
        }
        else if (productId.StartsWith("com.zalmevel.flipflopsolitaire.200decksunlocked"))
        {
            int intVal;
            if (int.TryParse(productId.Substring("com.zalmevel.flipflopsolitaire.200decksunlocked".Length), out intVal))
            {
                NumberedDecksManager.Instance.unlockedDecks.Unlock(intVal);
            }
            else
            {
                Debug.LogError("com.zalmevel.flipflopsolitaire.200decksunlocked does not end with an integer for parsing.");
            }
        }
    }

    public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
    {
        IOSNativePopUpManager.showMessage("Purchase Failed.", failureReason.ToString());
        blocker.hide();
    }

    public void unlockFullGame()
    {
        BuyProductID(kProductIDFullGameUnlock);
    }

    void unlockedFullGame()
    {
        // Saved immediately so FullGameUnlocked still holds after a restart.
        EventPrefs.SetBool(UnlockedFullGameId, true);
        EventPrefs.Save();

        button1.gameObject.SetActive(false);
        button2.gameObject.SetActive(false);

        thanksText.SetActive(true);

        AUDIO.AudioManager.PlayNotificationSound();

        // Runs after the flag has been saved.
        adManager.reInitShowAds();
    }

    #endregion

    public string getProductPrice(string product)
    {
        // Only valid after OnInitialized. Before that the static controller is null.
        return m_StoreController.products.WithID(product).metadata.localizedPrice.ToString();
    }

    void setText()
    {
        // Both labels show the same localized price string, for example "unlock (" + price + ")".
        costButtonText.text = "unlock (" + getProductPrice(kProductIDFullGameUnlock) + ")";
        buyText.text = "unlock\nthe full game\nfor " + getProductPrice(kProductIDFullGameUnlock);
    }

    public void showTab()
    {
        if (!showingTab)
        {
            // showingTab is set even when the store isn't ready yet, which lets OnInitialized show
            // the pitch button later.
            if (!(bool)purchaseManager.isPurchased())
            {
                if (IsInitialized())
                {
                    showPitchButton();
                }

                showingTab = true;
            }
            else
            {
                hidePitchButton();
            }
        }
    }

    void showMenu()
    {
        // Back stays disabled until the slide-in completes. hideMenu is pushed so that the back
        // button closes this menu.
        NoodleBackHandler.instance.backEnabled = false;
        NoodleBackHandler.instance.PushToBackStack(hideMenu);
        showingMenu = true;
        showingTab = false;

        mainMenu.hideMenu(0);

        LeanTween.moveLocalY(purchaseMenu, -14 + iPhoneXAdjust.purchaseMenuInY, 0.5f).setEase(LeanTweenType.easeOutExpo).setOnComplete(() =>
        {
            NoodleBackHandler.instance.backEnabled = true;
        });
    }

    void hideMenu()
    {
        // Pops the entry pushed in showMenu. Back is disabled again until mainMenu re-enables it.
        NoodleBackHandler.instance.PopStack();
        NoodleBackHandler.instance.backEnabled = false;

        showingMenu = false;

        LeanTween.moveLocalY(purchaseMenu, 1, 0.5f).setEase(LeanTweenType.easeOutExpo);

        if (!(bool)purchaseManager.isPurchased())
        {
            showPitchButton();
        }

        showingTab = true;

        mainMenu.showMenu(0, false);
    }

    public void hideTab()
    {
        if (showingTab)
        {
            showingTab = false;
        }

        hidePitchButton();
    }

    void hidePitchButton()
    {
        // The scale is zeroed so the next showPitchButton tween grows the button from nothing.
        pitchButton.transform.localScale = Vector3.zero;
        pitchButton.SetActive(false);
    }

    public void showPitchButton()
    {
        pitchButton.SetActive(true);
        pitchButton.transform.localScale = Vector3.zero;

        // Both tweens wait 1.8 s. The scale grows to 0.2 over 0.3 s while the Z rotation punches
        // to -7 over 1 s.
        LeanTween.scale(pitchButton, new Vector3(0.2f, 0.2f, 0.2f), 0.3f).setDelay(1.8f).setEase(LeanTweenType.easeSpring);
        LeanTween.rotateZ(pitchButton, -7, 1).setDelay(1.8f).setEase(LeanTweenType.punch);
    }
}
