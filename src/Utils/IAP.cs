/*
 * Sells gold packs through Unity Purchasing and credits them through the game server. Init
 * registers five consumable products and starts the store; OnInitialized keeps the controller and
 * fires onInitComplite. ProcessPurchase validates the receipt locally, saves the transaction to
 * PlayerPrefs and passes it to OnTransactionComplite. That method maps the product id to a gold
 * amount and asks the server to add it. Only a successful server response clears the saved
 * transaction, so CompliteAllPurchase can replay one that was not confirmed.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using MMO.Client.Unity.Operations;
using System.Collections.Generic;
using System;
using UnityEngine.Purchasing.Security;
using Fabric.Answers;
using MMO.Client.Unity;
using MMO.Common;
using MMO.Common.Operations;
using Reseption;
namespace Utils
{
    /// <summary>
    /// Passed from the store callback to the server call. signature holds the Google Play purchase
    /// token and orderId the transaction id.
    /// </summary>
    [Serializable]
    public class InAppTransaction
    {
        public bool success;
        public string productId;
        public string orderId;
        public string signature;

    }
    public class IAP : IStoreListener
    {
        /// <summary>
        /// Must be assigned before Init, since OnInitialized and OnInitializeFailed both call it
        /// without a null check.
        /// </summary>
        public Action<bool> onInitComplite;
        /// <summary>
        /// Optional. It is called with the server handler after gold has been credited.
        /// </summary>
        public Action<IOperationHandler> onOperationComplete;

        private IStoreController m_controller;  
        private IExtensionProvider m_extensions;


        /// <summary>
        /// Internal product ids. Each is also registered as its own Google Play id in Init and is
        /// matched in OnTransactionComplite.
        /// </summary>
        public readonly string GOLDS_PACK_ULTRA = "cube.ultrabox";
        public readonly string GOLDS_PACK_BIG = "cube.bigbox";
        public readonly string GOLDS_PACK_MEDIUM = "cube.mediumbox";
        public readonly string GOLDS_PACK_SMALL = "cube.smallbox";
        public readonly string STARTER_PACK = "starter_pack";

        static IAP s_instance;

        /// <summary>
        /// Created on first access. Init is not called here, so callers set onInitComplite and call
        /// Init themselves.
        /// </summary>
        public static IAP Instance
        {
            get
            {
                if (s_instance == null)
                {
                    s_instance = new IAP();
                }
                return s_instance;
            }
        }

        
        public bool Inited
        {
            get;
            private set;
        }

        public void Init()
        {
           // Each product below is consumable, so it can be bought again. Its Google Play id
           // equals the internal id.
           var builder =  ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            builder.AddProduct(GOLDS_PACK_ULTRA,
                ProductType.Consumable,
                new IDs()
                    {
                        { GOLDS_PACK_ULTRA, GooglePlay.Name }
                    });

            builder.AddProduct(GOLDS_PACK_BIG,
                ProductType.Consumable,
                new IDs()
                    {
                        { GOLDS_PACK_BIG, GooglePlay.Name }
                    });

            builder.AddProduct(GOLDS_PACK_MEDIUM,
                            ProductType.Consumable,
                            new IDs()
                                {
                        { GOLDS_PACK_MEDIUM, GooglePlay.Name }
                                });

            builder.AddProduct(GOLDS_PACK_SMALL,
                            ProductType.Consumable,
                            new IDs()
                                {
                        { GOLDS_PACK_SMALL, GooglePlay.Name }
                                });

            builder.AddProduct(STARTER_PACK,
               ProductType.Consumable,
               new IDs()
                   {
                        { STARTER_PACK, GooglePlay.Name },
                   });


           

            // Initialization is asynchronous. The store later calls OnInitialized or
            // OnInitializeFailed on this object.
            UnityPurchasing.Initialize(this, builder);
        }

        /// <summary>
        /// Only starts a purchase; the outcome arrives later through ProcessPurchase or
        /// OnPurchaseFailed. An unknown or unavailable product, or a call before initialization,
        /// only logs a message.
        /// </summary>
        public void TryBuy(string productId)
        {
            if (IsInitialized())
            {
                Product product = m_controller.products.WithID(productId);
                if (product != null && product.availableToPurchase)
                {
                    Debug.Log(string.Format("Purchasing product asychronously: '{0}'", product.definition.id));
                    m_controller.InitiatePurchase(product); 
                }
                else
                {
                    Debug.Log("BuyProductID: FAIL. Not purchasing product, either is not found or is not available for purchase");
                }
            }
            else
            {
                Debug.Log("BuyProductID FAIL. Not initialized.");
            }
        }

        /// <summary>
        /// True once OnInitialized has stored both store objects. Inited follows the same event but
        /// is also set to false on failure.
        /// </summary>
        public bool IsInitialized()
        {
           
            return m_controller != null && m_extensions != null;
        }

        public  void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            m_controller = controller;
            m_extensions = extensions;
            Inited = true;
            onInitComplite(true);
        }

        public  void OnInitializeFailed(InitializationFailureReason error)
        {
            Inited = false;
            onInitComplite(false);
        }

        /// <summary>
        /// A failed purchase saves nothing, so CompliteAllPurchase has nothing to replay for it.
        /// </summary>
        public  void OnPurchaseFailed(Product i, PurchaseFailureReason p)
        {
            
        }

        /// <summary>
        /// Linear search over the store's products that returns an empty string for an unknown id.
        /// It needs a completed Init, because m_controller is used directly.
        /// </summary>
        public string GetPrice(string productId)
        {
            foreach (var p in m_controller.products.all)
            {
                if (p.definition.id == productId)
                    return p.metadata.localizedPriceString;
            }
            return string.Empty;
        }

        /// <summary>
        /// Replays the single transaction that WriteTransaction saved, if the inapp flag is 1. Only
        /// RemoveTransaction clears the flag, after the server confirms, so calling this again
        /// before then resends the same order id.
        /// </summary>
        public void CompliteAllPurchase()
        {
            
            if (PlayerPrefs.GetInt("inapp",0) == 1)
            {
                InAppTransaction transaction = new InAppTransaction();
                transaction.success = true;
                transaction.productId = PlayerPrefs.GetString("transaction.productId", string.Empty);
                transaction.signature = PlayerPrefs.GetString("transaction.signature", string.Empty);
                transaction.orderId = PlayerPrefs.GetString("transaction.orderId", string.Empty);

                OnTransactionComplite(transaction);

            }
        }

        /// <summary>
        /// The store calls this for each completed purchase. The receipt is validated locally
        /// against the app's bundle identifier. A security exception grants no gold, but Complete
        /// is returned either way, so the store treats the purchase as finished.
        /// </summary>
        public  PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs e)
        {
            List<InAppTransaction> transactions = new List<InAppTransaction>();
            bool validPurchase = true; // Presume valid for platforms with no R.V.
            
            var validator = new CrossPlatformValidator(GooglePlayTangle.Data(),AppleTangle.Data(),Application.bundleIdentifier);
            try
            {
                IPurchaseReceipt[] results = validator.Validate(e.purchasedProduct.receipt);
                
                // For informational purposes, we list the receipt(s)
                foreach (IPurchaseReceipt purchase in results)
                {
                    Debug.Log(purchase.productID);
                    Debug.Log(purchase.purchaseDate);
                    Debug.Log(purchase.transactionID);
                    
                    // Each receipt is read as a Google Play receipt. Its purchase token becomes
                    // the signature and its transaction id the order id.
                    GooglePlayReceipt google = purchase as GooglePlayReceipt;
                    
                    InAppTransaction transaction = new InAppTransaction();
                    transaction.success = true;
                    transaction.productId = google.productID;
                    transaction.signature = google.purchaseToken;
                    transaction.orderId = google.transactionID;
                    
                    transactions.Add(transaction);
                    // Saving before the server call lets CompliteAllPurchase retry the credit if
                    // the call never succeeds. There is one slot, so each write overwrites the
                    // previous one.
                    WriteTransaction(transaction);
                    
                    
                }
            }
            catch (IAPSecurityException)
            {
                Debug.Log("Invalid receipt, not unlocking content");
                validPurchase = false;
            }

            if(!validPurchase) return PurchaseProcessingResult.Complete;
           

            // Reached only when validation did not throw. Each collected transaction is then sent
            // to the server.
            foreach (var transaction in transactions)
            {
                OnTransactionComplite(transaction);
            }
           
            return PurchaseProcessingResult.Complete;
        }

        void WriteTransaction(InAppTransaction transaction)
        {
            PlayerPrefs.SetInt("inapp",1);
            PlayerPrefs.SetString("transaction.productId", transaction.productId);
            PlayerPrefs.SetString("transaction.signature", transaction.signature);
            PlayerPrefs.SetString("transaction.orderId",   transaction.orderId);
            PlayerPrefs.Save();
        }

        /// <summary>
        /// Runs after a confirmed credit. It empties the saved slot and sets the impecxcc flag that
        /// IsVipUser reads; no shown code clears that flag again.
        /// </summary>
        void RemoveTransaction(InAppTransaction transaction)
        {
	        PlayerPrefs.SetInt("inapp", 0);
	        PlayerPrefs.SetString("transaction.productId", string.Empty);
	        PlayerPrefs.SetString("transaction.signature", string.Empty);
	        PlayerPrefs.SetString("transaction.orderId", string.Empty);
	        PlayerPrefs.SetInt("impecxcc", 1);
	        PlayerPrefs.Save();
        }

        public bool IsVipUser()
        {
	        return PlayerPrefs.GetInt("impecxcc", 0) == 1;
        }


        /// <summary>
        /// Picks the gold amount by product id; the ios-prefixed ids give the same amounts as the
        /// matching store ids. For example, cube.mediumbox gives 1200. An unmatched id leaves
        /// amount at 0, and that amount is still sent.
        /// </summary>
        public void OnTransactionComplite(InAppTransaction transaction)
        {
            if (transaction.success)
            {
                int amount = 0;
                if (transaction.productId == GOLDS_PACK_SMALL || transaction.productId == "ios.cube.smallbox")
                    amount = 500;

                if (transaction.productId == GOLDS_PACK_MEDIUM || transaction.productId == "ios.cube.mediumbox")
                     amount = 1200;

                if (transaction.productId == GOLDS_PACK_BIG || transaction.productId == "ios.cube.bigbox")
                     amount = 2500;

                if (transaction.productId == GOLDS_PACK_ULTRA)
                    amount = 10000;

                if (transaction.productId == STARTER_PACK)
                    amount = 777;

                // The amount, order id and purchase token go to the server. The callback runs when
                // the server answers.
                MMO.Client.Unity.Reseption.Rc.Instance.TryBuyMoney(amount, transaction.orderId, transaction.signature, (handler, retCod) =>
                    {
                        Cl2Sv_BuyGolds.Handler castHandler = handler as Cl2Sv_BuyGolds.Handler;
                        if (castHandler.Response.m_bSuccess)
                        {
                            // Cleared only on success, so a failed response leaves the transaction
                            // saved for CompliteAllPurchase.
                            RemoveTransaction(transaction);
                            if (onOperationComplete != null)
                                onOperationComplete(handler);
                            Dictionary<string, object> custom = new Dictionary<string, object>();

                            // Account fields are added on a best-effort basis. Any exception while
                            // reading them is swallowed, and the purchase is still logged with
                            // whatever was added.
                            try
                            {
                                custom.Add("userName", RcClient.Instance.Rc.UserName);
                                custom.Add("xp", RcClient.Instance.Rc.Xp);
                                custom.Add("createTime", RcClient.Instance.Rc.AccountCreateSecondsTime);
                            }
                            catch{ };

                            Product p = null;
                            // Looks up the store product to get the localized price and currency
                            // code that LogPurchase reports, along with its store-specific id.
                            foreach (var i in m_controller.products.all)
                            {
                                if (i.definition.id == transaction.productId)
                                {
                                    p = i;
                                    break;
                                }
                            }


                            Answers.LogPurchase(p.metadata.localizedPrice,
                                        p.metadata.isoCurrencyCode,
                                        transaction.success,
                                        p.definition.storeSpecificId,
                                        null,
                                        p.definition.storeSpecificId,
                                        custom);


                        }

                    }); 
            }
        }

    }

}
