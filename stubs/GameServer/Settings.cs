// Stand-in for the game's server: the settings a run gives after the port (a test gives the same ones).
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>The thematic promo's price list (null: no promo) and its time window in Unix seconds.</summary>
        public string PromoList;
        public long PromoFrom, PromoTo;

        /// <summary>One NAME:VALUE setting. COINS:n a new user's coins; OFFER:saleType a new user's personal offer;
        /// PROMO:list:from:to a thematic promo whose price list is named list, from..to seconds from now;
        /// SEED:n seeds each user's draws;
        /// BONUS_EVERY:n every nth paid spin of a user brings the bonus game; any other is an update param that Mobile/index sends.</summary>
        public void Setting(string arg)
        {
            string[] v = arg.Split(':');
            switch (v[0]) {
            case "COINS": Store.StartCoins = long.Parse(v[1]); break;
            case "OFFER": Store.OfferType = Catalog.OfferId(v[1]) > 0 ? v[1] : throw new ArgumentException("no offer " + v[1]); break;
            case "PROMO": (PromoList, PromoFrom, PromoTo) = (v[1], Now() + long.Parse(v[2]), Now() + long.Parse(v[3])); break;
            case "SEED": seed = int.Parse(v[1]); break;
            case "BONUS_EVERY": BonusEvery = int.Parse(v[1]); break;
            default: UpdateParams = UpdateParams.Append(arg).ToArray(); break;
            }
        }

        bool PromoOn(long now)
        {
            return PromoList != null && now >= PromoFrom && now < PromoTo;
        }

        /// <summary>thematicPromos: the promo while its window is on.</summary>
        JsonArray ThematicPromos(long now)
        {
            if (!PromoOn(now)) return new JsonArray();
            return new JsonArray(new JsonObject {
                ["id"] = Catalog.ThematicId, ["name"] = PromoList, ["price_list"] = PromoList, ["date_from"] = PromoFrom, ["date_to"] = PromoTo,
            });
        }
    }
}
