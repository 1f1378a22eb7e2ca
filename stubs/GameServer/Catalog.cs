// Stand-in for the game's server: the fixed catalogue of slots, bets, paytable, lines, levels, wheel and store items.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public class SlotInfo
    {
        public int Id, UnlockLevel;
        public string Name;
    }

    public class PaymentItem
    {
        public string Id, Sku, Type = "coins", Gift = "";
        public long Base, Total;
        public double Price;
        public bool Special, Flash;
        public int PromoId;

        public JsonObject Hash()
        {
            return new JsonObject {
                ["id"] = Id, ["googlePlayId"] = Sku, ["type"] = Type, ["special"] = Special, ["hidden"] = false,
                ["mobile"] = true, ["base"] = Base, ["total"] = Total, ["gift"] = Gift, ["price"] = Price,
                ["RPromoId"] = PromoId, ["RPromoIsFlash"] = Flash,
            };
        }
    }

    public static class Catalog
    {
        public const string AssetVersion = "20140818";
        public const int Lines25 = 25, BonusPeriod = 3600, WheelPeriod = 4 * 3600, GiftPeriod = 86400;
        public const int Wild = 0, BonusIcon = 100, Scatter = 110;

        /// <summary>Slots 3 and 9 ship with the client and are open from the start.</summary>
        public static readonly SlotInfo[] Slots = new (int, string, int)[] {
            (3, "Alice", 1), (9, "Grannies", 1), (12, "Santa", 2), (1, "PippisCircus", 2), (2, "AutumnWoods", 3),
            (4, "BugsRace", 3), (5, "HouseOfWonders", 4), (6, "IceCreamTruck", 4), (7, "Leprechaun", 5),
            (8, "SkyGuardians", 5), (10, "DragonEggs", 6), (11, "Submarines", 6), (13, "Jail", 7), (14, "Seaside", 7),
            (15, "GeishasGarden", 8), (16, "Squirrels", 8), (17, "StampCollector", 9), (18, "Worms", 9),
        }.Select(s => new SlotInfo { Id = s.Item1, Name = s.Item2, UnlockLevel = s.Item3 }).ToArray();

        public static readonly int[] AllBets = { 1, 2, 5, 10, 20, 50, 100, 200, 500, 1000 };

        /// <summary>The 25 line patterns: line[r] is the row in reel r.</summary>
        public static readonly int[][] Lines = {
            new[] {1, 1, 1, 1, 1}, new[] {2, 2, 2, 2, 2}, new[] {0, 0, 0, 0, 0}, new[] {0, 1, 2, 1, 0}, new[] {2, 1, 0, 1, 2},
            new[] {1, 0, 0, 0, 1}, new[] {1, 2, 2, 2, 1}, new[] {0, 0, 1, 2, 2}, new[] {2, 2, 1, 0, 0}, new[] {1, 0, 1, 2, 1},
            new[] {1, 2, 1, 0, 1}, new[] {0, 1, 1, 1, 0}, new[] {2, 1, 1, 1, 2}, new[] {0, 1, 0, 1, 0}, new[] {2, 1, 2, 1, 2},
            new[] {1, 1, 0, 1, 1}, new[] {1, 1, 2, 1, 1}, new[] {0, 0, 2, 0, 0}, new[] {2, 2, 0, 2, 2}, new[] {0, 2, 2, 2, 0},
            new[] {2, 0, 0, 0, 2}, new[] {1, 2, 0, 2, 1}, new[] {1, 0, 2, 0, 1}, new[] {0, 2, 0, 2, 0}, new[] {2, 0, 2, 0, 2},
        };

        /// <summary>Icon id to pays for 5, 4, 3 (2, 1) icons, in per-line bets; the scatter pays free spins.</summary>
        public static readonly Dictionary<int, int[]> Paytable = new Dictionary<int, int[]> {
            [Wild] = new[] {1000, 250, 50, 0, 0}, [1] = new[] {500, 100, 25, 0, 0}, [2] = new[] {400, 80, 20, 0, 0},
            [3] = new[] {300, 60, 15, 0, 0}, [4] = new[] {200, 40, 10, 0, 0}, [5] = new[] {150, 30, 8, 0, 0},
            [6] = new[] {100, 20, 5, 0, 0}, [7] = new[] {80, 15, 4, 0, 0}, [8] = new[] {50, 10, 3, 0, 0},
            [BonusIcon] = new[] {0, 0, 0, 0, 0}, [Scatter] = new[] {20, 10, 5, 0, 0},
        };

        /// <summary>Slot missions: type, target and award at slot level 1 (both grow with the level), icon for getIcons.
        /// Each paid spin at the top bet moves the first two, and icon 8 shows twice a spin on average.</summary>
        public static readonly (string Type, long Target, long Award, int Icon)[] Missions = {
            ("spinNormal", 3, 1000, 0), ("spinMaxbet", 3, 2000, 0), ("getIcons", 2, 1500, 8),
        };

        /// <summary>Icons drawn for each reel position, equally likely.</summary>
        public static readonly int[] Strip = {
            1, 1, 2, 2, 2, 3, 3, 3, 4, 4, 4, 5, 5, 5, 5, 6, 6, 6, 6, 7, 7, 7, 7, 8, 8, 8, 8, Wild, BonusIcon, Scatter,
        };

        public static SlotInfo Find(string name)
        {
            return Slots.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static int[] Bets(int userLevel)
        {
            return AllBets.Take(Math.Min(3 + userLevel, AllBets.Length)).ToArray();
        }

        /// <summary>XP that ends user level n (level 1 starts at 0).</summary>
        public static long UserTarget(int level)
        {
            return 500L * level * (level + 1);
        }

        /// <summary>Slot points that end slot level n.</summary>
        public static long SlotTarget(int level)
        {
            return 2500L * level * (level + 1);
        }

        /// <summary>Coins a level-up pays on reaching user level n (with one wheel spin), and slot level n.</summary>
        public static long UserLevelCoins(int level) => 1000L * level;
        public static long SlotLevelCoins(int level) => 500L * level;

        /// <summary>Hourly slot bonus at slot level n.</summary>
        public static long SlotBonus(int level)
        {
            return 250 + 250L * level;
        }

        public static (string, long)[] WheelSmall(int level)
        {
            return Enumerable.Range(1, 11).Select(i => ("coins", 100L * i * level)).Append(("open", 1L)).ToArray();
        }

        public static (string, long)[] WheelBig(int level)
        {
            return new (string, long)[] {
                ("coins", 1), ("coins", 2), ("coins", 3), ("coins", 1), ("coins", 2), ("coins", 5),
                ("coins", 1), ("coins", 2), ("coins", 10), ("spin", 1), ("spin", 2), ("open", 1),
            };
        }

        /// <summary>levelRange: [current] at level 1, else [previous, current, next] (previous.points = start).</summary>
        public static JsonArray LevelRange(int level)
        {
            var range = level == 1 ? new[] {1} : new[] {level - 1, level, level + 1};
            return new JsonArray(range.Select(n => (JsonNode)new JsonObject {
                ["id"] = n, ["points"] = UserTarget(n), ["wheel_data"] = new JsonObject {
                    ["small"] = new JsonObject { ["icons"] = Sectors(WheelSmall(n)) },
                    ["big"] = new JsonObject { ["icons"] = Sectors(WheelBig(n)) },
                },
            }).ToArray());
        }

        /// <summary>Slot level array, same layout rule as LevelRange.</summary>
        public static JsonArray SlotLevels(int level)
        {
            var range = level == 1 ? new[] {1} : new[] {level - 1, level, level + 1};
            return new JsonArray(range.Select(n => (JsonNode)new JsonObject { ["level"] = n, ["exp"] = SlotTarget(n) }).ToArray());
        }

        static JsonArray Sectors((string, long)[] sectors)
        {
            return new JsonArray(sectors.Select(s => (JsonNode)new JsonArray(s.Item1, s.Item2)).ToArray());
        }

        public static JsonObject PaytableHash()
        {
            var table = new JsonObject();
            foreach (var kv in Paytable) table[kv.Key.ToString()] = new JsonArray(kv.Value.Select(v => (JsonNode)v).ToArray());
            return table;
        }

        /// <summary>The personal offers by saleType (id = index + 1), their items besides the regular "default" menu,
        /// and the thematic promo's id.</summary>
        public static readonly string[] Offers = { "x5", "random_package", "user_choice", "single_position" };
        public const int PromoTime = 3600, PromoBuyCount = 1, ThematicId = 7;

        public static readonly PaymentItem[] Menu = {
            new PaymentItem { Id = "p1", Sku = "coins_1", Base = 10000, Total = 12000, Gift = "20%", Price = 1.99 },
            new PaymentItem { Id = "p2", Sku = "coins_2", Base = 25000, Total = 35000, Gift = "40%", Price = 4.99 },
            new PaymentItem { Id = "p3", Sku = "coins_3", Base = 50000, Total = 80000, Gift = "60%", Price = 9.99 },
            new PaymentItem { Id = "p4", Sku = "coins_4", Base = 100000, Total = 200000, Gift = "100%", Price = 19.99 },
            new PaymentItem { Id = "s1", Sku = "coins_special", Base = 10000, Total = 15000, Gift = "50%", Price = 1.99, Special = true },
            new PaymentItem { Id = "o1", Sku = "offer_x5", Base = 10000, Total = 50000, Price = 1.99, PromoId = 1 },
            new PaymentItem { Id = "o2", Sku = "offer_flash", Base = 10000, Total = 80000, Price = 1.99, PromoId = 1, Flash = true },
            new PaymentItem { Id = "b1", Sku = "offer_box", Base = 10000, Total = 50000, Gift = "400%", Price = 1.99, PromoId = 2 },
            new PaymentItem { Id = "c1", Sku = "offer_choice_1", Base = 10000, Total = 30000, Gift = "200%", Price = 1.99, PromoId = 3 },
            new PaymentItem { Id = "c2", Sku = "offer_choice_2", Base = 25000, Total = 100000, Gift = "300%", Price = 4.99, PromoId = 3 },
            new PaymentItem { Id = "c3", Sku = "offer_choice_3", Base = 50000, Total = 250000, Gift = "400%", Price = 9.99, PromoId = 3 },
            new PaymentItem { Id = "g1", Sku = "offer_single", Base = 25000, Total = 100000, Gift = "300%", Price = 4.99, PromoId = 4 },
        };

        /// <summary>The thematic promo's coin items: the regular coin items at twice their coins.</summary>
        public static readonly PaymentItem[] PromoMenu = Menu.Where(i => i.PromoId == 0 && !i.Special).Select(i => new PaymentItem {
            Id = "d" + i.Id, Sku = i.Sku + "_double", Base = i.Total, Total = 2 * i.Total, Price = i.Price }).ToArray();

        /// <summary>The menus: "default", and promoList (the thematic promo's price list) when given: the default list's
        /// items, PromoMenu in place of its regular coin items.</summary>
        public static JsonObject MenuHash(string promoList = null)
        {
            var menus = new JsonObject { ["default"] = new JsonArray(Menu.Select(i => (JsonNode)i.Hash()).ToArray()) };
            if (promoList != null)
                menus[promoList] = new JsonArray(PromoMenu.Concat(Menu.Where(i => i.PromoId > 0 || i.Special)).Select(i => (JsonNode)i.Hash()).ToArray());
            return menus;
        }

        public static int OfferId(string saleType)
        {
            return Array.IndexOf(Offers, saleType) + 1;
        }

        /// <summary>regularPromos: every personal offer, its timing from the user's start.</summary>
        public static JsonObject OffersHash(long startedAt)
        {
            var offers = new JsonObject();
            for (int id = 1; id <= Offers.Length; id++) {
                offers[id.ToString()] = new JsonObject {
                    ["id"] = id, ["name"] = Offers[id - 1], ["price_list"] = "default", ["date_from"] = startedAt,
                    ["date_to"] = startedAt + PromoTime, ["saleType"] = Offers[id - 1], ["promoTime"] = PromoTime,
                    ["buyCount"] = PromoBuyCount, ["hasFlash"] = Menu.Any(i => i.PromoId == id && i.Flash),
                };
            }
            return offers;
        }
    }
}
