using System;
using System.Collections;

namespace Ratings
{
	/// <summary>
	/// Base class of rating item, must be inherited by other classes representing specific Rating types
	/// </summary>
    public class RatingItem
    {
		/// <summary>
		/// User info stored at client db
		/// </summary>
		public UserData.UserInfo userInfo;
        /// <summary>
        /// Throws if userInfo was never set.
        /// </summary>
        public string DisplayName { get { return userInfo.first_name; } }
        public long rateValue;
		public int level;
		public int place;
		
        public static RatingItem CreateFromHashtable(Hashtable rawItem)
        {
            RatingItem tmpRating = new RatingItem();
			
			// socId wins when present; otherwise the id is read from "member".
			if (rawItem.ContainsKey("socId")) {
				tmpRating.userInfo = MainScript.instance.userManager.GetOrCreateUser(Convert.ToString(rawItem["socId"]), false);
			} else {
				tmpRating.userInfo = MainScript.instance.userManager.GetOrCreateUser(Convert.ToString(rawItem["member"]), false);
			}
            // A missing key converts to 0; a non-numeric string throws FormatException.
            tmpRating.rateValue = Convert.ToInt64(rawItem["score"]);
			tmpRating.level = Convert.ToInt32(rawItem["level"]);
			tmpRating.place = Convert.ToInt32(rawItem["place"]);
            return tmpRating;
        }
		
		/// <summary>
		/// Releases the shared user record through userInfo.
		/// </summary>
		public void DestroyInstance()
		{
			userInfo.DestroyInstance();
		}
    }
}
