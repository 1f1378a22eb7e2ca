/*
 * Holds global and mission rating lists; DestroyInstance destroys every item in both and empties
 * them.
 */
using System.Collections.Generic;

namespace Ratings {
	public class RatingManager {
		public List<RatingItem> globalRating;
		public List<RatingItem> missionRating;
	
		public RatingManager() {
			globalRating = new List<RatingItem>();
			missionRating = new List<RatingItem>();
		}
	
		private void DestroyList(List<RatingItem> list) {
			foreach (RatingItem item in list) {
				item.DestroyInstance();
			}
			list.Clear();
		}
	
		public void DestroyInstance() {
			DestroyList(globalRating);
			DestroyList(missionRating);
		}
	}
}
