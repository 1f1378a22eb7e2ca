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
        [Fact]
        public void UnpaidPurchaseFromTheStoreConfirmsNothing()
        {
            TestGame.Start(TestGame.NewDataDir());
            long coins = (long)MainScript.gameData.user.coins;
            QuickBuyItem[] rows = OpenStore();
            Assert.Equal(new[] { "coins_4", "coins_3", "coins_2", "coins_1" }, rows.Select(r => r.ItemData.storeId));
            Assert.True(rows[0].ItemData.bestPrice && rows[3].ItemData.mostPopular);

            List<ServerResponse> replies = Record();
            Click(rows[0], "BuyButton");
            EngineHost.RunSeconds(2);

            Assert.Empty(replies.OfType<ConfirmPaymentResponseAndroid>());
            Assert.Equal(coins, (long)MainScript.gameData.user.coins);
            lock (TestGame.Server.Store.Lock)
            {
                GameServer.User user = ServerUser();
                Assert.Equal(coins, user.Coins);
                Assert.Equal(0, user.PayCount);
            }
        }

        [Fact]
        public void PaidPurchaseFromTheStoreIsConfirmedAndAddsTheCoins()
        {
            TestGame.Start(TestGame.NewDataDir());
            long coins = (long)MainScript.gameData.user.coins;
            QuickBuyItem row = OpenStore()[1];
            string order = SetPaid(row.ItemData.storeId);

            List<ServerResponse> replies = Record();
            Click(row, "BuyButton");
            Assert.True(EngineHost.RunUntil(() => replies.OfType<GetLastPaymentResponse>().Any(), 5f));

            Assert.Single(replies.OfType<ConfirmPaymentResponseAndroid>());
            Assert.Equal(coins + 80000, (long)MainScript.gameData.user.coins);
            lock (TestGame.Server.Store.Lock)
            {
                Assert.Contains(order, TestGame.Server.Store.Orders);
                Assert.Equal(coins + 80000, ServerUser().Coins);
            }
        }

        [Fact]
        public void PaidRandomPackageOfferOpensItsBox()
        {
            TestGame.Start(TestGame.NewDataDir());
            long coins = (long)MainScript.gameData.user.coins;
            lock (TestGame.Server.Store.Lock)
                ServerUser().OfferType = "random_package";
            OpenOffer();
            Assert.IsType<OfferBoxInvitePopup>(Shown());

            SetPaid("offer_x5");
            Click(Shown(), "Offer1/BuyButton");
            Assert.True(EngineHost.RunUntil(() => Shown() is OfferBoxOpenedPopup, 5f));

            Assert.Equal(50000, ((Popups.Data.Offers.OfferBoxOpenedPopupData)Shown().popupData).coins);
            Assert.Equal(coins + 50000, (long)MainScript.gameData.user.coins);
            EngineHost.RunSeconds(1.5f);
            Assert.Null(PaymentManager.instance.personalPromo);
        }

        [Fact]
        public void StoreRefreshesEveryTenSecondsAndChecksOffersOnceTheStoreIsClosed()
        {
            TestGame.Start(TestGame.NewDataDir());
            var replies = new List<(ServerResponse reply, float time)>();
            ServerConnector.instance.ServerReply += r => replies.Add((r, Time.realtimeSinceStartup));
            EngineHost.RunSeconds(25);
            float[] menus = replies.Where(r => r.reply is RefreshPaymentMenuResponse).Select(r => r.time).ToArray();
            Assert.True(menus.Length >= 2);
            Assert.InRange(menus[1] - menus[0], 9.9f, 10.1f);
            Assert.DoesNotContain(replies, r => r.reply is CheckOffersResponse);

            OpenStore();
            Click(Shown(), "CloseButton");
            Assert.Single(replies, r => r.reply is CheckOffersResponse);
            Assert.Equal(1, PaymentManager.instance.personalPromo.id);
            EngineHost.RunSeconds(10);
            Assert.Equal(2, replies.Count(r => r.reply is CheckOffersResponse));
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

            Assert.IsType(popup, Shown());
            Assert.Equal("50,000", Text(Shown(), offer + "/Texts/textResultAmount"));
        }

        [Fact]
        public void OfferClosedUnboughtTurnsIntoAFlashSaleWhoseCloseTheServerHears()
        {
            TestGame.Start(TestGame.NewDataDir());
            OpenOffer();
            Assert.Equal("50,000", Text(Shown(), "Offer1/Texts/textResultAmount"));

            Click(Shown(), "CloseButton");
            Assert.IsType<OfferFlashSalePopup>(Shown());
            Assert.Equal("80,000", Text(Shown(), "Offer1/Texts/textResultAmount"));
            Assert.True(PaymentManager.instance.personalPromo.inFlashState);

            Click(Shown(), "CloseButton");
            Assert.True(EngineHost.RunUntil(() => { lock (TestGame.Server.Store.Lock) return ServerUser().FlashClosed; }, 5f));
            EngineHost.RunSeconds(10);
            Assert.False(PaymentManager.instance.personalPromo.hasFlashSale);
            ClickSale();
            Click(Shown(), "CloseButton");
            Assert.Null(Shown());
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
            Click(Shown(), "CloseButton");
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
                orderId = order, originalJson = "{\"orderId\":\"" + order + "\",\"productId\":\"" + sku + "\",\"purchaseState\":0}",
            });
            return order;
        }

        static List<ServerResponse> Record()
        {
            var replies = new List<ServerResponse>();
            ServerConnector.instance.ServerReply += replies.Add;
            return replies;
        }

        static GameServer.User ServerUser()
        {
            return TestGame.Server.Store.Users[MainScript.gameData.user.serverId];
        }

        static BasePopup Shown()
        {
            return PopupManager.instance.currentlyOpened ? PopupManager.instance.GetComponentsInChildren<BasePopup>().FirstOrDefault() : null;
        }

        static string Text(Component popup, string path)
        {
            return popup.transform.Find(path).GetComponent<tk2dTextMesh>().text;
        }

        static void Click(Component popup, string path)
        {
            Transform button = popup.transform.Find(path);
            Assert.True(EngineHost.Tap(button.gameObject, button.position));
            EngineHost.RunFrames(2);
        }

    }
}
