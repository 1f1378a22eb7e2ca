using System;
using System.Collections.Generic;
using System.Linq;
using Payments;
using Popups.Items;
using Popups.Windows;
using UnityEngine;
using Xunit;
using static Game.Tests.TestGame;
using Catalog = GameServer.Catalog;

namespace Game.Tests
{
    public class PaymentTests
    {
        // The store lists the price list, the best price first; a purchase that billing reports paid is confirmed
        // by the server and adds the item's coins, an unpaid one (billing's own answer) confirms nothing.
        [Theory]
        [InlineData(false)]
        [InlineData(true)]
        public void PurchaseFromTheStoreAddsTheCoinsOnlyWhenPaid(bool paid)
        {
            Start(NewDataDir());
            long coins = (long)MainScript.gameData.user.coins, added = paid ? Regular()[1].Total : 0;
            QuickBuyItem[] rows = OpenStore();
            Assert.Equal(Regular().Select(i => i.Sku), rows.Select(r => r.ItemData.storeId));
            Assert.True(rows[0].ItemData.bestPrice && rows[3].ItemData.mostPopular);
            string order = paid ? SetPaid(rows[1].ItemData.storeId) : null;

            using (var replies = new Replies())
            {
                Buy(rows[1]);
                Assert.Equal(paid, EngineHost.RunUntil(() => replies.OfType<GetLastPaymentResponse>().Any(), 5f));
                Assert.Equal(paid ? 1 : 0, replies.OfType<ConfirmPaymentResponseAndroid>().Count());
            }
            Assert.Equal(coins + added, (long)MainScript.gameData.user.coins);
            lock (TestGame.Server.Store.Lock)
                Assert.Equal((coins + added, paid ? 1 : 0, paid), (ServerUser().Coins, ServerUser().PayCount, TestGame.Server.Store.Orders.Contains(order)));
        }

        // The random package offer (the server's OFFER setting) invites to a box whose timer counts the offer's
        // promoTime; paid, the box opens with the package's coins, and the bought-out offer leaves the top panel.
        [Fact]
        public void PaidRandomPackageOfferOpensItsBox()
        {
            StartWith("random_package");
            long coins = (long)MainScript.gameData.user.coins;
            OpenOffer();
            Assert.IsType<OfferBoxInvitePopup>(Shown());
            Assert.InRange(TimeSpan.Parse(Text(InPopup("Offer1/TimerObject/textTimeLeftValue"))).TotalSeconds, Catalog.PromoTime - 10, Catalog.PromoTime + 1);

            GameServer.PaymentItem box = OfferItems("random_package").Single();
            Assert.Equal("$" + box.Price, Text(InPopup("Offer1/BuyButton/_0_title")));
            SetPaid(box.Sku);
            Click(InPopup("Offer1/BuyButton"));
            Assert.True(EngineHost.RunUntil(() => Shown() is OfferBoxOpenedPopup, 5f));

            Assert.Equal(box.Total, ((Popups.Data.Offers.OfferBoxOpenedPopupData)Shown().popupData).coins);
            Assert.Equal(coins + box.Total, (long)MainScript.gameData.user.coins);
            EngineHost.RunSeconds(1.5f);
            Assert.Null(Player.Scenes.Find("TopPanel/BalanceField/SaleButton"));
        }

        [Fact]
        public void StoreRefreshesEveryTenSecondsAndChecksOffersOnceTheStoreIsClosed()
        {
            Start(NewDataDir());
            using var replies = new Replies();
            Func<int> menus = () => replies.Count(r => r is RefreshPaymentMenuResponse);
            Assert.True(EngineHost.RunUntil(() => menus() == 1, 15f));
            float first = Time.realtimeSinceStartup;
            Assert.True(EngineHost.RunUntil(() => menus() == 2, 15f));
            Assert.InRange(Time.realtimeSinceStartup - first, 9.9f, 10.1f);
            Assert.DoesNotContain(replies, r => r is CheckOffersResponse);

            OpenStore();
            Click(InPopup("CloseButton"));
            Assert.Single(replies, r => r is CheckOffersResponse);
            lock (TestGame.Server.Store.Lock)
                Assert.Equal(Catalog.OfferId(ServerUser().OfferType), PaymentManager.instance.personalPromo.id);
            EngineHost.RunSeconds(10);
            Assert.Equal(2, replies.Count(r => r is CheckOffersResponse));
        }

        // A thematic promo (the server's PROMO setting) inside its time window opens the store by itself in the
        // lobby, in its price list's double-buy view (each row's old amount crossed out) with its timer, and gives
        // the BUY button its sale look; once the window is over the server drops it and the store shows the regular
        // list with its gifts.
        [Fact]
        public void ThematicPromoHoldsOnlyInsideItsTimeWindow()
        {
            try
            {
                TestGame.Server.Setting("PROMO:doubleBuy:-10:100");
                Start(NewDataDir());
                EngineHost.RunFrames(2);
                Assert.IsType<PaymentMenuPopup>(Shown());
                Assert.InRange(TimeSpan.Parse(Text(InPopup("Timer/Text"))).TotalSeconds, 90, 101);
                Assert.Equal(Catalog.PromoMenu.OrderByDescending(i => i.Total).Select(i => (Amount(i.Base), Amount(i.Total), "DoubleBuyMark OldPrice OldPriceLine")),
                    Shown().GetComponentsInChildren<QuickBuyItem>().Select(r => (RowText(r, "OldPrice"), RowText(r, "PriceResult"), DoubleBuyView(r))));
                Assert.Equal("SALE", Text("TopPanel/BalanceField/BuyButton/_0_title"));

                TestGame.Server.Setting("PROMO:doubleBuy:-10:-1");
                EngineHost.RunSeconds(10);
                CloseAll();
                Assert.Equal("BUY", Text("TopPanel/BalanceField/BuyButton/_0_title"));
                Assert.Equal(Regular().Select(i => ("+" + i.Gift, Amount(i.Total), "")),
                    OpenStore().Select(r => (RowText(r, "PriceAdditional"), RowText(r, "PriceResult"), DoubleBuyView(r))));
                Assert.Null(Player.Scenes.Find(InPopup("Timer")));
            }
            finally
            {
                TestGame.Server.Setting("PROMO:doubleBuy:-10:-1");
            }
        }

        // The personal offer's popup is picked by the saleType the server gives (OFFER setting) and shows that offer's
        // items: one for a single position, three to choose from for the user's choice.
        [Theory]
        [InlineData("single_position", typeof(OfferSinglePopup))]
        [InlineData("user_choice", typeof(OfferUserChoicePopup))]
        public void OfferPopupIsPickedBySaleType(string saleType, Type popup)
        {
            StartWith(saleType);
            OpenOffer();

            Assert.IsType(popup, Shown());
            GameServer.PaymentItem[] items = OfferItems(saleType);
            for (int i = 0; i < items.Length; i++)
            {
                string offer = items.Length == 1 ? "Offer1/" : "Offer" + i + "/";
                Assert.Equal(("$" + items[i].Price, Amount(items[i].Total), items[i].Gift), (Text(InPopup(offer + "Texts/textPrice")),
                    Text(InPopup(offer + "Texts/textResultAmount")), Text(InPopup(offer + "PromoLabel/PromoDiscount/discountValue"))));
            }
        }

        [Fact]
        public void OfferClosedUnboughtTurnsIntoAFlashSaleWhoseCloseTheServerHears()
        {
            Start(NewDataDir());
            OpenOffer();
            Assert.IsType<OfferX5Popup>(Shown());
            Assert.Equal("50,000", Text(InPopup("Offer1/Texts/textResultAmount")));

            Click(InPopup("CloseButton"));
            Assert.IsType<OfferFlashSalePopup>(Shown());
            Assert.Equal("80,000", Text(InPopup("Offer1/Texts/textResultAmount")));
            Assert.True(PaymentManager.instance.personalPromo.inFlashState);

            Click(InPopup("CloseButton"));
            Assert.True(EngineHost.RunUntil(() => { lock (TestGame.Server.Store.Lock) return ServerUser().FlashClosed; }, 5f));
            EngineHost.RunSeconds(10);
            Assert.False(PaymentManager.instance.personalPromo.hasFlashSale);
            ClickSale();
            Click(InPopup("CloseButton"));
            Assert.Null(Shown());
        }

        // A pause of the app (one 25 s frame) while the flash sale counts down: the sale still closes when its count ends.
        [Fact]
        public void FlashSaleClosesAtTheEndOfItsCountAfterAPause()
        {
            Start(NewDataDir());
            OpenOffer();
            Click(InPopup("CloseButton"));
            Assert.IsType<OfferFlashSalePopup>(Shown());
            EngineHost.RunFrames(1, 25f);
            Assert.True(EngineHost.RunUntil(() => !(Shown() is OfferFlashSalePopup), 15f), "the flash sale did not close");
        }

        // During a thematic promo its price list holds the offers' and the no-money popup's items too: closing the store
        // the promo opened shows the personal offer with its item, the game's requests go on (the slot bonus, the slot),
        // and a short balance's no-money popup shows its buy row in the double-buy view.
        [Fact]
        public void OfferAndNoMoneyPopupDuringAPromoShowTheirItems()
        {
            try
            {
                TestGame.Server.Setting("PROMO:doubleBuy:-10:100");
                Start(NewDataDir());
                EngineHost.RunFrames(2);
                Click(InPopup("CloseButton"));
                Assert.True(EngineHost.RunUntil(() => Shown() is OfferX5Popup, 5f), "no offer opened");
                Assert.Equal(Amount(OfferItems("x5").Single().Total), Text(InPopup("Offer1/Texts/textResultAmount")));

                CloseAll();
                Send(() => Click(Tile(3)), r => r is SlotBonusResponse);
                ServerState((u, s) => u.Coins = 0);
                Click(Tile(3));
                Assert.True(EngineHost.RunUntil(() => GameObject.Find("SlotMachine") != null, 20f), "the slot screen did not open");
                Click(Panel + "SpinButton");
                Assert.True(EngineHost.RunUntil(() => Shown() is NotEnoughMoneyPopup, 5f));
                GameServer.PaymentItem special = Catalog.Menu.Single(i => i.Special);
                Assert.Equal(new[] { (Amount(special.Base), Amount(special.Total), "$" + special.Price, "DoubleBuyMark OldPrice OldPriceLine") },
                    Shown().GetComponentsInChildren<QuickBuyItem>().Select(r => (RowText(r, "OldPrice"), RowText(r, "PriceResult"), RowText(r, "PriceMoney"), DoubleBuyView(r))));
            }
            finally
            {
                TestGame.Server.Setting("PROMO:doubleBuy:-10:-1");
            }
        }

        // A menu refresh while the flash sale is open leaves the offer out of its flash state once the sale is closed:
        // the sale button opens the regular offer, and its close opens no second flash sale.
        [Fact]
        public void FlashSaleClosedAfterARefreshIsNotOpenedAgain()
        {
            Start(NewDataDir());
            OpenOffer();
            Click(InPopup("CloseButton"));
            Assert.IsType<OfferFlashSalePopup>(Shown());
            Send(() => { }, r => r is CheckOffersResponse);
            Assert.IsType<OfferFlashSalePopup>(Shown());

            Click(InPopup("CloseButton"));
            ClickSale();
            Assert.IsType<OfferX5Popup>(Shown());
            Assert.Equal(Amount(OfferItems("x5").Single().Total), Text(InPopup("Offer1/Texts/textResultAmount")));
            Click(InPopup("CloseButton"));
            EngineHost.RunFrames(2);
            Assert.Null(Shown());
        }

        // A new player on a server whose new users get the saleType's offer (OFFER setting; x5 again afterwards).
        static void StartWith(string saleType)
        {
            TestGame.Server.Setting("OFFER:" + saleType);
            try
            {
                Start(NewDataDir());
            }
            finally
            {
                TestGame.Server.Setting("OFFER:x5");
            }
        }

        // The store's regular price list, in the order it shows it: the most coins first.
        static GameServer.PaymentItem[] Regular()
        {
            return Catalog.Menu.Where(i => i.PromoId == 0 && !i.Special).OrderByDescending(i => i.Total).ToArray();
        }

        // The offer's items (not its flash sale's), in the order the offers show them: the most coins first.
        static GameServer.PaymentItem[] OfferItems(string saleType)
        {
            return Catalog.Menu.Where(i => i.PromoId == Catalog.OfferId(saleType) && !i.Flash).OrderByDescending(i => i.Total).ToArray();
        }

        static string Amount(long coins)
        {
            return coins.ToString("#,0", System.Globalization.CultureInfo.InvariantCulture);
        }

        static QuickBuyItem[] OpenStore()
        {
            Assert.True(Player.Scenes.Click("TopPanel/BalanceField/BuyButton"));
            EngineHost.RunFrames(2);
            return Shown().GetComponentsInChildren<QuickBuyItem>();
        }

        // Closing the store the first time checks the offers, and the lobby opens the personal offer.
        static void OpenOffer()
        {
            OpenStore();
            Click(InPopup("CloseButton"));
            Assert.True(EngineHost.RunUntil(() => Shown() is BasePersonalOfferPopup, 5f), "no offer opened");
        }

        static void ClickSale()
        {
            Assert.True(Player.Scenes.Click("TopPanel/BalanceField/SaleButton"));
            EngineHost.RunFrames(2);
        }

        static string SetPaid(string sku)
        {
            string order = "GPA." + Guid.NewGuid().ToString("N");
            GoogleIAB.SetNextPurchasePaid(new GooglePurchase {
                originalJson = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}",
            });
            return order;
        }

        static GameServer.User ServerUser()
        {
            return TestGame.Server.Store.Users[MainScript.gameData.user.serverId];
        }

        // Which parts of a store row's double-buy view show: its mark and its old amount with the line through it.
        static string DoubleBuyView(QuickBuyItem row)
        {
            return string.Join(" ", new[] { "DoubleBuyMark", "OldPrice", "OldPriceLine" }.Where(c => row.transform.Find(c).gameObject.activeSelf));
        }

        // A text of a store row (the rows share one name).
        static string RowText(QuickBuyItem row, string child)
        {
            return row.transform.Find(child).GetComponent<tk2dTextMesh>().text;
        }

        // The user's tap on a store row's buy button (the rows share one name).
        static void Buy(QuickBuyItem row)
        {
            Transform button = row.transform.Find("BuyButton");
            Assert.True(EngineHost.Tap(button.gameObject, button.position));
            EngineHost.RunFrames(2);
        }
    }
}
