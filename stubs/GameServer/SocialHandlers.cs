// Stand-in for the game's server: friends, gifts between users and leaderboards.
using System.Collections.Generic;
using System.Linq;
using System.Text.Json.Nodes;

namespace GameServer
{
    public partial class Server
    {
        const long GiftCoins = 1000, GiftLifetime = 7 * 86400;

        /// <summary>Friend/actualizeFriendList: ids = comma-joined social ids; answers those who play.</summary>
        JsonObject ActualizeFriends(Call c)
        {
            var ids = Text(c.Params["ids"]).Split(',').Where(id => id != "" && Store.FindSocial(id) != null);
            return new JsonObject { ["friends"] = Friends(c.User, ids) };
        }

        /// <summary>Gift/getAll: the unexpired gifts sent to this user's social id.</summary>
        JsonObject GetGifts(Call c)
        {
            var gifts = c.User.SocId == null ? new List<Gift>() : Store.Inbox(c.User.SocId).Where(g => g.ExpireTime > c.Now).ToList();
            return new JsonObject {
                ["gifts"] = new JsonArray(gifts.Select(g => (JsonNode)new JsonObject {
                    ["id"] = g.Id, ["from"] = g.From, ["sentTime"] = g.SentTime, ["expireTime"] = g.ExpireTime,
                    ["content"] = new JsonObject { ["coins"] = g.Coins } }).ToArray()),
                ["friends"] = Friends(c.User, c.User.GiftSentAt.Keys),
            };
        }

        /// <summary>Gift/collect: id = comma-joined gift ids; adds their coins and removes them.</summary>
        JsonObject CollectGifts(Call c)
        {
            var collected = new JsonArray();
            if (c.User.SocId != null) {
                List<Gift> inbox = Store.Inbox(c.User.SocId);
                foreach (string id in Text(c.Params["id"]).Split(',')) {
                    Gift g = inbox.FirstOrDefault(x => x.Id == id && x.ExpireTime > c.Now);
                    if (g == null) continue;
                    inbox.Remove(g);
                    c.User.Coins += g.Coins;
                    collected.Add(g.Id);
                }
            }
            return new JsonObject { ["user"] = UserHash(c.User), ["giftCollected"] = collected };
        }

        /// <summary>Gift/send: to = comma-joined social ids; one gift per friend per day.</summary>
        JsonObject SendGifts(Call c)
        {
            var to = Text(c.Params["to"]).Split(',').Where(id => id != "").ToList();
            foreach (string id in to) {
                if (c.User.GiftSentAt.TryGetValue(id, out long sent) && c.Now - sent < Catalog.GiftPeriod) continue;
                c.User.GiftSentAt[id] = c.Now;
                Store.Inbox(id).Add(new Gift { Id = Store.NewGiftId(), From = c.User.SocId ?? c.User.Id, SentTime = c.Now,
                    ExpireTime = c.Now + GiftLifetime, Coins = GiftCoins });
            }
            return new JsonObject { ["friends"] = Friends(c.User, to) };
        }

        static JsonArray Friends(User u, IEnumerable<string> socIds)
        {
            return new JsonArray(socIds.Select(id => (JsonNode)new JsonObject {
                ["socId"] = id, ["sendGiftTime"] = u.GiftSentAt.GetValueOrDefault(id), ["askTime"] = 0 }).ToArray());
        }

        /// <summary>Rating/leaderBoard: all users by XP.</summary>
        JsonObject LeaderBoard(Call c)
        {
            return new JsonObject { ["board"] = Board(Store.Users.Values.Select(u => (u, u.Xp, u.Level))) };
        }

        /// <summary>Top 20 by score: socId for social users, member (server id) for guests.</summary>
        static JsonArray Board(IEnumerable<(User user, long score, int level)> rows)
        {
            var board = new JsonArray();
            foreach (var row in rows.OrderByDescending(r => r.score).Take(20)) {
                var entry = new JsonObject { ["score"] = row.score, ["level"] = row.level, ["place"] = board.Count + 1 };
                entry[row.user.SocId != null ? "socId" : "member"] = row.user.SocId ?? row.user.Id;
                board.Add(entry);
            }
            return board;
        }
    }
}
