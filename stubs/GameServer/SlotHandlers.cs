// Stand-in for the game's server: slot state, spins, free spins, level ups, bonus games and the risk game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        /// <summary>Slot/&lt;name&gt;/getState: serves both the slot screen and the risk game init.</summary>
        JsonObject GetState(Call c)
        {
            return new JsonObject {
                ["bets"] = Ints(Catalog.Bets(c.User.Level).Select(b => (long)b)), ["state"] = StateHash(c.State, true),
                ["level"] = Catalog.SlotLevels(c.State.Level), ["paytable"] = Catalog.PaytableHash(), ["user"] = UserHash(c.User),
                ["miniGame"] = MissionProgress(c.State), ["miniGameBalance"] = MissionObjectives(c.State),
            };
        }

        /// <summary>Slot/&lt;name&gt;/spin: coinCount is the per-line bet; the total bet is coinCount x 25.</summary>
        JsonObject Spin(Call c)
        {
            int bet = (int)Num(c.Params["coinCount"]);
            long total = (long)bet * Catalog.Lines25;
            if (!Catalog.Bets(c.User.Level).Contains(bet) || c.User.Coins < total) throw new Fail(BadRequest);
            CollectRisk(c.User, c.State);
            c.User.Coins -= total;
            c.State.LastBet = bet;
            return Play(c, bet, total, false);
        }

        /// <summary>Slot/&lt;name&gt;/freespin: plays the last bet without a debit.</summary>
        JsonObject FreeSpin(Call c)
        {
            if (c.State.FreeSpins <= 0) throw new Fail(BadRequest);
            CollectRisk(c.User, c.State);
            c.State.FreeSpins--;
            return Play(c, c.State.LastBet, 0, true);
        }

        JsonObject Play(Call c, int bet, long points, bool free)
        {
            User u = c.User;
            SlotState s = c.State;
            var reels = new int[5][];
            for (int r = 0; r < 5; r++) reels[r] = new[] { Draw(), Draw(), Draw() };
            // Every BonusEvery-th paid spin of the user (a server setting) shows the bonus icon in the middle of the first three reels.
            if (BonusEvery > 0 && !free && ++u.PaidSpins % BonusEvery == 0)
                for (int r = 0; r < 3; r++) reels[r][1] = Catalog.BonusIcon;

            long payout = 0;
            var paylines = new JsonArray();
            for (int i = 0; i < Catalog.Lines.Length; i++) {
                int[] line = Catalog.Lines[i];
                int[] icons = line.Select((row, r) => reels[r][row]).ToArray();
                int icon = icons.FirstOrDefault(x => x != Catalog.Wild);
                if (icon == Catalog.BonusIcon || icon == Catalog.Scatter) continue;
                int count = icons.TakeWhile(x => x == icon || x == Catalog.Wild).Count();
                int pay = count >= 3 ? Catalog.Paytable[icon][5 - count] : 0;
                if (pay == 0) continue;
                payout += (long)pay * bet;
                paylines.Add(new JsonObject {
                    ["index"] = i, ["icon"] = icon, ["icon_count"] = count, ["coin_multiplier"] = pay,
                    ["line"] = Ints(line.Select(x => (long)x)),
                });
            }
            int all(int id) => reels.Sum(r => r.Count(x => x == id));
            if (all(Catalog.BonusIcon) >= 3) s.HasBonus = true;
            int scatters = all(Catalog.Scatter);
            if (scatters >= 3) s.FreeSpins += Catalog.Paytable[Catalog.Scatter][5 - Math.Min(scatters, 5)];
            for (int i = 0; i < s.Missions.Length; i++) {
                var m = Catalog.Missions[i];
                s.Missions[i] += m.Type == "spinNormal" ? (free ? 0 : 1) : m.Type == "spinMaxbet" ? (!free && bet == Catalog.Bets(u.Level).Last() ? 1 : 0)
                    : all(m.Icon);
            }
            JsonObject missions = MissionProgress(s);
            MissionsDone(c);

            u.Coins += payout;
            s.LastPayout = payout;
            s.HasRisk = !free && payout > 0;
            s.RiskAmount = s.HasRisk ? payout : 0;
            s.RiskStage = 0;
            s.Points += points;
            u.Xp += points;
            LevelUps(c);

            var step = new JsonObject {
                ["mult"] = 1, ["payout"] = payout, ["points"] = points,
                ["reels"] = new JsonArray(reels.Select(r => (JsonNode)Ints(r.Select(x => (long)x))).ToArray()),
                ["paylines"] = paylines,
            };
            return new JsonObject {
                ["result"] = new JsonArray(step), ["state"] = StateHash(s, false), ["user"] = UserHash(u),
                ["bets"] = Ints(Catalog.Bets(u.Level).Select(b => (long)b)), ["miniGame"] = missions,
            };
        }

        /// <summary>miniGameBalance: the missions at the slot's level, {"n": {type, target, award, icon}}.</summary>
        static JsonObject MissionObjectives(SlotState s)
        {
            var objectives = new JsonObject();
            for (int i = 0; i < Catalog.Missions.Length; i++) {
                var m = Catalog.Missions[i];
                objectives[(i + 1).ToString()] = new JsonObject { ["type"] = m.Type, ["target"] = m.Target * s.Level, ["award"] = m.Award * s.Level, ["icon"] = m.Icon };
            }
            return objectives;
        }

        /// <summary>miniGame: each mission's progress, {"n": value}.</summary>
        static JsonObject MissionProgress(SlotState s)
        {
            var progress = new JsonObject();
            for (int i = 0; i < s.Missions.Length; i++) progress[(i + 1).ToString()] = s.Missions[i];
            return progress;
        }

        /// <summary>Once every mission has reached its target: pays all their awards and starts the next round from 0,
        /// sent as a miniGameLevel command (the reply's miniGame still shows the finished round).</summary>
        static void MissionsDone(Call c)
        {
            SlotState s = c.State;
            if (Catalog.Missions.Where((m, i) => s.Missions[i] < m.Target * s.Level).Any()) return;
            c.User.Coins += Catalog.Missions.Sum(m => m.Award) * s.Level;
            Array.Clear(s.Missions);
            c.Commands.Add(new JsonObject { ["type"] = "miniGameLevel", ["prop"] = new JsonObject { ["new"] = new JsonObject {
                ["progress"] = MissionProgress(s), ["objective"] = MissionObjectives(s) } } });
        }

        int Draw()
        {
            return Catalog.Strip[rnd.Next(Catalog.Strip.Length)];
        }

        /// <summary>Adds user.levelUp / slot.levelUp commands while the XP counters pass their targets.</summary>
        void LevelUps(Call c)
        {
            User u = c.User;
            SlotState s = c.State;
            while (u.Xp >= Catalog.UserTarget(u.Level)) {
                u.Level++;
                long coins = Catalog.UserLevelCoins(u.Level);
                u.Coins += coins;
                u.WheelSpins++;
                c.Commands.Add(new JsonObject { ["type"] = "user.levelUp", ["prop"] = new JsonObject { ["level"] = new JsonObject {
                    ["id"] = u.Level, ["points"] = Catalog.UserTarget(u.Level),
                    ["levelUpBonus"] = new JsonArray(Pair("coins", coins), Pair("spin", 1)) } } });
            }
            while (s.Points >= Catalog.SlotTarget(s.Level)) {
                s.Level++;
                s.Bonus = Catalog.SlotBonus(s.Level);
                long coins = Catalog.SlotLevelCoins(s.Level);
                u.Coins += coins;
                c.Commands.Add(new JsonObject { ["type"] = "slot.levelUp", ["prop"] = new JsonObject { ["level"] = new JsonObject {
                    ["level"] = s.Level, ["exp"] = Catalog.SlotTarget(s.Level), ["bonusCoins"] = s.Bonus,
                    ["levelUpBonus"] = new JsonArray(Pair("coins", coins)) } } });
            }
        }

        static JsonObject StateHash(SlotState s, bool risk)
        {
            var state = new JsonObject { ["points"] = s.Points, ["freespins"] = s.FreeSpins, ["hasBonus"] = s.HasBonus, ["hasRisk"] = s.HasRisk };
            if (risk) {
                state["riskStage"] = s.RiskStage;
                state["riskAmount"] = s.RiskAmount;
                state["lastPayout"] = s.LastPayout;
                state["riskCards"] = Ints(s.RiskCards);
            }
            return state;
        }

        /// <summary>Slot/&lt;name&gt;/bonusGame: the theme's result shape; payout = its sum in per-line bets x the last bet.</summary>
        JsonObject BonusGame(Call c)
        {
            if (!c.State.HasBonus) throw new Fail(BadRequest);
            c.State.HasBonus = false;
            JsonArray result = BonusResult(c.Slot.Name.ToLowerInvariant(), out long units);
            long payout = units * c.State.LastBet;
            c.User.Coins += payout;
            return new JsonObject { ["result"] = result, ["payout"] = payout, ["state"] = StateHash(c.State, false), ["user"] = UserHash(c.User) };
        }

        JsonArray BonusResult(string theme, out long units)
        {
            JsonArray Values(int n) => Ints(Enumerable.Range(0, n).Select(_ => (long)rnd.Next(1, 11)));
            JsonArray Picks(int n, int mult) => new JsonArray(Enumerable.Range(0, n).Select(_ =>
                (JsonNode)new JsonObject { ["win"] = rnd.Next(1, 11), ["mult"] = rnd.Next(1, mult + 1) }).ToArray());
            long Sum(JsonArray a) => a.Sum(x => x is JsonObject o ? Num(o["win"]) * Num(o["mult"]) : Math.Max(0, Num(x)));
            JsonObject One(string key, JsonNode value) => new JsonObject { [key] = value };
            JsonArray got;
            switch (theme) {
            case "alice": case "autumnwoods": case "dragoneggs": case "squirrels":
                // Prizes in pick order, then either a breaker (0) that ends the game, positions filling the unpicked
                // items (11 in all), or (one time in three) the jackpot, which wins the prizes of the items left.
                got = Values(rnd.Next(1, 6));
                units = Sum(got);
                JsonArray left = Values(10 - got.Count);
                bool won = rnd.Next(3) == 0;
                if (won) {
                    units += Sum(left);
                    got.Add("jackpot");
                    foreach (long p in left.Select(Num).ToList()) got.Add(p);
                } else got.Add(0);
                var jackpot = One("got", got);
                if (theme != "squirrels") jackpot["positions"] = won ? new JsonArray() : left;
                return new JsonArray(jackpot);
            case "jail":
                // One entry per dynamite, one for each of the 3 wall spots; 0 = miss (the first always hits: a bonus pays).
                got = Ints(Enumerable.Range(0, 3).Select(i => (long)rnd.Next(i == 0 ? 1 : 0, 11)));
                units = Sum(got);
                return new JsonArray(One("got", got));
            case "pippiscircus":
                // Keys won (the 3 other cages shown), then one chest reward per key (the 4 - keys other beds shown).
                int keys = rnd.Next(1, 4);
                got = Values(keys);
                units = Sum(got);
                return new JsonArray(new JsonObject { ["win"] = keys, ["positions"] = Values(3) }, new JsonObject { ["got"] = got, ["positions"] = Values(4 - keys) });
            case "bugsrace": case "grannies": case "leprechaun": case "stampcollector":
                // A multiplier pick among 5, then a prize pick (4 other items, 3 other racers); win = prize x multiplier,
                // sent as got (the stamp collector multiplies got itself).
                int mult = rnd.Next(1, 6), prize = rnd.Next(1, 11);
                units = (long)mult * prize;
                return new JsonArray(new JsonObject { ["mult"] = mult, ["positions"] = Values(4) },
                    new JsonObject { ["got"] = new JsonArray(theme == "stampcollector" ? prize : units), ["positions"] = Values(theme == "bugsrace" ? 3 : 4) });
            case "houseofwonders":
                // Each round's positions hold all four box values, the won one among them at a random place.
                var rounds = Enumerable.Range(0, 3).Select(_ => {
                    var box = Values(3);
                    long won = rnd.Next(1, 11);
                    box.Insert(rnd.Next(4), won);
                    return new JsonObject { ["got"] = won, ["positions"] = box };
                }).ToArray();
                units = rounds.Sum(r => Num(r["got"]));
                return new JsonArray(One("progress", new JsonArray(rounds)));
            case "icecreamtruck": case "seaside": case "geishasgarden": case "worms":
                got = Picks(rnd.Next(1, 6), 3);
                units = Sum(got);
                // Geisha's game ends on the first empty shell.
                if (theme == "geishasgarden") got.Add(new JsonObject { ["win"] = 0, ["mult"] = 1 });
                return new JsonArray(One("got", got));
            case "skyguardians":
                // A weapon multiplier, then one result per shot (0 = miss; the first always hits), already multiplied.
                int weapon = rnd.Next(1, 4);
                got = Ints(Enumerable.Range(0, 5).Select(i => i > 0 && rnd.Next(2) == 0 ? 0L : rnd.Next(1, 6) * weapon));
                units = Sum(got);
                return new JsonArray(One("mult", weapon), One("got", got));
            case "santa":
                var steps = Enumerable.Range(0, 4).Select(_ => new JsonObject { ["payout"] = rnd.Next(1, 11), ["positions"] = Values(2) }).ToArray();
                units = steps.Sum(x => Num(x["payout"]));
                return new JsonArray(steps);
            case "submarines":
                // Only win:false entries become torpedo hits; their payouts are the prizes (4 ships: at most 4 hits).
                var hits = Enumerable.Range(0, rnd.Next(3, 5)).Select(_ => new JsonObject { ["win"] = false, ["payout"] = rnd.Next(1, 11) }).ToArray();
                units = hits.Sum(x => Num(x["payout"]));
                return new JsonArray(hits);
            default:
                throw new Fail(BadRequest);
            }
        }

        /// <summary>Slot/&lt;name&gt;/guessColor (color 1 red / 0 black, pays x2) and guessSuit (suit 1..4, pays x4).
        /// The first guess takes the stake (the last win) back from the balance.</summary>
        JsonObject Guess(Call c, bool color)
        {
            User u = c.User;
            SlotState s = c.State;
            if (!s.HasRisk || s.RiskAmount <= 0) throw new Fail(BadRequest);
            long pick = Num(c.Params[color ? "color" : "suit"]);
            if (s.RiskStage == 0) u.Coins -= s.RiskAmount;
            int suit = rnd.Next(1, 5), card = suit * 100 + rnd.Next(2, 15);
            bool red = suit == 2 || suit == 4;
            bool win = color ? (pick == 1) == red : pick == suit;
            s.RiskCards.Insert(0, card);
            if (s.RiskCards.Count > 5) s.RiskCards.RemoveAt(5);
            if (win) {
                s.RiskAmount *= color ? 2 : 4;
                s.RiskStage++;
            } else {
                s.RiskAmount = 0;
                s.RiskStage = 0;
                s.HasRisk = false;
            }
            JsonObject user = UserHash(u);
            user["riskCards"] = Ints(s.RiskCards);
            return new JsonObject { ["state"] = StateHash(s, true), ["result"] = new JsonObject { ["card"] = card }, ["user"] = user };
        }

        /// <summary>Slot/&lt;name&gt;/riskCollect: adds the winnings of an active risk round.</summary>
        JsonObject RiskCollect(Call c)
        {
            CollectRisk(c.User, c.State);
            return new JsonObject { ["state"] = StateHash(c.State, true), ["user"] = UserHash(c.User) };
        }

        static void CollectRisk(User u, SlotState s)
        {
            if (s.RiskStage > 0) u.Coins += s.RiskAmount;
            s.RiskStage = 0;
            s.RiskAmount = 0;
            s.HasRisk = false;
        }

        /// <summary>Slot/&lt;name&gt;/miniGameRating: the users who play this slot, by slot points.</summary>
        JsonObject MiniGameRating(Call c)
        {
            return new JsonObject { ["board"] = Board(Store.Users.Values.Where(u => u.Slots.ContainsKey(c.Slot.Id))
                .Select(u => (u, u.Slots[c.Slot.Id].Points, u.Slots[c.Slot.Id].Level))) };
        }
    }
}
