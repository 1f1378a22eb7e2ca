using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Payments
{
    /// <summary>
    /// Keeps the payment menus, the thematic and personal promos and the slot paytable, and runs
    /// store purchases: a paid purchase is confirmed with the server, then the last payment is
    /// requested so the reply adds the coins.
    /// </summary>
    public class PaymentManager : MonoBehaviour
    {
        public static PaymentManager instance;

        const string STORE_KEY = "GOOGLE_PLAY_KEY_PLACEHOLDER";
        const string DEFAULT_MENU = "default";

        public PaymentMenu activeMenu;
        public PaymentPromo activePromo;
        public PersonalPaymentPromo personalPromo;
        public Dictionary<int, int[]> currentPaytable = new Dictionary<int, int[]>();
        public bool hasNewPromo;
        public bool hasNewPersonalPromo;

        public event Action menuChangedEvent;
        public event Action personalPromoChangedEvent;

        Dictionary<string, PaymentMenu> _menus = new Dictionary<string, PaymentMenu>();
        // Thematic promo -> its start time, which PaymentPromo keeps to itself.
        Dictionary<PaymentPromo, int> _promos = new Dictionary<PaymentPromo, int>();
        Dictionary<int, PersonalPaymentPromo> _offers;
        Dictionary<string, GoogleSkuInfo> _skus;
        HashSet<string> _askedSkus = new HashSet<string>();
        int _openedPromoId = -1;
        int _openedOfferId = -1;
        Action<bool> _purchaseDone;
        GooglePurchase _purchase;

        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
            GoogleIABManager.billingSupportedEvent += BillingSupported;
            GoogleIABManager.queryInventorySucceededEvent += InventoryReceived;
            GoogleIABManager.purchaseSucceededEvent += PurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent += PurchaseFailed;
        }

        void OnDestroy()
        {
            GoogleIABManager.billingSupportedEvent -= BillingSupported;
            GoogleIABManager.queryInventorySucceededEvent -= InventoryReceived;
            GoogleIABManager.purchaseSucceededEvent -= PurchaseSucceeded;
            GoogleIABManager.purchaseFailedEvent -= PurchaseFailed;
        }

        PaymentMenu GetMenu(string name)
        {
            if (!_menus.ContainsKey(name))
            {
                _menus.Add(name, new PaymentMenu(name));
            }
            return _menus[name];
        }

        /// <summary>
        /// Once the store has been asked about the menus, the products of a menu that it was never
        /// asked about are asked for first, and its reply links every menu.
        /// </summary>
        public void UpdatePaymentMenu(string name, ArrayList items)
        {
            PaymentMenu menu = GetMenu(name);
            menu.ReadFromHash(items);
            if (_askedSkus.Count == 0)
            {
                return;
            }
            List<string> unasked = new List<string>();
            foreach (string id in menu.GetProductIdentifiers())
            {
                if (_askedSkus.Add(id))
                {
                    unasked.Add(id);
                }
            }
            if (unasked.Count > 0)
            {
                GoogleIAB.queryInventory(unasked.ToArray());
            }
            else if (_skus != null)
            {
                menu.LinkWithGoogleStoreSKU(_skus);
            }
        }

        // An unknown name gets an empty menu, so activeMenu is never null once set.
        public void SetActivePaymentMenu(string name)
        {
            PaymentMenu menu = GetMenu(name);
            if (menu != activeMenu)
            {
                activeMenu = menu;
                DispatchMenuChanged();
            }
        }

        public void UpdateThematicPromos(ArrayList promos)
        {
            _promos.Clear();
            foreach (Hashtable promoData in promos)
            {
                PaymentPromo promo = new PaymentPromo();
                promo.ReadFromHash(promoData);
                _promos[promo] = Convert.ToInt32(promoData["date_from"]);
            }
            CheckCurrentPromos();
        }

        /// <summary>
        /// The first promo inside its time window becomes active and its price list (if the server
        /// sent it) the active menu; listeners hear only of a change of promo.
        /// </summary>
        public void CheckCurrentPromos()
        {
            PaymentPromo found = null;
            int now = MainScript.GetCurrentSeconds();
            foreach (KeyValuePair<PaymentPromo, int> promo in _promos)
            {
                if (now >= promo.Value && promo.Key.IsActive())
                {
                    found = promo.Key;
                    break;
                }
            }
            int oldId = activePromo != null ? activePromo.id : -1;
            activePromo = found;
            if ((found != null ? found.id : -1) == oldId)
            {
                return;
            }
            hasNewPromo = found != null && found.id != _openedPromoId;
            bool promoMenu = found != null && _menus.ContainsKey(found.menuName);
            activeMenu = GetMenu(promoMenu ? found.menuName : DEFAULT_MENU);
            DispatchMenuChanged();
        }

        public void MarkPromoAsOpened()
        {
            hasNewPromo = false;
            if (activePromo != null)
            {
                _openedPromoId = activePromo.id;
            }
        }

        void DispatchMenuChanged()
        {
            if (menuChangedEvent != null)
            {
                menuChangedEvent();
            }
        }

        public void SetLoginOffersData(Dictionary<int, PersonalPaymentPromo> offers, PersonalPaymentPromo current)
        {
            _offers = offers;
            SetPersonalPromo(current);
        }

        public void UpdateOffer(int id, int startedAt, int buyCount, bool flashBought, bool flashClosed)
        {
            PersonalPaymentPromo promo;
            if (_offers == null || !_offers.TryGetValue(id, out promo))
            {
                return;
            }
            promo.CorrectPromoStart(startedAt);
            promo.SetCurrentBuyCount(buyCount);
            promo.SetFlashSaleFlag(!(flashClosed || flashBought));
            SetPersonalPromo(promo);
        }

        // The server has no offer for the user, or the app logs in again.
        public void DisableOffer(int id)
        {
            SetPersonalPromo(null);
        }

        // The check reply brought no offer data: the current offer stands while it is active.
        public void ConfirmOffer()
        {
            CheckPersonalPromo();
        }

        public void CheckPersonalPromo()
        {
            SetPersonalPromo(personalPromo);
        }

        public void MarkPersonalPromoAsOpened()
        {
            hasNewPersonalPromo = false;
            if (personalPromo != null)
            {
                _openedOfferId = personalPromo.id;
            }
        }

        /// <summary>
        /// An inactive offer counts as none. Fresh data for the same offer waits while it is in its
        /// flash state, so the flash sale marks as shown the offer kept; listeners hear only of
        /// another offer or of none.
        /// </summary>
        void SetPersonalPromo(PersonalPaymentPromo promo)
        {
            if (promo != null && !promo.IsActive())
            {
                promo = null;
            }
            PersonalPaymentPromo old = personalPromo;
            personalPromo = promo;
            if (promo != null && old != null && promo.id == old.id)
            {
                if (old.inFlashState)
                {
                    personalPromo = old;
                }
                return;
            }
            if (promo == old)
            {
                return;
            }
            hasNewPersonalPromo = promo != null && promo.id != _openedOfferId;
            if (personalPromoChangedEvent != null)
            {
                personalPromoChangedEvent();
            }
        }

        public void LaunchCheckPromo()
        {
            ServerConnector.instance.SendRequest(new CheckOffersRequest());
        }

        public void InitStorePlugins()
        {
            GoogleIAB.init(STORE_KEY);
        }

        void BillingSupported()
        {
            List<string> ids = new List<string>();
            foreach (PaymentMenu menu in _menus.Values)
            {
                ids.AddRange(menu.GetProductIdentifiers());
            }
            _askedSkus.UnionWith(ids);
            GoogleIAB.queryInventory(ids.ToArray());
        }

        // Items the store does not know are removed from every menu, now and on later updates.
        void InventoryReceived(List<GooglePurchase> purchases, List<GoogleSkuInfo> skus)
        {
            if (_skus == null)
            {
                _skus = new Dictionary<string, GoogleSkuInfo>();
            }
            foreach (GoogleSkuInfo sku in skus)
            {
                _skus[sku.productId] = sku;
            }
            foreach (PaymentMenu menu in _menus.Values)
            {
                menu.LinkWithGoogleStoreSKU(_skus);
            }
        }

        public void PurchaseItem(PaymentItem item)
        {
            PurchaseItem(item, null);
        }

        public void PurchaseItem(PaymentItem item, Action<bool> onDone)
        {
            _purchaseDone = onDone;
            GoogleIAB.purchaseProduct(item.storeId);
        }

        void PurchaseSucceeded(GooglePurchase purchase)
        {
            _purchase = purchase;
            ServerConnector.instance.ServerReply += ConfirmReply;
            ServerConnector.instance.SendRequest(new ConfirmPaymentRequestAndroid(purchase.originalJson));
        }

        // The server has taken the purchase: the product is consumed so it can be bought again,
        // and the last payment is asked for, whose reply adds the coins.
        void ConfirmReply(ServerResponse response)
        {
            if (!(response is ConfirmPaymentResponseAndroid))
            {
                return;
            }
            ServerConnector.instance.ServerReply -= ConfirmReply;
            GoogleIAB.consumeProduct(_purchase.productId);
            ServerConnector.instance.SendRequest(new GetLastPaymentRequest());
            PurchaseDone(true);
        }

        void PurchaseFailed(string error)
        {
            Debug.Log("Purchase failed: " + error);
            PurchaseDone(false);
        }

        void PurchaseDone(bool success)
        {
            Action<bool> callback = _purchaseDone;
            _purchaseDone = null;
            if (callback != null)
            {
                callback(success);
            }
        }
    }
}
