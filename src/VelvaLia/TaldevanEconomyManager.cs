using UnityEngine;
using UnityEngine.Analytics;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System;
using System.Collections;
using System.Collections.Generic;

namespace VelvaLia
{

// https://unity3d.com/learn/tutorials/topics/analytics/unity-iap
// http://docs.unity3d.com/Manual/UnityIAP.html
// https://unity3d.com/learn/tutorials/topics/analytics/tracking-transactions?playlist=17141
public class TaldevanEconomyManager : MonoBehaviour, IStoreListener
{
	#region Store/Product Initialization
	
	// A reference to the Unity Purchasing system.
	protected static IStoreController s_storeController;
	
	// A reference to the platform-specific extension interface.
	protected static IExtensionProvider s_storeExtensions;

	// Whether a "restore purchases" UI processing transaction is in progress.
	protected bool m_restoringPurchases;
	
	/// <summary>
	/// Retries PreInitialize once per frame until OnInitialized has set both store references.
	/// OnInitializeFailed sets neither, so a failure keeps this loop retrying.
	/// </summary>
	protected virtual IEnumerator Start()
	{
		while (!this.IsInitialized())
		{
			PreInitialize();
			yield return null;
		}
	}
	
	protected void PreInitialize()
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager PreInitialize");
		
		// Products are added by overriding Initialize and adding to the builder before calling the
		// base version.
		StandardPurchasingModule purchasingModule = StandardPurchasingModule.Instance();
		ConfigurationBuilder builder = ConfigurationBuilder.Instance(purchasingModule);
		Initialize(builder);
	}
		
	// Forwards to Unity IAP.
	protected virtual void Initialize(ConfigurationBuilder builder)
	{
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager Initialize: Builder added {0} products.", builder.products.Count));
			foreach (ProductDefinition product in builder.products)
				UnityEngine.Debug.Log(product.id);
		}
		// Asynchronous. The outcome arrives through OnInitialized or OnInitializeFailed.
		UnityPurchasing.Initialize (this, builder);		// initiate the asynchronous purchasing initialization process
	}
	
	// Called by UnityPurchasing's AsyncInitializer upon successful initialization (OnInitialized callback).
	public void OnInitialized (IStoreController controller, IExtensionProvider extensions)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager OnInitialized: PASS");
		
		// store our references
		s_storeController = controller;
		if (UnityEngine.Debug.isDebugBuild)
		{
			UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager OnInitialized: Received {0} products.", s_storeController.products.all.Length));
			foreach (Product product in s_storeController.products.all)
				UnityEngine.Debug.Log(product.definition.id);
		}
		// IsInitialized needs both statics, so it only turns true once this line runs. The statics
		// are shared by every instance.
		s_storeExtensions = extensions;
	}
	
	public void OnInitializeFailed(InitializationFailureReason error)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager OnInitializeFailed InitializationFailureReason: " + error);
	}
	
	// Is our store/product system initialized?
	protected bool IsInitialized ()
	{
		//  Only say we are initialized if both the Purchasing references are set.
		return s_storeController != null && s_storeExtensions != null;
	}
	#endregion
	
	// These must be called manually since they apply to all products.

	// Restore purchases previously made by this customer. Some platforms automatically restore purchases, like Google.
	// https://unity3d.com/learn/tutorials/modules/purchasing/restoring-purchases
	public void RestorePurchases ()
	{
		// Needs both store references. Past that, only iPhone and macOS players do anything here.
		if (s_storeController == null || s_storeExtensions == null)
		{
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("TaldevanEconomyManager RestorePurchases: FAIL. Not initialized.");
			return;
		}
		
		// Fetch the Apple store-specific subsystem.
		if (Application.platform == RuntimePlatform.IPhonePlayer || Application.platform == RuntimePlatform.OSXPlayer)
		{
			if(UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("TaldevanEconomyManager RestorePurchases started ...");
			 
			// Set before the request and cleared in its callback. Restored items arrive separately
			// through ProcessPurchase.
			m_restoringPurchases = true;		// Begin the asynchronous process of restoring purchases.
			var apple = s_storeExtensions.GetExtension<IAppleExtensions>();
			apple.RestoreTransactions((result) => {
				// The first phase of restoration. If no more responses are received on ProcessPurchase then
				// no purchases are available to be restored.
				if (UnityEngine.Debug.isDebugBuild)
					UnityEngine.Debug.Log("TaldevanEconomyManager RestorePurchases continuing: " + result + ". If no further messages, no purchases available to restore.");
				m_restoringPurchases = false;
			});
		}
	}
	
	// Returns the product if productID is in the store, null otherwise.
	protected Product GetProduct(string productID)
	{
		// The failure log below runs only when the store is not initialized.
		if (IsInitialized())
			return s_storeController.products.WithID(productID);
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager GetProduct: FAIL. ProductID '{0}' not found.", productID));
		return null;
	}

	// This can be called at any time, especially after OnInitialized fires.
	protected bool IsProductAvailableToPurchase(string productID)
	{
		Product product = this.GetProduct(productID);
		return (product != null && product.availableToPurchase);
	}

	// This can be called at any time, especially after OnInitialized fires.
	protected bool IsProductOwned(string productID)
	{
		Product product = this.GetProduct(productID);
		if (product != null)
		{
			// Consumables always answer false. Ownership is read from the receipt only for other
			// product types.
			if (product.definition.type == ProductType.Consumable)
			{
				if (UnityEngine.Debug.isDebugBuild)
					UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager IsProductOwned: FAIL. ProductID '{0}' is consumable.", productID));
				return false;
			}
			return product.hasReceipt;
		}
		return false;
	}

	// This can be called at any time, especially after OnInitialized fires.
	protected string GetProductPrice(string productID)
	{
		Product product = this.GetProduct(productID);
		if (product != null && product.availableToPurchase)
			return product.metadata.localizedPriceString;
		// An empty string means the product is unknown, unavailable or the store is not ready.
		return string.Empty;
	}

	protected bool PurchaseProduct(string productID)
	{
		try{
			if (IsInitialized())
			{
				Product product =s_storeController.products.WithID(productID);
				if (product != null && product.availableToPurchase)
				{
					if (UnityEngine.Debug.isDebugBuild)
						UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager PurchaseProduct: Purchasing product asychronously: '{0}'", product.definition.id));
					// The processing UI shown here is hidden again in ProcessPurchase,
					// OnPurchaseFailed or the catch below.
					ShowProcessingUI();
					s_storeController.InitiatePurchase(product);
					// The transaction is recorded when the purchase is started, before the store
					// confirms it.
					UnityEngine.Analytics.Analytics.Transaction(product.definition.id, product.metadata.localizedPrice, product.metadata.isoCurrencyCode, GooglePlayTangle.Data().ToString(), null);
					// True only means the purchase was started. The outcome arrives later through
					// the store callbacks.
					return true;
				}
				if (UnityEngine.Debug.isDebugBuild)
					UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager PurchaseProduct({0}): FAIL. Not purchasing product, either is not found or is not available for purchase", productID));
				ShowErrorUI("Product not found.");
			}
			else
			{
				if (UnityEngine.Debug.isDebugBuild)
					UnityEngine.Debug.Log("TaldevanEconomyManager PurchaseProduct: FAIL. Not initialized.");
				ShowErrorUI("IAP not ready.");
			}
		}
		catch(Exception e) {
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("TaldevanEconomyManager PurchaseProduct: FAIL. Exception during purchase. " + e);
			// Hides the UI in case the exception came after ShowProcessingUI.
			HideProcessingUI();
			ShowErrorUI(e.Message);
		}
		return false;
	}

	// Apple/Google receipts are checked locally.
	// https://unity3d.com/learn/tutorials/modules/purchasing/validation
	// https://unity3d.com/learn/tutorials/projects/gamejam/implementing-code-local-receipt-validation?playlist=30341
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
	{
		// Runs for new and restored purchases alike, so the processing UI is hidden in both cases.
		HideProcessingUI();

		#region Local Receipt Validation
		// Only an IAPSecurityException clears this flag. Other exceptions from Validate leave
		// ProcessPurchase.
		bool validPurchase = true; // Presume valid for platforms with no R.V.
		
		// https://unity3d.com/learn/tutorials/projects/gamejam/implementing-code-local-receipt-validation
		CrossPlatformValidator validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
		try {
			// On Google Play, result has a single product ID.
			// On Apple stores, receipts contain multiple products.
			var result = validator.Validate(args.purchasedProduct.receipt);
		}
		catch (IAPSecurityException) {
			if (UnityEngine.Debug.isDebugBuild)
				UnityEngine.Debug.Log("TaldevanEconomyManager PurchaseProcessingResult: Invalid receipt, not unlocking content");
			ShowErrorUI("Invalid purchase receipt.");
			validPurchase = false;
		}
		#endregion

		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager PurchaseProcessingResult: Valid: {0}. Product: '{1}'", validPurchase, args.purchasedProduct.definition.id));

		// The derived class receives the validity flag and decides what to unlock with it.
		ProcessPurchasedProduct (args.purchasedProduct, validPurchase);

		// Complete is returned whether or not the receipt validated, so the store will not deliver
		// this transaction again.
		return PurchaseProcessingResult.Complete;
	}
	
	// https://unity3d.com/learn/tutorials/modules/purchasing/error-handling
	public void OnPurchaseFailed (Product product, PurchaseFailureReason failureReason)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log(string.Format("TaldevanEconomyManager OnPurchaseFailed: FAIL. Product: '{0}', PurchaseFailureReason: {1}", product.definition.storeSpecificId, failureReason));
		HideProcessingUI();
		// The player sees the failure reason's enum name.
		ShowErrorUI(failureReason.ToString());
	}
	
	// Game devs should override this function with effects on game state based on the purchased product
	protected virtual void ProcessPurchasedProduct (Product purchasedProduct, bool success)
	{
		// The base versions of these four hooks only log. Game behaviour comes from overrides.
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager ProcessPurchasedProduct(): FAIL. Should be overridden by derived class.");
	}
	
	protected virtual void ShowProcessingUI()
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager ShowProcessingUI(): FAIL. Should be overridden by derived class.");
	}
	
	protected virtual void HideProcessingUI()
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager HideProcessingUI(): FAIL. Should be overridden by derived class.");
	}
	
	protected virtual void ShowErrorUI(string error)
	{
		if (UnityEngine.Debug.isDebugBuild)
			UnityEngine.Debug.Log("TaldevanEconomyManager ShowErrorUI(): FAIL. Should be overridden by derived class.");
	}
} // TaldevanEconomyManager class end

// NOTES
//	OnPurchaseFailed messages
//		PurchasingUnavailable, ProductUnavailable, UserCancelled (store hides), PaymentDeclined seem to be only valid ones to see
}
