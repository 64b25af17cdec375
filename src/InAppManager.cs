using System;
using UnityEngine;
using UnityEngine.Purchasing;

/// <summary>
/// Sets up Unity IAP with six consumable gem packs, fills the shop with store metadata, and credits
/// gems on each purchase.
/// </summary>
public class InAppManager : MonoBehaviour, IStoreListener
{
	/// <summary>
	/// Store-neutral product ids used throughout the code. Each one maps to a single SKU that is
	/// shared by all three stores.
	/// </summary>
	private static string PID_GEM_100 = "gempack_100";
	private static string PID_GEM_600 = "gempack_600";
	private static string PID_GEM_1500 = "gempack_1500";
	private static string PID_GEM_3200 = "gempack_3200";
	private static string PID_GEM_8400 = "gempack_8400";
	private static string PID_GEM_18000 = "gempack_18000";

	/// <summary>
	/// Each SKU must match the product id set up in the store. Otherwise the product is not found
	/// or not available, and BuyProductID only logs.
	/// </summary>
	private static string SKU_GEM_100 = "com.minelia.battlesimulator.gempack_100";
	private static string SKU_GEM_600 = "com.minelia.battlesimulator.gempack_600";
	private static string SKU_GEM_1500 = "com.minelia.battlesimulator.gempack_1500";
	private static string SKU_GEM_3200 = "com.minelia.battlesimulator.gempack_3200";
	private static string SKU_GEM_8400 = "com.minelia.battlesimulator.gempack_8400";
	private static string SKU_GEM_18000 = "com.minelia.battlesimulator.gempack_18000";
	private static bool showDebug = true;

	private Ui_Manager uimanager;

	private IStoreController m_StoreController;
	private IExtensionProvider m_StoreExtensionProvider;

	private void Awake ()
	{
		uimanager = GameObject.FindGameObjectWithTag ("Ui_Manager").GetComponent<Ui_Manager> ();
	}

	void Start ()
	{
		// If we haven't set up the Unity Purchasing reference
		if (m_StoreController == null) {
			// Begin to configure our connection to Purchasing
			InitializePurchasing ();
		}
	}

	/// <summary>
	/// Consumable packs can be bought again and again, and ProcessPurchase credits the gems every
	/// time.
	/// </summary>
	private void InitializePurchasing ()
	{
		// If we have already connected to Purchasing ...
		if (IsInitialized ()) {
			// ... we are done here.
			return;
		}

		// Create a builder, first passing in a suite of Unity provided stores.
		var builder = ConfigurationBuilder.Instance (StandardPurchasingModule.Instance ());
		// Add a product to sell / restore by way of its identifier, associating the general identifier
		// with its store-specific identifiers.
		builder.AddProduct (PID_GEM_100, ProductType.Consumable, new IDs {
			{ SKU_GEM_100, GooglePlay.Name },
			{ SKU_GEM_100, AppleAppStore.Name },
			{ SKU_GEM_100, AmazonApps.Name },
		});

		builder.AddProduct (PID_GEM_600, ProductType.Consumable, new IDs {
			{ SKU_GEM_600, GooglePlay.Name },
			{ SKU_GEM_600, AppleAppStore.Name },
			{ SKU_GEM_600, AmazonApps.Name },
		});

		builder.AddProduct (PID_GEM_1500, ProductType.Consumable, new IDs {
			{ SKU_GEM_1500, GooglePlay.Name },
			{ SKU_GEM_1500, AppleAppStore.Name },
			{ SKU_GEM_1500, AmazonApps.Name },
		});

		builder.AddProduct (PID_GEM_3200, ProductType.Consumable, new IDs {
			{ SKU_GEM_3200, GooglePlay.Name },
			{ SKU_GEM_3200, AppleAppStore.Name },
			{ SKU_GEM_3200, AmazonApps.Name },
		});

		builder.AddProduct (PID_GEM_8400, ProductType.Consumable, new IDs {
			{ SKU_GEM_8400, GooglePlay.Name },
			{ SKU_GEM_8400, AppleAppStore.Name },
			{ SKU_GEM_8400, AmazonApps.Name },
		});

		builder.AddProduct (PID_GEM_18000, ProductType.Consumable, new IDs {
			{ SKU_GEM_18000, GooglePlay.Name },
			{ SKU_GEM_18000, AppleAppStore.Name },
			{ SKU_GEM_18000, AmazonApps.Name },
		});

		// Kick off the remainder of the set-up with an asynchrounous call, passing the configuration 
		// and this class's instance. Expect a response either in OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize (this, builder);
	}

	/// <summary>
	/// Both references are set only in OnInitialized. Until that callback runs, every purchase or
	/// restore call only logs and returns.
	/// </summary>
	private bool IsInitialized ()
	{
		// Only say we are initialized if both the Purchasing references are set.
		return m_StoreController != null && m_StoreExtensionProvider != null;
	}

	/// <summary>
	/// A product id that was not registered in InitializePurchasing is not found, so the call only
	/// logs.
	/// </summary>
	private void BuyProductID (string productId)
	{
		// If the stores throw an unexpected exception, use try..catch to protect my logic here.
		try {
			// If Purchasing has been initialized ...
			if (IsInitialized ()) {
				// ... look up the Product reference with the general product identifier and the Purchasing 
				// system's products collection.
				Product product = m_StoreController.products.WithID (productId);

				// If the look up found a product for this device's store and that product is ready to be sold ... 
				if (product != null && product.availableToPurchase) {
					DebugIt (string.Format ("Purchasing product asychronously: '{0}'", product.definition.id)); // ... buy the product. Expect a response either through ProcessPurchase or OnPurchaseFailed asynchronously.
					// Expect a response either through ProcessPurchase or OnPurchaseFailed 
					// asynchronously.
					m_StoreController.InitiatePurchase (product);
				} else {
					DebugIt ("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
				}
			} else {
				DebugIt ("BuyProductID FAIL. Not initialized.");
			}
		} catch (Exception e) {
			// ... report the exception.
			DebugIt ("BuyProductID: FAIL. Exception during purchase. " + e);
		}
	}

	/// <summary>
	/// Restoring runs only on iOS and macOS players. On other platforms it logs and does nothing.
	/// </summary>
	private void RestorePurchasesLogic ()
	{
		// If Purchasing has not yet been set up ...
		if (!IsInitialized ()) {
			DebugIt ("RestorePurchases FAIL. Not initialized.");
			return;
		}

		// If we are running on an Apple device ... 
		if (Application.platform == RuntimePlatform.IPhonePlayer ||
		    Application.platform == RuntimePlatform.OSXPlayer) {
			DebugIt ("RestorePurchases started ...");

			// Fetch the Apple store-specific subsystem.
			var apple = m_StoreExtensionProvider.GetExtension<IAppleExtensions> ();

			// Begin the asynchronous process of restoring purchases, expecting a response in the callback function.
			apple.RestoreTransactions ((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then no purchases are available to be restored.
				DebugIt ("RestorePurchases continuing: " + result + ". " + "If no further messages, no purchases available to restore.");
			});
		} else {
			// We are not running on an Apple device. No work is necessary to restore purchases.
			DebugIt ("RestorePurchases FAIL. Not supported on this platform. Current = " + Application.platform);
		}
	}

	//  
	// --- IStoreListener
	//

	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		// Purchasing has succeeded initializing. Retrieve references to the store controller and store extensions.
		DebugIt ("OnInitialized: PASS");
		// IsInitialized becomes true from this point, and the purchase calls start working.
		m_StoreController = controller;
		m_StoreExtensionProvider = extensions;

		// Each of the six ids is registered in InitializePurchasing, so every lookup here finds a
		// product. An id added to only one of the two places breaks this.
		var metadata_100 = m_StoreController.products.WithID (PID_GEM_100).metadata;
		var metadata_600 = m_StoreController.products.WithID (PID_GEM_600).metadata;
		var metadata_1500 = m_StoreController.products.WithID (PID_GEM_1500).metadata;
		var metadata_3200 = m_StoreController.products.WithID (PID_GEM_3200).metadata;
		var metadata_8400 = m_StoreController.products.WithID (PID_GEM_8400).metadata;
		var metadata_18000 = m_StoreController.products.WithID (PID_GEM_18000).metadata;

		// The price string comes from the store already localized with its currency, so the shop
		// shows it as received.
		uimanager.SetupInAppProduct (InAppProducts.Gempack_100,
			metadata_100.localizedPriceString,
			metadata_100.localizedTitle,
			metadata_100.localizedDescription);

		uimanager.SetupInAppProduct (InAppProducts.Gempack_600,
			metadata_600.localizedPriceString,
			metadata_600.localizedTitle,
			metadata_600.localizedDescription);

		uimanager.SetupInAppProduct (InAppProducts.Gempack_1500,
			metadata_1500.localizedPriceString,
			metadata_1500.localizedTitle,
			metadata_1500.localizedDescription);

		uimanager.SetupInAppProduct (InAppProducts.Gempack_3200,
			metadata_3200.localizedPriceString,
			metadata_3200.localizedTitle,
			metadata_3200.localizedDescription);

		uimanager.SetupInAppProduct (InAppProducts.Gempack_8400,
			metadata_8400.localizedPriceString,
			metadata_8400.localizedTitle,
			metadata_8400.localizedDescription);

		uimanager.SetupInAppProduct (InAppProducts.Gempack_18000,
			metadata_18000.localizedPriceString,
			metadata_18000.localizedTitle,
			metadata_18000.localizedDescription);
	}

	/// <summary>
	/// After a failure the references stay null, so all later purchase and restore calls only log.
	/// </summary>
	public void OnInitializeFailed (InitializationFailureReason error)
	{
		// Purchasing set-up has not succeeded. Check error for reason. Consider sharing this reason with the user.
		DebugIt ("OnInitializeFailed InitializationFailureReason:" + error);
	}

	/// <summary>
	/// Ids are compared ordinally, and the gems granted equal the pack size in the id. For example,
	/// gempack_1500 grants 1500. Complete is returned for every id, including one that matches no
	/// pack, so gems must be granted before returning.
	/// </summary>
	public PurchaseProcessingResult ProcessPurchase (PurchaseEventArgs args)
	{
		// A gem pack has been purchased by this user.
		if (string.Equals (args.purchasedProduct.definition.id, PID_GEM_100, StringComparison.Ordinal)) {
			DebugIt (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			UnlockGems (100);
		}
		else if (string.Equals (args.purchasedProduct.definition.id, PID_GEM_600, StringComparison.Ordinal)) {
			DebugIt (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			UnlockGems (600);
		}
		else if (string.Equals (args.purchasedProduct.definition.id, PID_GEM_1500, StringComparison.Ordinal)) {
			DebugIt (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			UnlockGems (1500);
		}
		else if (string.Equals (args.purchasedProduct.definition.id, PID_GEM_3200, StringComparison.Ordinal)) {
			DebugIt (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			UnlockGems (3200);
		}
		else if (string.Equals (args.purchasedProduct.definition.id, PID_GEM_8400, StringComparison.Ordinal)) {
			DebugIt (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			UnlockGems (8400);
		}
		else if (string.Equals (args.purchasedProduct.definition.id, PID_GEM_18000, StringComparison.Ordinal)) {
			DebugIt (string.Format ("ProcessPurchase: PASS. Product: '{0}'", args.purchasedProduct.definition.id));

			UnlockGems (18000);
		}
		// Return a flag indicating whether this product has completely been received, or if the application needs 
		// to be reminded of this purchase at next app launch. Use PurchaseProcessingResult.Pending when still 
		// saving purchased products to the cloud, and when that save is delayed. 
		return PurchaseProcessingResult.Complete;
	}

	/// <summary>
	/// This logs the store-specific SKU, not the general product id.
	/// </summary>
	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
	{
		// A product purchase attempt did not succeed. Check failureReason for more detail. Consider sharing 
		// this reason with the user to guide their troubleshooting actions.
		DebugIt (string.Format ("OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", 
			product.definition.storeSpecificId, failureReason));
	}

	// 
	// --- Separate Methods
	//

	public void RestorePurchases ()
	{
		DebugIt ("RestorePurchases");

		RestorePurchasesLogic ();
	}

	/// <summary>
	/// One entry point per pack, and each passes its fixed product id to BuyProductID.
	/// </summary>
	public void PurchaseGempack_100 ()
	{
		DebugIt ("PurchaseGempack_100");

		BuyProductID (PID_GEM_100);
	}

	public void PurchaseGempack_600 ()
	{
		DebugIt ("PurchaseGempack_600");

		BuyProductID (PID_GEM_600);
	}

	public void PurchaseGempack_1500 ()
	{
		DebugIt ("PurchaseGempack_1500");

		BuyProductID (PID_GEM_1500);
	}

	public void PurchaseGempack_3200 ()
	{
		DebugIt ("PurchaseGempack_3200");

		BuyProductID (PID_GEM_3200);
	}

	public void PurchaseGempack_8400 ()
	{
		DebugIt ("PurchaseGempack_8400");

		BuyProductID (PID_GEM_8400);
	}

	public void PurchaseGempack_18000 ()
	{
		DebugIt ("PurchaseGempack_18000");

		BuyProductID (PID_GEM_18000);
	}

	/// <summary>
	/// Every purchase credit goes through Ui_Manager.UnlockGems.
	/// </summary>
	private void UnlockGems (int amount)
	{
		uimanager.UnlockGems (amount, true);
	}

	// Setup util function to ease debugging
	public static void DebugIt (string msg)
	{
		// Messages print only in the Editor, so device builds log nothing.
		if (Application.isEditor) {
			Debug.Log ("UIAP " + msg);
		}
	}
}
