/*
 * Declares the data and avatar setters that each concrete rating row must implement.
 */
using UnityEngine;

namespace Popups.Items
{
	public abstract class AbstractRatingItem : AdvancedMonoBehaviour {
		public abstract void SetData(string userName, int place, int ratedValue);
		public abstract void SetAvatar();
	}
}
