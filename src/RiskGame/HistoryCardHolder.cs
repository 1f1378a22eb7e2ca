/*
 * Holds one small card in the history row, reparenting the card under itself at zero offset, unit
 * scale and 180 degrees on y.
 */
using UnityEngine;
namespace RiskGame
{
	public class HistoryCardHolder : MonoBehaviour
	{
		public const int LAST_HOLDER_INDEX = 4;

		public int Id { get; set; }

		public bool IsEmpty { get; set; }

		public GameObject CardViewObject { get; set; }

		public void Init(int id)
		{
			Id = id;
			IsEmpty = true;
		}

		public void SetSmallCard(GameObject cardView)
		{
			// Only the holder with index 4 destroys its previous card first; other holders
			// overwrite the reference without destroying the old object.
			if (!IsEmpty && Id == LAST_HOLDER_INDEX && CardViewObject != null)
			{
				HideSmallCard();
			}
			CardViewObject = cardView;
			CardViewObject.transform.parent = base.transform;
			CardViewObject.transform.localPosition = new Vector3(0f, 0f, 0f);
			CardViewObject.transform.localScale = new Vector3(1f, 1f, 1f);
			Quaternion rotation = CardViewObject.transform.rotation;
			rotation.eulerAngles = new Vector3(0f, 180f, 0f);
			CardViewObject.transform.rotation = rotation;
			IsEmpty = false;
		}

		public void HideSmallCard()
		{
			// Does nothing when no card is held, leaving IsEmpty as it was.
			if (CardViewObject != null)
			{
				Object.Destroy(CardViewObject);
				CardViewObject = null;
				IsEmpty = true;
			}
		}
	}
}
