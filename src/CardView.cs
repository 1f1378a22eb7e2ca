/*
 * Shows a playing card as a tk2d sprite and animates it with HOTween. A set-view call stores the
 * sprite name, and SwapToSmallCard later reuses that stored name with the small collection, so a
 * set call must come first. Both tweens last one second and end by invoking CardShowedAction when
 * one is set.
 */
using System;
using Holoville.HOTween;
using RiskGame;
using UnityEngine;
public class CardView : MonoBehaviour
{
	private const string CARD_BIG_PREFIX = "big-";

	private const string CARD_SMALL_PREFIX = "small_";

	/// <summary>
	/// Shared by every card; GoToHistory scales to its x and y and keeps z at 1.
	/// </summary>
	public static Vector2 historyCardScale;

	public tk2dSprite card;

	public tk2dSpriteCollection SmallCardSpriteCollection;

	public Action CardShowedAction { get; set; }

	public string SpriteName { get; set; }

	public void SetViewByName(string spriteName)
	{
		SpriteName = spriteName;
		card.SetSprite(CARD_BIG_PREFIX + spriteName);
	}

	public void SetSmallViewByName(string spriteName)
	{
		SpriteName = spriteName;
		card.SetSprite(SmallCardSpriteCollection.spriteCollection, CARD_SMALL_PREFIX + SpriteName);
	}

	public void SwapToSmallCard()
	{
		card.SetSprite(SmallCardSpriteCollection.spriteCollection, CARD_SMALL_PREFIX + SpriteName);
		// Removes the card's "back" child, so this can only succeed once per card.
		UnityEngine.Object.Destroy(transform.FindChild("back").gameObject);
	}

	public void PlayAnimShowing()
	{
		// Turns the card to -180 degrees on y over one second, showing its face, then fires the
		// callback.
		HOTween.To(base.transform, 1f, new TweenParms().Prop("rotation", new Vector3(0f, -180f, 0f)).OnComplete(cardShowed));
	}

	public void GoToHistory(HistoryCardHolder cardHolder)
	{
		// Shares the same completion callback as the flip, so listeners cannot tell the two tweens
		// apart.
		HOTween.To(base.transform, 1f, new TweenParms().Prop("localScale", new Vector3(historyCardScale.x, historyCardScale.y, 1f)).Prop("position", cardHolder.transform.position).OnComplete(cardShowed));
	}

	private void cardShowed()
	{
		if (CardShowedAction != null)
		{
			CardShowedAction();
		}
	}
}
