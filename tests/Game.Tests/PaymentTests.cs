using System;
using System.Collections.Generic;
using System.Linq;
using Payments;
using Popups.Items;
using Popups.Windows;
using UnityEngine;
using Xunit;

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
            TestGame.Start(TestGame.NewDataDir());
            long coins = (long)MainScript.gameData.user.coins, added = paid ? 80000 : 0;
            QuickBuyItem[] rows = OpenStore();
            Assert.Equal(new[] { "coins_4", "coins_3", "coins_2", "coins_1" }, rows.Select(r => r.ItemData.storeId));
            Assert.True(rows[0].ItemData.bestPrice && rows[3].ItemData.mostPopular);
            string order = paid ? SetPaid(rows[1].ItemData.storeId) : null;

            using (var replies = new TestGame.Replies())
            {
                Buy(rows[1]);
                Assert.Equal(paid, EngineHost.RunUntil(() => replies.OfType<GetLastPaymentResponse>().Any(), 5f));
                Assert.Equal(paid ? 1 : 0, replies.OfType<ConfirmPaymentResponseAndroid>().Count());
            }
            Assert.Equal(coins + added, (long)MainScript.gameData.user.coins);
            lock (TestGame.Server.Store.Lock)
                Assert.Equal((coins + added, paid ? 1 : 0, paid), (ServerUser().Coins, ServerUser().PayCount, TestGame.Server.Store.Orders.Contains(order)));
        }

        [Fact]
        public void PaidRandomPackageOfferOpensItsBox()
        {
            TestGame.Start(TestGame.NewDataDir());
            long coins = (long)MainScript.gameData.user.coins;
            lock (TestGame.Server.Store.Lock)
                ServerUser().OfferType = "random_package";
            OpenOffer();
            Assert.IsType<OfferBoxInvitePopup>(TestGame.Shown());

            SetPaid("offer_x5");
            TestGame.Click(TestGame.InPopup("Offer1/BuyButton"));
            Assert.True(EngineHost.RunUntil(() => TestGame.Shown() is OfferBoxOpenedPopup, 5f));

            Assert.Equal(50000, ((Popups.Data.Offers.OfferBoxOpenedPopupData)TestGame.Shown().popupData).coins);
            Assert.Equal(coins + 50000, (long)MainScript.gameData.user.coins);
            EngineHost.RunSeconds(1.5f);
            Assert.Null(PaymentManager.instance.personalPromo);
        }

        [Fact]
        public void StoreRefreshesEveryTenSecondsAndChecksOffersOnceTheStoreIsClosed()
        {
            TestGame.Start(TestGame.NewDataDir());
            using var replies = new TestGame.Replies();
            Func<int> menus = () => replies.Count(r => r is RefreshPaymentMenuResponse);
            Assert.True(EngineHost.RunUntil(() => menus() == 1, 15f));
            float first = Time.realtimeSinceStartup;
            Assert.True(EngineHost.RunUntil(() => menus() == 2, 15f));
            Assert.InRange(Time.realtimeSinceStartup - first, 9.9f, 10.1f);
            Assert.DoesNotContain(replies, r => r is CheckOffersResponse);

            OpenStore();
            TestGame.Click(TestGame.InPopup("CloseButton"));
            Assert.Single(replies, r => r is CheckOffersResponse);
            Assert.Equal(1, PaymentManager.instance.personalPromo.id);
            EngineHost.RunSeconds(10);
            Assert.Equal(2, replies.Count(r => r is CheckOffersResponse));
        }

        [Theory]
        [InlineData(-10, 100, "doubleBuy")]
        [InlineData(50, 100, "default")]
        [InlineData(-100, 0, "default")]
        public void ThematicPromoHoldsOnlyInsideItsTimeWindow(int from, int to, string menu)
        {
            TestGame.Start(TestGame.NewDataDir());
            int now = MainScript.GetCurrentSeconds();
            new RefreshPaymentMenuResponse().ProcessResponse("{\"response\":{\"paymentMenu\":{\"doubleBuy\":[{\"id\":\"d1\","
                + "\"googlePlayId\":\"coins_double_1\",\"mobile\":true,\"total\":24000}]},\"thematicPromos\":[{\"id\":7,"
                + "\"price_list\":\"doubleBuy\",\"date_from\":" + (now + from) + ",\"date_to\":" + (now + to) + "}]}}");

            PaymentManager payments = PaymentManager.instance;
            Assert.Equal(menu, payments.activeMenu.name);
            Assert.Equal(menu == "doubleBuy", payments.activePromo != null && payments.hasNewPromo);
            Assert.Equal(menu == "doubleBuy" ? 1 : 4, payments.activeMenu.commonItems.Count);
            payments.MarkPromoAsOpened();
            Assert.False(payments.hasNewPromo);
        }

        [Theory]
        [InlineData(true, 100, 0, true)]
        [InlineData(true, 3600, 0, false)]
        [InlineData(true, 100, 1, false)]
        [InlineData(false, 100, 0, false)]
        public void PersonalOfferLastsPromoTimeFromItsStartUntilBoughtOut(bool enabled, int startedAgo, int bought, bool active)
        {
            TestGame.Start(TestGame.NewDataDir());
            new CheckOffersResponse().ProcessResponse("{\"response\":{\"user\":{\"RPromoAndroid\":{\"enabled\":" + (enabled ? "true" : "false")
                + ",\"id\":1,\"startedAt\":" + (MainScript.GetCurrentSeconds() - startedAgo) + ",\"buyCount\":" + bought + "}},"
                + "\"regularPromos\":{\"1\":{\"id\":1,\"saleType\":\"x5\",\"promoTime\":3600,\"buyCount\":1}}}}");

            PersonalPaymentPromo offer = PaymentManager.instance.personalPromo;
            Assert.Equal(active, offer != null && PaymentManager.instance.hasNewPersonalPromo);
            if (active)
                Assert.InRange(offer.GetLeftSeconds(), 3499 - startedAgo, 3600 - startedAgo);
            new CheckOffersResponse().ProcessResponse("{\"response\":{}}");
            Assert.Same(offer, PaymentManager.instance.personalPromo);
        }

        [Theory]
        [InlineData("single_position", typeof(OfferSinglePopup), "Offer1")]
        [InlineData("user_choice", typeof(OfferUserChoicePopup), "Offer0")]
        public void OfferPopupIsPickedBySaleType(string saleType, Type popup, string offer)
        {
            TestGame.Start(TestGame.NewDataDir());
            lock (TestGame.Server.Store.Lock)
                ServerUser().OfferType = saleType;
            OpenOffer();

            Assert.IsType(popup, TestGame.Shown());
            Assert.Equal("50,000", TestGame.Text(TestGame.InPopup(offer + "/Texts/textResultAmount")));
        }

        [Fact]
        public void OfferClosedUnboughtTurnsIntoAFlashSaleWhoseCloseTheServerHears()
        {
            TestGame.Start(TestGame.NewDataDir());
            OpenOffer();
            Assert.Equal("50,000", TestGame.Text(TestGame.InPopup("Offer1/Texts/textResultAmount")));

            TestGame.Click(TestGame.InPopup("CloseButton"));
            Assert.IsType<OfferFlashSalePopup>(TestGame.Shown());
            Assert.Equal("80,000", TestGame.Text(TestGame.InPopup("Offer1/Texts/textResultAmount")));
            Assert.True(PaymentManager.instance.personalPromo.inFlashState);

            TestGame.Click(TestGame.InPopup("CloseButton"));
            Assert.True(EngineHost.RunUntil(() => { lock (TestGame.Server.Store.Lock) return ServerUser().FlashClosed; }, 5f));
            EngineHost.RunSeconds(10);
            Assert.False(PaymentManager.instance.personalPromo.hasFlashSale);
            ClickSale();
            TestGame.Click(TestGame.InPopup("CloseButton"));
            Assert.Null(TestGame.Shown());
        }

        static QuickBuyItem[] OpenStore()
        {
            Assert.True(Player.Scenes.Click("TopPanel/BalanceField/BuyButton"));
            EngineHost.RunFrames(2);
            return TestGame.Shown().GetComponentsInChildren<QuickBuyItem>();
        }

        // Closing the store the first time checks the offers, and the lobby opens the personal offer.
        static void OpenOffer()
        {
            OpenStore();
            TestGame.Click(TestGame.InPopup("CloseButton"));
            Assert.True(EngineHost.RunUntil(() => TestGame.Shown() is BasePersonalOfferPopup, 5f), "no offer opened");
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

        // The user's tap on a store row's buy button (the rows share one name).
        static void Buy(QuickBuyItem row)
        {
            Transform button = row.transform.Find("BuyButton");
            Assert.True(EngineHost.Tap(button.gameObject, button.position));
            EngineHost.RunFrames(2);
        }
    }
}
