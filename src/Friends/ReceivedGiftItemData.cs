/*
 * Parses one received gift from a server hashtable into an id, a sender, sent and expire times,
 * and a single content type with its amount. Collect raises collectEvent with the gift.
 */
using System.Collections;

namespace Friends
{

    public class ReceivedGiftItemData
    {
        public string id;
        public UserData.UserInfo friend;

        public string type;
        public int amount;
        public int sentTime;
        public int expireTime;

        public static ReceivedGiftItemData CreateFromHashtable(Hashtable giftHash)
        {
            ReceivedGiftItemData newGift = new ReceivedGiftItemData();

            ReadFromHashtable(newGift, giftHash);

            return newGift;
        }

        public static void ReadFromHashtable(ReceivedGiftItemData giftToRead, Hashtable giftHash)
        {
            giftToRead.id = System.Convert.ToString(giftHash["id"]);
            // The sender is looked up, or created, through the user manager using the from id
            // rather than parsed here.
            giftToRead.friend = MainScript.instance.userManager.GetOrCreateUser(System.Convert.ToString(giftHash["from"]), false);
            // Convert.ToInt32 returns 0 for a missing key, so absent times read as 0.
            giftToRead.sentTime = System.Convert.ToInt32(giftHash["sentTime"]);
            giftToRead.expireTime = System.Convert.ToInt32(giftHash["expireTime"]);

            Hashtable bonusHash = giftHash["content"] as Hashtable;

            // Only the first entry of content is read, and Hashtable order is not defined, so
            // content is expected to hold one entry. A missing content table makes this loop
            // throw.
            foreach (DictionaryEntry row in bonusHash)
            {
                giftToRead.type = System.Convert.ToString(row.Key);
                giftToRead.amount = System.Convert.ToInt32(row.Value);
                break;
            }

        }

        public string DisplayName
        {
            get
            {
                return friend.first_name;
            }
        }

        public delegate void CollectGiftHandler(ReceivedGiftItemData collectedItem);

        public event CollectGiftHandler collectEvent;

        public void Collect()
        {
            if (collectEvent != null)
            {
                collectEvent(this);
            }
        }

    }
}
