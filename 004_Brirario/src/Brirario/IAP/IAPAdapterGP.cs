/*
 * Connects the game's purchase flow to Unity IAP on Google Play, with the game server handling
 * each store transaction at both ends. Init registers the PlatformData products with the store.
 * OnInitialized keeps the controller, builds the product list handed to OnProductsArrived, and
 * installs ValidateReceiptAndroid as the IAP manager's receipt check. A purchase first asks the
 * server for a transaction ID (cmd 4001) and only then opens the store dialog. ProcessPurchase
 * forwards the receipt to the server (cmd 1012), and only a server reply whose "valid" is "1"
 * grants the item and reports it finished (cmd 4002). The server transaction ID is kept in
 * PlayerPrefs between these steps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;
using System.Collections;

using Fabric.Crashlytics;

namespace Brirario.IAP
{
	public class IAPAdapterGP : IIAPAdapter, IStoreListener
	{	
		/// <summary>
		/// Set when store initialization fails because purchasing is unavailable, and cleared on
		/// success. While it is set, a purchase with no controller reports PurchasingUnavailable
		/// instead of Unknown.
		/// </summary>
		private bool notSignedIn = false;
		/// <summary>
		/// Assigned only in OnInitialized. It stays null when initialization fails, and then
		/// OnStartPurchaseSuccessful fails the purchase instead of opening the store.
		/// </summary>
		private IStoreController _m_Controller;
		/// <summary>
		/// Local receipt checker built in Init. Its result feeds only the analytics "valid" flag in
		/// ProcessPurchase, not the granting of content.
		/// </summary>
		private CrossPlatformValidator _validator;
		private bool _isInitiated;
        /// <summary>
        /// Remembered by Purchase so that a failed server request can still report which item
        /// failed.
        /// </summary>
        private eIAP lastIAP = eIAP.none;

        /// <summary>
        /// Keyed by the product's index in PlatformData.IAPs, cast to eIAP. It is replaced with a
        /// new dictionary on each successful store initialization.
        /// </summary>
        private Dictionary<eIAP,IAPProduct> products = new Dictionary<eIAP, IAPProduct>();
		public IAPAdapterGP() : base()
		{
		}

		#region API

		/// <summary>
		/// Returns at once on any call after the first.
		/// </summary>
		public override void Init()
		{
            if(IsInitiated())
            {
                return;
            } 


			_validator = new CrossPlatformValidator(GooglePlayTangle.Data (), AppleTangle.Data (), Application.identifier);


			var module = StandardPurchasingModule.Instance();
			// This setting affects only Unity's fake store, not a device store.
			module.useFakeStoreUIMode = FakeStoreUIMode.StandardUser;
			var builder = ConfigurationBuilder.Instance(module);
			
			// PlatformData.IAPs and PlatformData.Types are parallel arrays: the product at index i
			// has type Types[i], and an eIAP value is that index. Both arrays must keep the same
			// order and length.
			var types = PlatformData.Types;
			int indx = 0;
			foreach(string v in PlatformData.IAPs)
			{
				// The same string serves as the generic product id and as the Google Play
				// store-specific id.
				builder.AddProduct(v, types[indx], new IDs(){{PlatformData.IAPs[indx], "GooglePlay"}}); 
				indx++;
			}

			var packageName = Application.identifier;

			// Initialization is asynchronous; the result arrives later in OnInitialized or
			// OnInitializeFailed.
			UnityPurchasing.Initialize (this, builder);
			// The flag is set before the store answers, so after a failed initialization a second
			// Init call still returns early.
			_isInitiated = true;
		}

		/// <summary>
		/// First step of a purchase: asks the server (cmd 4001) to open a transaction for the item
		/// and the current bundle. The store dialog opens only once the server answers in
		/// OnStartPurchaseSuccessful.
		/// </summary>
		public override void Purchase(eIAP id)
		{
            lastIAP = id;

            // ServerCommunication is a shared singleton, so each request clears its parameters
            // before adding new ones.
            ServerCommunication.Instance.ClearParams();
            ServerCommunication.Instance.AddParams("cmd", "" + 4001);
            ServerCommunication.Instance.AddParams("userID", User.Me.ID.ToString());
            ServerCommunication.Instance.AddParams("iapID", ((int)id).ToString());
            ServerCommunication.Instance.AddParams("bundleID", CGame.LastBundleID.ToString());
            ServerCommunication.Instance.StartGameRequest(this.OnStartPurchaseSuccessful, this.OnStartPurchaseFailed, null, new object[0]);
        }

        /// <summary>
        /// Stored in PlayerPrefs so the server transaction ID is still there when the receipt check
        /// and the finish report send it. Reads "-1" when nothing has been stored.
        /// </summary>
        public string LastTransactionID
        {
            get
            {
                return PlayerPrefs.GetString("liaptrid","-1");
            }
            set
            {
                PlayerPrefs.SetString("liaptrid",value);
            }
        }

        private void OnStartPurchaseFailed(string error)
        {
            this.OnPurchaseFailed(lastIAP, PurchaseFailureReason.Unknown);
        }

        /// <summary>
        /// Expects msg.data to be a Hashtable with "transactionID" and "iapID". Any missing piece
        /// ends in OnPurchaseFailed with eIAP.none and an IAPFailed analytics event.
        /// </summary>
        private void OnStartPurchaseSuccessful(ResponseMsg msg)
        {
           
            if (msg.data != null)
            {
                // This is an explicit cast, so data of another type throws InvalidCastException
                // rather than reaching the else branches.
                Hashtable hashtable = (Hashtable)msg.data;
                if (hashtable != null)
                {
                    if (hashtable.ContainsKey((object)"transactionID") && hashtable[(object)"transactionID"] != null)
                    {
                        // The item comes from the server reply, not from lastIAP. int.Parse throws
                        // if "iapID" is absent or not numeric.
                        eIAP id = (eIAP)int.Parse(hashtable[(object)"iapID"].ToString());


                        // Stored before the store dialog opens so that the later receipt check and
                        // finish report send this ID.
                        LastTransactionID = hashtable[(object)"transactionID"].ToString();

                        if (this._m_Controller != null)
                        {
                            // Hands the product id to the store; the outcome comes back through
                            // ProcessPurchase or OnPurchaseFailed(Product, ...).
                            this._m_Controller.InitiatePurchase(PlatformData.IAPs[(int)id]);
                        }
                        else
                        {
                            this.OnPurchaseFailed(id, this.notSignedIn ? PurchaseFailureReason.PurchasingUnavailable : PurchaseFailureReason.Unknown);
                            var analyticsData2 = new Dictionary<string, object>();
                            analyticsData2.Add("Error", "PurchaseFailed_m_Controller is null");
                            PluginManager.analytics.TrackEvent(eEvent.IAPFailed, analyticsData2);

                        }
                    }
                    else
                    {
                        this.OnPurchaseFailed(eIAP.none, PurchaseFailureReason.Unknown);
                        var analyticsData2 = new Dictionary<string, object>();
                        analyticsData2.Add("Error", "PurchaseFailed_m_Controller is null");
                        PluginManager.analytics.TrackEvent(eEvent.IAPFailed, analyticsData2);

                    }
                }
                else
                {
                    this.OnPurchaseFailed(eIAP.none, PurchaseFailureReason.Unknown);
                    var analyticsData2 = new Dictionary<string, object>();
                    analyticsData2.Add("Error", "PurchaseFailed_m_Controller is null");
                    PluginManager.analytics.TrackEvent(eEvent.IAPFailed, analyticsData2);
                }
            }
            else
            {
                this.OnPurchaseFailed(eIAP.none, PurchaseFailureReason.Unknown);
                var analyticsData2 = new Dictionary<string, object>();
                analyticsData2.Add("Error", "PurchaseFailed_m_Controller is null");
                PluginManager.analytics.TrackEvent(eEvent.IAPFailed, analyticsData2);
            }
        }

        public override void Consume(eIAP id)
        {
        }

        public bool IsInitiated(){
			return _isInitiated;
		}

		public override bool IsAvailable()
		{
            // True once OnInitialized has loaded at least one purchasable product.
            return this.products != null && this.products.Count > 0;
        }

		public override void RestorePurchase()
		{
			
		}

		public override Dictionary<eIAP, IAPProduct> GetIAPs()
		{
			return products;
		}

		#region IStoreListener
		public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
		{
			_m_Controller = controller;

			// From here on, IAPManager's receipt check goes to ValidateReceiptAndroid, which
			// ProcessPurchase calls for each purchase.
			PluginManager.iap.ValidateReceiptMethod = new IAPManager.ValidateReceiptDelegate(this.ValidateReceiptAndroid);

            products = new Dictionary<eIAP, IAPProduct>();

            foreach (var product in controller.products.all)
            {
               
                // Products the store reports as unavailable are left out, so GetIAPs may hold
                // fewer entries than PlatformData.IAPs.
                if(product.availableToPurchase)
				{
					
					 int idIndex = -1;

					 var ids = PlatformData.IAPs;
					 var types = PlatformData.Types;

					 // Linear search for the product's index. When no id matches, the loop ends
					 // with idIndex equal to ids.Length.
					 for(idIndex=0; idIndex < ids.Length;idIndex++)
					 {
						if(product.definition.id == ids[idIndex]){
							break;
						}
					 }

					  var productIAP = new IAPProduct(product.metadata.localizedTitle, "", product.metadata.localizedPriceString);
					  // Dictionary.Add throws on a repeated key, so each available product has to
					  // map to its own index.
					  products.Add((eIAP)idIndex, productIAP);
				}
            }

			OnProductsArrived(products);
			
			_isInitiated = true;

            notSignedIn = false;
		}
		
		/// <summary>
		/// Called by Unity IAP for a completed store purchase. Content is not granted here: the
		/// receipt goes to the server, and the grant waits for
		/// OnReceiptValidationAndroidSuccessful.
		/// </summary>
		public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
		{
			int idIndex = -1;
 
			var ids = PlatformData.IAPs;
			
			// Same index search as in OnInitialized; an unknown id leaves idIndex at ids.Length.
			for(idIndex=0; idIndex < ids.Length; idIndex++)
			{
				if(e.purchasedProduct.definition.id == ids[idIndex]){
					break;
	 			}
   			}

			// The key is built from the eIAP value's ToString, so it matches the key written in
			// OnReceiptValidationAndroidSuccessful for the same item.
			var purchased = PlayerPrefs.GetInt("IAP_" + (eIAP)idIndex, 0) == 1;

			// An already owned non-consumable is acknowledged without another server check. The
			// length test keeps an unmatched index from reading past the end of Types.
			if (purchased && PlatformData.Types.Length > idIndex && PlatformData.Types[idIndex] == ProductType.NonConsumable)
			{
				return PurchaseProcessingResult.Complete;
			}

            //validate receipt attached to IAP

            if (PluginManager.iap.ValidateReceiptMethod != null)
            {



                // The Unity IAP receipt is JSON whose "Payload" is itself a JSON string holding
                // the Google Play "json" purchase data and its "signature". The first argument
                // passed on is the "json" field and the second is the "signature" field. A missing
                // key throws here, before any local validation.
                String jsonObj = e.purchasedProduct.receipt;
                Hashtable hashtable = (Hashtable)MiniJSON.JsonDecode(jsonObj);
                jsonObj = hashtable["Payload"].ToString();
                Hashtable decodedPayload = (Hashtable)MiniJSON.JsonDecode(jsonObj);
                string sig = decodedPayload["json"].ToString();
                string receipt = decodedPayload["signature"].ToString();

                PluginManager.iap.ValidateReceiptMethod.Invoke(sig,receipt,e.purchasedProduct, (eIAP)idIndex, CGame.LastBundleID);
            
            }




            // Result of the local validation, used only for the analytics event below.
            bool valid = true;

			var data = new Dictionary<string, object>();

			try
			{
				// Throws IAPSecurityException for a receipt that fails the check. Other exceptions
				// are sent to Crashlytics, and both paths mark the purchase invalid.
				var result = _validator.Validate(e.purchasedProduct.receipt);
				Debug.Log("IAP purchase is valid");




			}
			catch (IAPSecurityException ex)
			{
				Debug.Log("IAP - Invalid receipt, not unlocking content");
				valid = false;
			}
			catch(Exception ex)
			{
				Debug.Log("IAP " + ex.Message);
				Crashlytics.RecordCustomException("IAP Exception", ex.Message, ex.StackTrace);
				valid = false;
			}

			data.Add("valid", valid);

			if (valid)
			{
				Debug.Log("IAP price: " + e.purchasedProduct.metadata.localizedPrice.ToString());
				//AppsFlyer Revenue Tracking
				AppsFlyer.setCurrencyCode(e.purchasedProduct.metadata.isoCurrencyCode);
				data.Add(AFInAppEvents.CURRENCY, e.purchasedProduct.metadata.isoCurrencyCode);                            
				// The invariant culture keeps the decimal point fixed, so a price of 4.99 is sent
				// as "4.99" and not "4,99" on a comma locale.
				data.Add(AFInAppEvents.REVENUE, e.purchasedProduct.metadata.localizedPrice.ToString(System.Globalization.CultureInfo.InvariantCulture));
				data.Add(AFInAppEvents.QUANTITY, "1");
				data.Add("transactionID", e.purchasedProduct.transactionID);
				
				if(Facebook.Unity.FB.IsInitialized){
					Facebook.Unity.FB.LogPurchase(
					    (float)e.purchasedProduct.metadata.localizedPrice, 
					    e.purchasedProduct.metadata.isoCurrencyCode, 
					    null);
				}
			}

			if (PluginManager.analytics != null)
			{
				PluginManager.analytics.TrackEvent(eEvent.ValidPurchase, data);
			}

			// Always Complete, so Unity IAP closes the transaction whatever the server check
			// answers later.
			return PurchaseProcessingResult.Complete;
		}
		
		/// <summary>
		/// Store-side failure callback. It maps the product to its index the same way as
		/// ProcessPurchase and reports through the OnPurchaseFailed(eIAP, ...) overload.
		/// </summary>
		public void OnPurchaseFailed(Product item, PurchaseFailureReason r)
		{
	    	int idIndex = -1;
 
			var ids = PlatformData.IAPs;
			
			for(idIndex=0; idIndex < ids.Length; idIndex++)
			{
				if(item.definition.id == ids[idIndex]){
					break;
	 			}
   			}

			this.OnPurchaseFailed((eIAP)idIndex, r);

			var analyticsData = new Dictionary<string, object>();
			analyticsData.Add("Error", "PurchaseFailed" + r.ToString());
			PluginManager.analytics.TrackEvent(eEvent.IAPFailed, analyticsData);
			Crashlytics.Log(r.ToString());
		}
		
		/// <summary>
		/// Logs the reason, sets notSignedIn for PurchasingUnavailable and reports InitFailed to
		/// analytics. The controller stays null, so later purchases fail in
		/// OnStartPurchaseSuccessful.
		/// </summary>
		public void OnInitializeFailed(InitializationFailureReason error)
		{
			Debug.LogError("IAP failed to initialize!");
			
			switch (error)
			{
			case InitializationFailureReason.AppNotKnown:
				Debug.LogError("Is your App correctly uploaded on the relevant publisher console?");
				break;
			case InitializationFailureReason.PurchasingUnavailable:
				// Ask the user if billing is disabled in device settings.
                notSignedIn = true;
				Debug.Log("Billing disabled!");
				break;
			case InitializationFailureReason.NoProductsAvailable:
				// Developer configuration error; check product metadata.
				Debug.Log("No products available for purchase!");
				break;
			} 

			var analyticsData = new Dictionary<string, object>();
			analyticsData.Add("Error", "InitFailed" + error.ToString());
			
			Crashlytics.Log(error.ToString());

			PluginManager.analytics.TrackEvent(eEvent.IAPFailed, analyticsData);

		}
		
		#endregion

		#region IAP Callbacks


        /// <summary>
        /// Tells the server (cmd 4002) that the stored transaction is finished; both replies are
        /// ignored.
        /// </summary>
        public void SendFinishedPurchase()
        {
                ServerCommunication.Instance.ClearParams();
                ServerCommunication.Instance.AddParams("cmd", "" + 4002);
                ServerCommunication.Instance.AddParams("transactionID", LastTransactionID);
                ServerCommunication.Instance.StartGameRequest(this.OnSendFinishedPurchaseSuccessful, this.OnSendFinishedPurchaseFailed, null, new object[0]);
            
        }

        private void OnSendFinishedPurchaseFailed(string error)
        {}
		
		private void OnSendFinishedPurchaseSuccessful(ResponseMsg msg)
		{
		}

        /// <summary>
        /// Sends the receipt to the server (cmd 1012) with the stored transaction ID, the store's
        /// transaction ID, price, currency, and session and device details. The answer arrives in
        /// OnReceiptValidationAndroidSuccessful or OnReceiptValidationAndroidFailed.
        /// </summary>
        public void ValidateReceiptAndroid(string receipt, string signature, UnityEngine.Purchasing.Product product, eIAP iap, int bundleID, string rec2 = null)
        {
            ServerCommunication.Instance.ClearParams();
            ServerCommunication.Instance.AddParams("cmd", String.Empty + 1012);
            ServerCommunication.Instance.AddParams("receipt", receipt);
            ServerCommunication.Instance.AddParams("signature", signature);
            ServerCommunication.Instance.AddParams("iap", String.Empty + ((int)iap));
            ServerCommunication.Instance.AddParams("transactionID", LastTransactionID + "");
            ServerCommunication.Instance.AddParams("eventID", 1010.ToString());
            ServerCommunication.Instance.AddParams("userID", User.Me.ID.ToString());
            ServerCommunication.Instance.AddParams("deviceType", SystemInfo.deviceModel + "");
            ServerCommunication.Instance.AddParams("dateTime", ServerCommunication.Instance.GetServerTime() + "");
            ServerCommunication.Instance.AddParams("sessionID", CGame.SessionID + "");
            ServerCommunication.Instance.AddParams("systemLanguage", Application.systemLanguage + "");
            ServerCommunication.Instance.AddParams("gameLanguage", Localization.Instance.CurrentLanguageId + "");
            ServerCommunication.Instance.AddParams("gameVersion", Application.version + "");
            ServerCommunication.Instance.AddParams("balanceVersion", User.LastBalanceVersion + "");
            ServerCommunication.Instance.AddParams("platform", SystemInfo.operatingSystem + "");
            ServerCommunication.Instance.AddParams("isPayer", User.Me.HasIAP_Any.ToString());
            ServerCommunication.Instance.AddParams("iapID", product.definition.storeSpecificId + "");
            ServerCommunication.Instance.AddParams("iapBundleID", bundleID + "");
            ServerCommunication.Instance.AddParams("storeTransactionID", product.transactionID + "");
            
            ServerCommunication.Instance.AddParams("iapISO", product.metadata.isoCurrencyCode + "");
            ServerCommunication.Instance.AddParams("iapLocPrice", "" + product.metadata.localizedPrice);
            

            ServerCommunication.Instance.StartGameRequest(this.OnReceiptValidationAndroidSuccessful, this.OnReceiptValidationAndroidFailed, null, new object[0]);
        }
        private void OnReceiptValidationAndroidFailed(string error)
        {
            Debug.Log("VALIDATION ERROR: " + error);

			if(PluginManager.iap.OnReceiptValidationFailed != null)
			{
				PluginManager.iap.OnReceiptValidationFailed();
			}
        }
        /// <summary>
        /// Grants the item only when the reply's "valid" reads "1", taking the item index and
        /// bundle from the server's "iap" and "bundleID" fields. Every other outcome logs a
        /// numbered code and calls OnReceiptValidationFailed if one is set.
        /// </summary>
        private void OnReceiptValidationAndroidSuccessful(ResponseMsg msg)
        {
            if (msg.data != null)
            {
                Hashtable hashtable = (Hashtable)msg.data;
                if (hashtable != null)
                {
                    if (hashtable["valid"] != null)
                    {
                        if (hashtable["valid"].ToString() == "1")
                        {
                            int idIndex = int.Parse(hashtable["iap"].ToString());
                            int bundleID = int.Parse(hashtable["bundleID"].ToString());


                            OnPurchaseSuccess((eIAP)idIndex,bundleID);
                            // The finish report runs right after the grant and uses the ID held in
                            // LastTransactionID.
                            SendFinishedPurchase();

                            // Records non-consumables so that ProcessPurchase can acknowledge
                            // repeats without another server check. idIndex indexes Types directly
                            // here, so a value outside its range throws.
                            if (PlatformData.Types[idIndex] == UnityEngine.Purchasing.ProductType.NonConsumable)
                            {
                                UnityEngine.PlayerPrefs.SetInt("IAP_" + (eIAP)idIndex, 1);
                            }
                        }
                        else
                        {
							
                            // The number tells which check failed: 3 means "valid" was not "1", 4
                            // means no "valid" entry, 5 means a null table and 6 means no data.
                            Debug.Log("VALIDATION ERROR: " + 3);

							if(PluginManager.iap.OnReceiptValidationFailed != null)
							{
								PluginManager.iap.OnReceiptValidationFailed();
							}
                        }
                    }
                    else
                    {
                        Debug.Log("VALIDATION ERROR: " + 4);

						if(PluginManager.iap.OnReceiptValidationFailed != null)
						{
							PluginManager.iap.OnReceiptValidationFailed();
						}
                    }
                }
                else
                {
                    Debug.Log("VALIDATION ERROR: " + 5);

					if(PluginManager.iap.OnReceiptValidationFailed != null)
					{
						PluginManager.iap.OnReceiptValidationFailed();
					}
                }
            }
            else
            {
                Debug.Log("VALIDATION ERROR: " + 6);

				if(PluginManager.iap.OnReceiptValidationFailed != null)
				{
					PluginManager.iap.OnReceiptValidationFailed();
				}
            }


        }
		
		#endregion
		#endregion
	}
}
