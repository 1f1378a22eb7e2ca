/*
 * Runs a pick-an-apple bonus round. Init turns the server result into a queue of per-pick
 * multipliers. On each tap of a glowing apple, the front of the queue decides whether a good apple
 * or a bad worm animates; then the win text flies up, the total updates, and the next pick opens,
 * until the queue is empty and endGame is called. Taps count only while _clickAvailable is true,
 * which StartBlinkItems sets between picks. Hint texts are chosen by their index in the order they
 * were added.
 */
using System.Collections.Generic;
using Holoville.HOTween;
using Holoville.HOTween.Core;
using SimpleJSON;
using UnityEngine;

public class WormBonusGame : BaseBonusGameView, Localization.IDynamicTextContainer
{
	// Локализуемые тексты
	const string WORM_CHOOSE_APPLE = "WORM_CHOOSE_APPLE";
	const string WORM_TASTY = "WORM_TASTY";
	const string WORM_CHOOSE_ANOTHER = "WORM_CHOOSE_ANOTHER";
	const string WORM_BAD_APPLE = "WORM_BAD_APPLE";

	// Методы интерфейса Localization.IDynamicTextContainer
	public Dictionary<string, string> GetDynamicTextsDictionary() {
		Dictionary<string,string> dict = new Dictionary<string, string>();
		dict.Add(WORM_CHOOSE_APPLE, "Choose an apple for me");
		dict.Add(WORM_TASTY, "Mmm... tasty!");
		dict.Add(WORM_CHOOSE_ANOTHER, "Choose one more");
		dict.Add(WORM_BAD_APPLE, "Oh no! There is someone inside my apple!");
		return dict;
	}
	public string GetDictionaryName() { return "WormBonusGame"; }
	string GetText(string key) { return Localization.LocalizeManager.instance.GetString(key); }

	// ЯБЛОКИ
	List<int> _apples; 

	// Текст выигрыша
	ScalingTextMesh _winTextMesh;

	// ТЕНЬ
	Color _blinkColor; // переменная для задания цвета АЛЬФА мигающих объектов (спрайтов тени)
	/// <summary>
	/// HOTween tweens this property by name, and each set pushes the new alpha to every glow
	/// sprite.
	/// </summary>
	public float setAlphaBlink { get { return _blinkColor.a; } set { _blinkColor.a = value; UpdateColorOfBlinked();} } 
	void UpdateColorOfBlinked()
	{
		foreach(tk2dSprite tmpSprite in _blinkItems)
		{
			tmpSprite.color = _blinkColor;
		}
	}
	List<tk2dSprite> _blinkItems; // массив спрайтов с тенью для анимации (чтобы не искать в компонентах компонент tk2dSprite через компонент tk2dUIItem каждый раз в процедуре мигания)
	void StopBlinkItems()
	{
		// Killing the stored tweener ends the BlinkIn and BlinkOut chain; the glows are hidden and
		// taps are blocked until StartBlinkItems runs.
		HOTween.Kill(_blinkTweener);
		_clickAvailable = false;
		SetEnabledForBlinked(false);
	}
	void StartBlinkItems()
	{
		// Alpha starts at zero so each round fades in from transparent.
		_blinkColor.a = 0f;
		UpdateColorOfBlinked();
		SetEnabledForBlinked(true);
		_clickAvailable = true;
		BlinkIn();
	}
	Tweener _blinkTweener;
	float _blinkTimeInOut = 0.75f;
	/// <summary>
	/// BlinkIn and BlinkOut call each other on completion, fading alpha from 0 to 0.5 and back
	/// every 0.75 seconds until the tweener is killed.
	/// </summary>
	void BlinkIn() { _blinkTweener = HOTween.To(this, _blinkTimeInOut, new TweenParms().NewProp("setAlphaBlink", 0.5f).OnComplete(new TweenDelegate.TweenCallback(BlinkOut))); }
	void BlinkOut() { _blinkTweener = HOTween.To(this, _blinkTimeInOut, new TweenParms().NewProp("setAlphaBlink", 0f).OnComplete(new TweenDelegate.TweenCallback(BlinkIn))); }
	void SetEnabledForBlinked(bool value) { foreach(tk2dSprite tmpSprite in _blinkItems) { tmpSprite.gameObject.SetActive(value); } }
	bool _clickAvailable; // Можно ли нажимать по яблокам

	// ЧЕРВЯЧЕК
	tk2dSpriteAnimator _happyWorm;
	GameObject _wormIdle;
	GameObject _wormWow;
	
	// КОД БОНУСНОЙ ИГРЫ
	public override void Init(JSONNode result, int bet)
	{
		base.Init(result, bet);
		_apples = new List<int>();
		// Only the first element's "got" array is read. For example, entries {win 5, mult 2} and
		// {win 0, mult 1} give [10, 0], and the 0 later means the worm.
		JSONArray gotArray = result.AsArray[0]["got"].AsArray;
		for (int i = 0; i < gotArray.Count; i++) _apples.Add(gotArray[i]["win"].AsInt * gotArray[i]["mult"].AsInt);
		InitInteractive();
	}

	void InitInteractive()
	{
		// Инициализация цветов и всех компонентов...
		_blinkColor = new Color(1f, 1f, 1f, 1f);
		GameObject tmpWinText = transform.Find("WinText").gameObject;
		_winTextMesh = tmpWinText.AddComponent<ScalingTextMesh>(); 
		_winTextMesh.gameObject.SetActive(false);

		// Инициализация подсказок
		_hint.AddedTexts(new List<string>() {
			GetText(WORM_CHOOSE_APPLE), GetText(WORM_TASTY), GetText(WORM_CHOOSE_ANOTHER), GetText(WORM_BAD_APPLE)
		});
		// The hint is centred horizontally and placed above the bottom edge of the visible world
		// rectangle, lifted by its own maximum height plus 0.2.
		GOUtils.SetGlobalPosTo(_hint.gameObject, 0f, MainScript.WorldScreenRectangle.yMin+_hint.MaxSize.y+0.2f, 0f, ModifyConstants.XY);
		_hint.SetTextByIndex(0);

		// Подготовка интерактивных элементов
		_blinkItems = new List<tk2dSprite>();
		Transform  applesRoot = transform.Find("Apples");
		tk2dUIItem tmpUIItem;
		for(int i=0; i<applesRoot.childCount; i++)
		{
			tmpUIItem = applesRoot.GetChild(i).GetComponent<tk2dUIItem>();
			tmpUIItem.OnClickUIItem += ItemClicked;
			_blinkItems.Add(tmpUIItem.transform.Find("Glow").gameObject.GetComponent<tk2dSprite>());
		}
		
		// Подготовка червяка
		_wormIdle = transform.Find("Worm/WormIdle").gameObject;
		_wormWow = transform.Find("Worm/WormWow").gameObject;
		_happyWorm = transform.Find("Worm/WormAnimated").GetComponent<tk2dSpriteAnimator>();
		_wormWow.SetActive(false);
		_happyWorm.gameObject.SetActive(false);

		// Все готово - минута славы...
		StartBlinkItems();
	}

	// обработка события нажатия на яблоко
	void ItemClicked(tk2dUIItem clickedItem)
	{
		if(!_clickAvailable) return;
		
		StopBlinkItems();
		_clickAvailable = false;
        clickedItem.OnClickUIItem -= ItemClicked;
		// StopBlinkItems has just deactivated every glow, so the glow dropped here stays hidden;
		// since its handler is also gone, the apple can't be picked again.
		_blinkItems.Remove(clickedItem.transform.Find("Glow").gameObject.GetComponent<tk2dSprite>());
		
		tk2dSpriteAnimator curAnimator;
		// нажали на яблоко
		if(_apples[0] > 0) 
		{
			curAnimator = clickedItem.transform.Find("Apple").GetComponent<tk2dSpriteAnimator>();
		}
		// нажали на яблоко с жуком
		else
		{
			curAnimator = transform.Find("BadWorm").GetComponent<tk2dSpriteAnimator>();
			// The single BadWorm object is moved onto the tapped apple, with scale, rotation and
			// local offset reset so that it sits the same way on any apple.
			curAnimator.transform.parent = clickedItem.transform;
			GOUtils.SetObjectScale(curAnimator.transform, 1f, 1f, 1f, ModifyConstants.XY);
			Quaternion curQuaternion = curAnimator.transform.localRotation; curQuaternion.eulerAngles = new Vector3(0f, 0f, 0f); curAnimator.transform.localRotation = curQuaternion; // обнуляем угол поворота
			GOUtils.SetLocalPosTo(curAnimator.gameObject, -0.66f, 0.61f, 0f, ModifyConstants.XY);
		}
		_hint.gameObject.SetActive(false);
		AnimateTargetAnimation(curAnimator);
	}


	// проигрывание анимации и последующие манипуляции с объектом delegate
	void AnimateTargetAnimation (tk2dSpriteAnimator targetAnimator)
	{
		// The handler is added for each play and removed when it fires, so a reused animator
		// doesn't call it twice.
		targetAnimator.AnimationCompleted += TargetAnimationDone;
		targetAnimator.Play ();
	}

	// анимация яблока или жука закончена - считаем выигрыш и переходим к следующему шагу
	void TargetAnimationDone(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		animator.AnimationCompleted -= TargetAnimationDone;
		_hint.gameObject.SetActive(true);
		_wormIdle.SetActive(false);
		
		float startDelayValue = 0f;

		// получено яблоко
		if(_apples[0] > 0)
		{
			SoundManager.Instance.playSfx("bonusWin");
			_hint.SetTextByIndex(1);
			// The win is the multiplier times the bet: a multiplier of 10 with a bet of 50 gives
			// 500, which is shown as "+500" and added to the total.
			float curDelta = _apples[0]*_bet;
			_totalWin += curDelta;

			_winTextMesh.SetScaledText("+"+curDelta);
			_happyWorm.gameObject.SetActive(true);
			_happyWorm.AnimationCompleted += HappyWormAnimationCompleted;
			_happyWorm.Play();
			GOUtils.SetGlobalPosTo(_winTextMesh.gameObject, animator.transform.position.x, animator.transform.position.y, 0f, ModifyConstants.XY);
		}

		// получен жук
		else
		{
			_wormWow.SetActive(true);
			SoundManager.Instance.playSfx("bonusLose");
			_hint.SetTextByIndex(3);
			startDelayValue = 1.2f;
			// A worm pick waits 1.2 seconds, and the win text is parked above the top edge so its
			// flight happens out of view.
			GOUtils.SetGlobalPosTo(_winTextMesh.gameObject, 0f, MainScript.WorldScreenRectangle.yMax+1f, 0f, ModifyConstants.XY);
		}

		// Запускаем анимацию текста выигрыша и его подсчет
		_apples.RemoveAt(0);
		FlyResultObject(_winTextMesh.transform, startDelayValue);
	}

	// счастливость червяка закончилась
	private void HappyWormAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		_happyWorm.AnimationCompleted -= HappyWormAnimationCompleted;
		_happyWorm.gameObject.SetActive(false);
		_wormIdle.SetActive(true);
	}
	
	// начинаем анимацию надписи выигрыша
	void FlyResultObject(Transform flyObject, float delayValue = 0f) 
	{ 
		UpdateTotalWin (); 
		flyObject.gameObject.SetActive(true);
		// The text rises one unit over 1.2 seconds after the delay, then ObjectFlightEnd hides it
		// and moves on.
		HOTween.To(flyObject, 1.2f, new TweenParms().NewProp("position", new Vector3(flyObject.position.x, flyObject.position.y+1f, flyObject.position.z)).OnComplete(new TweenDelegate.TweenCallback(ObjectFlightEnd)).Delay(delayValue));
	}	
	void ObjectFlightEnd() 
	{ 
		_winTextMesh.gameObject.SetActive(false);
		ReadyToNextStep(); 
	}
	
	// переход к следующему приготовленному шагу
	void ReadyToNextStep()
	{
		// While entries remain, the blinking and taps resume under the "choose one more" hint; an
		// empty queue hides the hint and ends the game.
		if (_apples.Count>0)
		{
			_hint.SetTextByIndex(2);
			_clickAvailable = true;
			StartBlinkItems();
		}
		else 
		{ 
			_hint.gameObject.SetActive(false);
			endGame(); 
		}
	}
}
