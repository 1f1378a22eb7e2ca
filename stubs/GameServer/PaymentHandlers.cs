// Stand-in for the game's server: payment menu, personal offer, purchase confirmation and last payment.
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Payment/getMenu.</summary>
        JsonObject GetMenu(Call c)
        {
            return new JsonObject { ["paymentMenu"] = Catalog.MenuHash(PromoOn(c.Now) ? PromoList : null), ["thematicPromos"] = ThematicPromos(c.Now), ["user"] = UserHash(c.User) };
        }

        /// <summary>RegularPromo/checkPromo: starts the personal offer on the first check.</summary>
        JsonObject CheckPromo(Call c)
        {
            if (c.User.OfferStartedAt == 0) c.User.OfferStartedAt = c.Now;
            var response = new JsonObject();
            AddOffer(c.User, response, c.Now);
            return response;
        }

        /// <summary>RegularPromo/closeFlash.</summary>
        JsonObject CloseFlash(Call c)
        {
            c.User.FlashClosed = true;
            return new JsonObject();
        }

        /// <summary>Adds user.RPromoAndroid (the offer of the user's saleType) and regularPromos.</summary>
        static void AddOffer(User u, JsonObject response, long now)
        {
            var user = response["user"] as JsonObject ?? UserHash(u);
            user["RPromoAndroid"] = new JsonObject {
                ["enabled"] = now < u.OfferStartedAt + Catalog.PromoTime && u.OfferBuyCount < Catalog.PromoBuyCount,
                ["id"] = Catalog.OfferId(u.OfferType), ["startedAt"] = u.OfferStartedAt, ["buyCount"] = u.OfferBuyCount,
                ["flashBuyed"] = u.FlashBuyed, ["flashClose"] = u.FlashClosed,
            };
            response["user"] = user;
            response["regularPromos"] = Catalog.OffersHash(u.OfferStartedAt);
        }

        /// <summary>Payment/Android/googlePlayVerifyPurchaseV2: purchase_data is the store's purchase JSON;
        /// credits the product's package once per order.</summary>
        JsonObject VerifyPurchase(Call c)
        {
            User u = c.User;
            var purchase = JsonNode.Parse(Text(c.Params["purchase_data"])) as JsonObject;
            string order = Text(purchase["orderId"]);
            if (order == "") order = Text(purchase["purchaseToken"]);
            PaymentItem item = Catalog.Menu.Concat(Catalog.PromoMenu).FirstOrDefault(i => i.Sku == Text(purchase["productId"]));
            if (item == null || order == "" || Num(purchase["purchaseState"] ?? 0) != 0 || !Store.Orders.Add(order)) {
                throw new Fail(BadRequest);
            }
            u.Coins += item.Total;
            u.PayCount++;
            u.Money += item.Price;
            if (item.PromoId > 0) {
                u.OfferBuyCount++;
                if (item.Flash) u.FlashBuyed = true;
            }
            u.LastPayment = new Payment { Amount = item.Price, Type = item.PromoId > 0 ? Catalog.Offers[item.PromoId - 1] : item.Type, Coins = item.Total };
            c.Root["money"] = item.Price;
            return new JsonObject { ["user"] = UserHash(u) };
        }

        /// <summary>Payment/getLastPayment: lastPayment, a one-item array, is sent only once the user has paid.</summary>
        JsonObject GetLastPayment(Call c)
        {
            Payment p = c.User.LastPayment;
            var reply = new JsonObject { ["user"] = UserHash(c.User) };
            if (p != null)
                reply["lastPayment"] = new JsonArray(new JsonObject { ["payment_amount"] = p.Amount, ["payment_type"] = p.Type, ["gotCoins"] = p.Coins });
            return reply;
        }
    }
}
