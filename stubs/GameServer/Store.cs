// Stand-in for the game's server: the users, their slots, gifts and payments, kept in memory.
using System.Collections.Generic;
using System.Linq;

namespace GameServer
{
    public class User
    {
        public string Id, SessionKey, Sn, SocId;
        public long Coins, Xp, LastLog;
        public int Level = 1, LoginCount;
        /// <summary>The level whose wheel_data the last login reply sent.</summary>
        public int WheelLevel = 1;
        public int WheelSpins = 1;
        public long WheelReadyAt;
        public int PayCount, PaidSpins;
        public double Money;
        /// <summary>Opened slots by slot id.</summary>
        public Dictionary<int, SlotState> Slots = new Dictionary<int, SlotState>();
        /// <summary>When this user last sent a gift, by the friend's social id.</summary>
        public Dictionary<string, long> GiftSentAt = new Dictionary<string, long>();
        public long OfferStartedAt;
        public int OfferBuyCount;
        public bool FlashBuyed, FlashClosed;
        /// <summary>The personal offer's saleType (x5, random_package, user_choice, single_position).</summary>
        public string OfferType;
        public Payment LastPayment;
        /// <summary>The JSON strings the last User/updateDeviceIos sent.</summary>
        public string DeviceInfo, TrackingInfo;
        /// <summary>The user's own draws, so that one user's play does not move another's.</summary>
        public System.Random Draws;
    }

    public class SlotState
    {
        public int Level = 1, OpenOrder, FreeSpins, LastBet = 1, RiskStage;
        public long Points, Bonus, NextBonusAt, RiskAmount, LastPayout;
        public bool HasBonus, HasRisk;
        public List<long> RiskCards = new List<long>();
        /// <summary>Progress of each of Catalog.Missions.</summary>
        public long[] Missions = new long[Catalog.Missions.Length];
    }

    public class Gift
    {
        public string Id, From;
        public long SentTime, ExpireTime, Coins;
    }

    public class Payment
    {
        public double Amount;
        public string Type;
        public long Coins;
    }

    /// <summary>All server state; lock Lock around any access.</summary>
    public class Store
    {
        public readonly object Lock = new object();
        public readonly Dictionary<string, User> Users = new Dictionary<string, User>();
        /// <summary>Unclaimed gifts by the recipient's social id.</summary>
        public readonly Dictionary<string, List<Gift>> Gifts = new Dictionary<string, List<Gift>>();
        /// <summary>Order ids of confirmed purchases.</summary>
        public readonly HashSet<string> Orders = new HashSet<string>();
        int lastUserId = 1000, lastGiftId;
        /// <summary>A new user's coins and personal offer (the COINS and OFFER settings).</summary>
        public long StartCoins = 250000;
        public string OfferType = "x5";

        public User Create(string sn, string socId)
        {
            var u = new User { Id = (++lastUserId).ToString(), Sn = sn, SocId = socId, Coins = StartCoins, OfferType = OfferType };
            Users[u.Id] = u;
            return u;
        }

        public User FindSocial(string socId, string sn = null)
        {
            return Users.Values.FirstOrDefault(u => u.SocId == socId && (sn == null || u.Sn == sn));
        }

        public List<Gift> Inbox(string socId)
        {
            if (!Gifts.TryGetValue(socId ?? "", out var list)) Gifts[socId ?? ""] = list = new List<Gift>();
            return list;
        }

        public string NewGiftId()
        {
            return "g" + ++lastGiftId;
        }
    }
}
