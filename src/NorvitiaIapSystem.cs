/*
 * Drives in-app purchases through Unity IAP as a lazily created singleton that is its own
 * IStoreListener. Setup registers the two non-consumable packs and starts asynchronous
 * initialization; OnInitialized stores the controller and Apple extension, and only after that do
 * BuyItem, RestoreItems, GetItemPrice and IsItemPurchased reach the store. Purchase results arrive
 * in ProcessPurchase or OnPurchaseFailed, which may validate the receipt and then notify the
 * upgrade menu through PurchaseSuccessful and FinishPurchase. The flags customerRequestedPurchase
 * and customerRequestedRestore tell these callbacks whether the player started the action, which
 * decides whether dialogs appear and whether a success is reported as a restore.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using Norvitia;

public class NorvitiaIapSystem : IStoreListener
{
	private static NorvitiaIapSystem s_Instance = null;

	public static NorvitiaIapSystem Instance {
		get {
			if (s_Instance == null) {
				s_Instance = new NorvitiaIapSystem ();
			}
			return s_Instance;
		}
	}
	
	/// <summary>
	/// Store-independent product IDs; Setup maps each to a Mac App Store ID, and the lookup helpers
	/// compare against them case-insensitively.
	/// </summary>
	public const string ITEM_PACK1				= "wordsearchepic.pack1";
	public const string ITEM_PACK2				= "wordsearchepic.pack2";

	IStoreController 		controller;
	IAppleExtensions    	appleExtensions;
	/// <summary>
	/// Set only in OnInitialized; while false, controller and appleExtensions are null and each
	/// store method takes its error path or returns an empty or false result.
	/// </summary>
	bool 					isInitialized = false;
	/// <summary>
	/// Keeps its default unless OnInitializeFailed runs; BuyItem and RestoreItems append a billing
	/// hint only for PurchasingUnavailable.
	/// </summary>
	InitializationFailureReason initFailedReason;
	/// <summary>
	/// Created in Setup only when HasPlatformValidator is true; ProcessPurchase skips validation
	/// while it is null.
	/// </summary>
	CrossPlatformValidator 	validator;
	
	public bool				customerRequestedRestore = false;
	public bool				customerRequestedPurchase = false;
	/// <summary>
	/// Cleared before a restore and set by ProcessPurchase, so the restore callback can choose
	/// between the "restore complete" and "restore none" texts.
	/// </summary>
	public bool 			didUnlockPurchase = false;

	public void Setup( NorvitiaPlatform platform)
	{
		// An exception anywhere in configuration is caught and dropped, leaving isInitialized
		// false so later calls take their not-initialized paths.
		try {
			// standalone windows and mac do not have access to the iap store
			if( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.PC ||
			   NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Web) {
				
				return;
			}

			if( !isInitialized) {
				// setup the iap store and tell it what products we have
				var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

				builder.AddProduct( ITEM_PACK1, ProductType.NonConsumable, new IDs() {
										{ "wordsearchepic.mac.pack1", MacAppStore.Name },
				});
				builder.AddProduct( ITEM_PACK2, ProductType.NonConsumable, new IDs() {
					{ "wordsearchepic.mac.pack2", MacAppStore.Name },
				});

				if( HasPlatformValidator()) {
					// Ties receipt validation to this app's bundle identifier.
					validator = new CrossPlatformValidator(GooglePlayTangle.Data(), AppleTangle.Data(), Application.bundleIdentifier);
				}

				// Initialization is asynchronous: the outcome arrives later in OnInitialized or
				// OnInitializeFailed on this object.
				UnityPurchasing.Initialize(this,builder);
			}
		}
		catch( System.Exception) {
		}
	}

	public bool HasPlatformValidator()
	{
		// Amazon is the only platform type without a validator; ProcessPurchase checks this again,
		// so Amazon purchases unlock without validation.
		if( NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.Amazon) {
			return false;
		}
		return true;
	}
	public void BuyItem( string id)
	{
		if(isInitialized) {
			StandaloneChecks();

			// Set before InitiatePurchase so ProcessPurchase and OnPurchaseFailed, which run
			// afterwards, know the player started this purchase.
			customerRequestedPurchase = true;
			controller.InitiatePurchase(id);
		}
		else {
			// Store not ready: FinishPurchase resets the menu first, then an OK dialog shows the
			// localized failure text plus the hint when needed.
			string additionalInfo = string.Empty;
			if( initFailedReason == InitializationFailureReason.PurchasingUnavailable) {
				additionalInfo = " Check that your App Store account is working, your payment/billing is correct, and that purchases are not disabled in Settings.";
			}
			FinishPurchase();
			Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
			                                      Globals.textManager.GetText( "purchase failed") + additionalInfo, 
			                                      Globals.textManager.GetText( "OK"),string.Empty,ClosedMessageBox);
		}	
	}

	public void RestoreItems()
	{
		// Restore needs appleExtensions.RestoreTransactions, so it runs only on iOS and
		// MacAppStore after initialization; otherwise the error branch runs.
		if( isInitialized && 
		   	(NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.iOS ||
		    	NorvitiaPlatform.platformType == NorvitiaPlatform.PlatformType.MacAppStore)) {

			StandaloneChecks();

			// Cleared so the result message reflects only purchases that ProcessPurchase replays
			// during this restore.
			didUnlockPurchase = false;
			customerRequestedRestore = true;

			appleExtensions.RestoreTransactions( (bool result) => {
                if( result)
                {
                    Debug.Log("Apple: Transactions restored.");
					// Rechecks receipts for both packs; if either has one and savegame.xeno is
					// false, the menu is told of a success as a restore.
					UpdatePurchasedItems();
					
					// Example: if ProcessPurchase ran for a pack during the restore,
					// didUnlockPurchase is true and "restore complete" is shown; otherwise
					// "restore none".
					if( customerRequestedRestore) {
						Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
						                                      Globals.textManager.GetText( didUnlockPurchase ? "restore complete" : "restore none"), 
						                                      Globals.textManager.GetText( "OK"),string.Empty,ClosedMessageBox);
					}

					customerRequestedRestore = false;
					FinishPurchase();

					// After a successful restore the upgrade menu, if present, is closed through
					// its back button handler.
					if( Globals.menuUpgrade != null) {
						Globals.menuUpgrade.OnBackButtonPressed();

					}
                }
                else
                {
					Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
					                                      Globals.textManager.GetText( "restore failed"), 
					                                      Globals.textManager.GetText( "OK"),string.Empty,ClosedMessageBox);
					customerRequestedRestore = false;
					FinishPurchase();
				}
			});			
		}
		else {
			string additionalInfo = string.Empty;
			if( initFailedReason == InitializationFailureReason.PurchasingUnavailable) {
				additionalInfo = " Check that your App Store account is working, your payment/billing is correct, and that purchases are not disabled in Settings.";
			}
			FinishPurchase();
			Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
			                                      Globals.textManager.GetText( "restore failed") + additionalInfo, 
			                                      Globals.textManager.GetText( "OK"),string.Empty,ClosedMessageBox);
		}	
	}

	void StandaloneChecks()
	{
	}
	
	public void ClosedMessageBox( MessageBoxBehaviour.MSGBOX_RESULT result)
	{
	}

	/// <summary>
	/// Returns the price text of the first product whose ID matches case-insensitively and that has
	/// a non-empty localized price, or an empty string when none matches or the store is not ready.
	/// </summary>
	public string GetItemPrice( string id)
	{
		if(isInitialized) {
			Product product = controller.products.all.FirstOrDefault( p => p != null && 
			                                                              p.definition.id.ToLower().CompareTo( id.ToLower())==0 &&
			                                                              !string.IsNullOrEmpty(p.metadata.localizedPriceString));
			if( product != null) {
				// REMOVE ",00"
				return product.metadata.localizedPriceString.Replace(",00",string.Empty).Replace(".00",string.Empty);
			}
		}	
		return string.Empty;
	}
	
	public void UpdatePurchasedItems()
	{
		// Skipped once savegame.xeno is set; runs after initialization and after a successful
		// restore.
		if( !Globals.savegame.xeno) {
			// secondary check of product
			if( IsItemPurchased( ITEM_PACK1) || IsItemPurchased( ITEM_PACK2)) {
				PurchaseSuccessful( true);
			}
		}
	}
	
	
	/// <summary>
	/// A matching product with a receipt counts as purchased; IDs compare case-insensitively, and
	/// the result is false before initialization.
	/// </summary>
	public bool IsItemPurchased( string id)
	{
		if(isInitialized) {
			Product product = controller.products.all.FirstOrDefault( p => p != null && 
			                                                               p.definition.id.ToLower().CompareTo( id.ToLower())==0 &&
			                                                               p.hasReceipt );
			return product != null;
		}
		
		return false;
	}
	
	/// <summary>
	/// Shared end of every purchase and restore path: clearing the flag makes later store callbacks
	/// count as not player-started.
	/// </summary>
	void FinishPurchase()
	{
		customerRequestedPurchase = false;
		if( Globals.menuUpgrade != null) {
			Globals.menuUpgrade.FinishThePurchase();
		}
		
	}
	void PurchaseSuccessful(bool restoring)
	{
		// The menu hears of the success before FinishPurchase tells it the purchase has finished.
		if( Globals.menuUpgrade != null) {
			Globals.menuUpgrade.PurchaseWasSuccessful( restoring);
		}
		
		FinishPurchase();
	}
	
	/// <summary>
	/// Controller and isInitialized are set before UpdatePurchasedItems, since IsItemPurchased
	/// needs both to find receipts.
	/// </summary>
	public void OnInitialized(IStoreController controller, IExtensionProvider extensions) {
		this.controller = controller;
		isInitialized = true;
		appleExtensions = extensions.GetExtension<IAppleExtensions>();

		appleExtensions.RegisterPurchaseDeferredListener( OnDeferred);

		UpdatePurchasedItems();
	}
	
	/// <summary>
	/// Only records the reason; isInitialized stays false, so BuyItem and RestoreItems show failure
	/// dialogs that check this reason.
	/// </summary>
	public void OnInitializeFailed(InitializationFailureReason error) {
		initFailedReason = error;
	}
	
	public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e) {
		
		// Captured first because FinishPurchase clears the flag. False means the store delivered a
		// purchase without a BuyItem call, as when restored transactions are replayed, and the
		// menu then treats it as a restore.
		bool yourPurchase = customerRequestedPurchase;
		
		Debug.Log( "Purchase OK: " + e.purchasedProduct.definition.id);
		
		if( validator != null && HasPlatformValidator()) {
			// Validation runs only with a validator, off Amazon, and on Android, iPhone or macOS
			// players; any other case falls through and unlocks directly.
			if( Application.platform == RuntimePlatform.Android ||
			   Application.platform == RuntimePlatform.IPhonePlayer ||
			   Application.platform == RuntimePlatform.OSXPlayer) {
				
				try {
					// On Google Play, result will have a single product Id.
					// On Apple stores, receipts contain multiple products.
					var result = validator.Validate(e.purchasedProduct.receipt);
					
					// For informational purposes we loop through the products in the receipt
					Debug.Log("Receipt is valid. Contents:");
					// Only logs each receipt's fields; nothing in the loop affects whether the
					// item unlocks.
					foreach (IPurchaseReceipt productReceipt in result) {
						Debug.Log(productReceipt.productID);
						Debug.Log(productReceipt.purchaseDate);
						Debug.Log(productReceipt.transactionID);
						
		            	GooglePlayReceipt google = productReceipt as GooglePlayReceipt;
						if (null != google) {
							Debug.Log(google.purchaseState);
							Debug.Log(google.purchaseToken);
						}
						
		            	AppleInAppPurchaseReceipt apple = productReceipt as AppleInAppPurchaseReceipt;
		           		if (null != apple) {
							Debug.Log(apple.originalTransactionIdentifier);
							Debug.Log(apple.cancellationDate);
							Debug.Log(apple.quantity);
						}
					}
				}
				catch (IAPSecurityException) {
					// Both failure branches show the dialog only for a player-started purchase,
					// then return Complete without unlocking.
					if( yourPurchase) {
						Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
							                                  "Invalid purchase. Unable to verify purchase.", 
							                                  Globals.textManager.GetText( "OK"),
							                                  string.Empty,ClosedMessageBox);
					}
					FinishPurchase();
					
					Debug.Log("Invalid receipt, not unlocking content");
					return PurchaseProcessingResult.Complete;
				}
				catch (Exception ex) {
					if( yourPurchase) {
						Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
							                                  "Invalid purchase. Unable to verify purchase.", 
							                                  Globals.textManager.GetText( "OK"),
							                                  string.Empty,ClosedMessageBox);
					}
					FinishPurchase();
					
					Debug.Log("Unexpected exception " + ex);
					return PurchaseProcessingResult.Complete;
				}
			}
		}
		
		// item is now unlocked
		didUnlockPurchase = true;
		// Example: a BuyItem purchase has yourPurchase true and reaches the menu with restoring
		// false; a replayed purchase arrives with restoring true.
		PurchaseSuccessful( !yourPurchase);
		
		return PurchaseProcessingResult.Complete;
	}
	
	public void OnPurchaseFailed( Product i, PurchaseFailureReason p) {
		// A cancellation only resets state and shows no dialog.
		if( p == PurchaseFailureReason.UserCancelled) {
			Debug.Log( "Purchase cancelled: " + i.definition.id);
			FinishPurchase();
			return;
		}
		Debug.Log( "Purchase failed: " + i.definition.id + ", " + p);
		
		// Other failures show a dialog with the reason's enum name appended, but only for a
		// player-started purchase; state is reset either way.
		if( customerRequestedPurchase) {
			string additionalInfo = " " + p.ToString();
			
			Globals.messageBoxBehavior.Show( MessageBoxBehaviour.MSGBOX_TYPE.OK, 
			                                      Globals.textManager.GetText( "PURCHASE FAILED") + additionalInfo, 
			                                      Globals.textManager.GetText( "OK"),string.Empty,ClosedMessageBox);
		}
		
		FinishPurchase();
	}

	/// <summary>
	/// Registered in OnInitialized; a deferred purchase is only logged, and the menu keeps its
	/// state until ProcessPurchase or OnPurchaseFailed follows.
	/// </summary>
	private void OnDeferred( Product item)
	{
		Debug.Log( "Purchase deferred: " + item.definition.id);
	}
	
}
