// Stand-in for the game's server: login, lobby refresh, slot bonus collection and the wheel of fortune.
using System;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Test switch: the sector index both rings take on the next Wheel/spin (11 = key and lock).</summary>
        public int? NextWheelSector;

        /// <summary>User/login: guest userId ("" = new user) or socId + sn; a new session key each time.</summary>
        JsonObject Login(Call c)
        {
            string socId = Text(c.Params["socId"]), sn = Text(c.Params["sn"]);
            User u;
            if (socId != "") {
                u = Store.FindSocial(socId, sn) ?? Store.Create(sn, socId);
            } else if (!Store.Users.TryGetValue(Text(c.Params["userId"]), out u) || u.SocId != null) {
                u = Store.Create(null, null);
            }
            long lastLog = u.LastLog == 0 ? c.Now : u.LastLog;
            u.LastLog = c.Now;
            u.LoginCount++;
            u.SessionKey = Guid.NewGuid().ToString("N");
            u.WheelLevel = u.Level;
            RefillWheel(u, c.Now);
            bool known = u.Slots.Count > 0;
            foreach (SlotInfo s in Catalog.Slots.Where(s => s.UnlockLevel <= u.Level)) {
                if (u.Slots.ContainsKey(s.Id)) continue;
                OpenSlot(u, s, c.Now);
                if (known) c.Commands.Add(SlotOpenCommand(s, u));
            }

            JsonObject user = UserHash(u);
            user["id"] = u.Id;
            user["lastlog"] = lastLog;
            user["login_count"] = u.LoginCount;
            var response = new JsonObject {
                ["timestamp"] = c.Now, ["sessionkey"] = u.SessionKey, ["user"] = user,
                ["levelRange"] = Catalog.LevelRange(u.Level),
                ["slots"] = new JsonObject {
                    ["opened"] = new JsonArray(Catalog.Slots.Where(s => u.Slots.ContainsKey(s.Id)).Select(s => (JsonNode)SlotHash(s, u.Slots[s.Id])).ToArray()),
                    ["closed"] = new JsonArray(Catalog.Slots.Where(s => !u.Slots.ContainsKey(s.Id))
                        .Select(s => (JsonNode)new JsonObject { ["id"] = s.Id, ["name"] = s.Name, ["feature"] = false }).ToArray()),
                },
                ["slotList"] = new JsonArray(Catalog.Slots.Select(s => (JsonNode)new JsonObject {
                    ["id"] = s.Id, ["mobileAndroid"] = true, ["assetVersion"] = Catalog.AssetVersion }).ToArray()),
                ["paymentMenu"] = Catalog.MenuHash(PromoOn(c.Now) ? PromoList : null), ["thematicPromos"] = ThematicPromos(c.Now),
            };
            if (u.OfferStartedAt > 0) AddOffer(u, response, c.Now);
            return response;
        }

        /// <summary>User/updateDeviceIos (not signed): keeps the device and tracking info of the user userId names.</summary>
        JsonObject UpdateDevice(Call c)
        {
            if (Store.Users.TryGetValue(Text(c.Params["userId"]), out User u)) {
                u.DeviceInfo = Text(c.Params["deviceInfo"]);
                u.TrackingInfo = Text(c.Params["trackingInfo"]);
            }
            return new JsonObject();
        }

        /// <summary>Lobby: refills the wheel once its timer has passed.</summary>
        JsonObject Lobby(Call c)
        {
            RefillWheel(c.User, c.Now);
            return new JsonObject { ["user"] = UserHash(c.User) };
        }

        /// <summary>Lobby/claimBonus: adds each ready slot bonus and moves its next bonus time.</summary>
        JsonObject ClaimBonus(Call c)
        {
            User u = c.User;
            var claimed = new JsonObject();
            var opened = new JsonArray();
            foreach (JsonNode id in c.Params["slotIds"] as JsonArray ?? new JsonArray()) {
                SlotInfo info = Catalog.Slots.FirstOrDefault(s => s.Id == Num(id));
                if (info == null || !u.Slots.TryGetValue(info.Id, out SlotState s)) continue;
                if (c.Now > s.NextBonusAt) {
                    u.Coins += s.Bonus;
                    claimed[info.Id.ToString()] = s.Bonus;
                    s.NextBonusAt = c.Now + Catalog.BonusPeriod;
                }
                opened.Add(SlotHash(info, s));
            }
            return new JsonObject { ["user"] = UserHash(u), ["claimed"] = claimed, ["opened"] = opened };
        }

        /// <summary>Wheel/spin: one sector per ring from the wheel_data the login reply sent.
        /// coins x coins pays the product, coins + spin gives wheel spins, key + lock opens a slot.</summary>
        JsonObject WheelSpin(Call c)
        {
            User u = c.User;
            RefillWheel(u, c.Now);
            if (u.WheelSpins <= 0) throw new Fail(BadRequest);
            if (--u.WheelSpins == 0) u.WheelReadyAt = c.Now + Catalog.WheelPeriod;
            var small = Catalog.WheelSmall(u.WheelLevel);
            var big = Catalog.WheelBig(u.WheelLevel);
            var (inType, inAmount) = small[NextWheelSector ?? rnd.Next(small.Length)];
            var (outType, outAmount) = big[NextWheelSector ?? rnd.Next(big.Length)];
            NextWheelSector = null;
            if (inType == "coins" && outType == "coins") u.Coins += inAmount * outAmount;
            if (inType == "coins" && outType == "spin") u.WheelSpins += (int)outAmount;
            SlotInfo next = Catalog.Slots.Where(s => !u.Slots.ContainsKey(s.Id)).OrderBy(s => s.UnlockLevel).FirstOrDefault();
            if (inType == "open" && outType == "open" && next != null) {
                OpenSlot(u, next, c.Now);
                c.Commands.Add(SlotOpenCommand(next, u));
            }
            return new JsonObject { ["small"] = Pair(inType, inAmount), ["big"] = Pair(outType, outAmount), ["user"] = UserHash(u) };
        }

        static JsonObject SlotOpenCommand(SlotInfo info, User u)
        {
            return new JsonObject { ["type"] = "slot_open", ["prop"] = new JsonObject { ["slotData"] = SlotHash(info, u.Slots[info.Id]) } };
        }

        static void RefillWheel(User u, long now)
        {
            if (u.WheelSpins == 0 && now >= u.WheelReadyAt) {
                u.WheelSpins = 1;
                u.WheelReadyAt = now + Catalog.WheelPeriod;
            }
        }

        static void OpenSlot(User u, SlotInfo info, long now)
        {
            u.Slots[info.Id] = new SlotState { OpenOrder = u.Slots.Count + 1, Bonus = Catalog.SlotBonus(1), NextBonusAt = now - 1 };
        }

        /// <summary>An opened-slot hash, without an "opened" key (the client adds it).</summary>
        static JsonObject SlotHash(SlotInfo info, SlotState s)
        {
            return new JsonObject {
                ["slotId"] = info.Id, ["name"] = info.Name, ["feature"] = false, ["bonus"] = s.Bonus,
                ["nextBonusAt"] = s.NextBonusAt, ["level"] = s.Level, ["openOrder"] = s.OpenOrder,
            };
        }
    }
}
