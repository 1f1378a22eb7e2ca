/*
 * Runs a card gamble: the player stakes the current Balance on a card colour or suit, preview
 * texts show twice or four times that stake, and the result card comes from the server. Each guess
 * button sets a guess id and state and sends an outgoing event; ServerReply then shows the card.
 * On a win the card pulses, moves into the history row, and nextStep re-enables the buttons; on a
 * loss the game closes after a second. ResetGame starts a session from a reply's history and
 * amount, and collect sends a request when there is a win and closes the game.
 */
using UnityEngine;
using System.Collections;
using Holoville.HOTween;
using System;

public class RiskGameView : BaseStandaloneGame
{   
    /// <summary>
    /// Number of history slots; initHistory expects children historyCardHolder0 to
    /// historyCardHolder4 under history.
    /// </summary>
    private const int MAX_CARD_HISTORY_AMOUNT = 5;  
    /// <summary>
    /// Used only for the preview texts in UpdateTexts: a Balance of 150 shows 300 for colour and
    /// 600 for suit.
    /// </summary>
    private const int COLOR_GAMBLE_MULTIPLIER = 2;
    private const int SUIT_GAMBLE_MULTIPLIER = 4;

    public CardView CardPrefab;
    /// <summary>
    /// Current stake and win amount, replaced by the riskAmount of each reply.
    /// </summary>
    public float Balance;
    /// <summary>
    /// Rounds won this session: reset to 0 by init and ResetGame, raised in nextStep once a won
    /// card reaches the history; tracking reports Step + 1 for the round in play.
    /// </summary>
    public int Step;

    private int[] _prewCards;
    
    private RiskGame.HistoryCardHolder[] _cardHolders;
    private RiskGame.RiskGameGambleState _gambleState;
    private int _gambleId;
    private CardView _currentCard;
    /// <summary>
    /// The reply's HasRisk flag, read by cardShowed to choose the win or loss path.
    /// </summary>
    private bool _win; 

    private RiskGame.RiskGameCardsNameDefiner cardsNameDefiner;

    private tk2dUIUpDownButton _collectButton;

    private tk2dUIUpDownButton _redColorGambleButton;
    private tk2dUIUpDownButton _blackColorGambleButton;
    private tk2dUIUpDownButton _clubsSuitGambleButton;
    private tk2dUIUpDownButton _spadesSuitGambleButton;
    private tk2dUIUpDownButton _heartsSuitGambleButton;
    private tk2dUIUpDownButton _diamondsSuitGambleButton;

    private tk2dTextMesh _balanceText;
    private BaseCounter _balanceCounter;
    private BaseCounterTextFieldController _balanceCounterTextController;
    private tk2dTextMesh _increaseColorText;
    private tk2dTextMesh _increaseSuitText;

    /// <summary>
    /// Set by ServerReply and ResetGame; the collect button reads it to decide whether to send a
    /// collect request.
    /// </summary>
    private RiskGameReply _lastReply;

    /// <summary>
    /// The large card slot; hidden while a result card sits in its place and shown again in
    /// nextStep.
    /// </summary>
    private GameObject _cardHolder;

    void Start()
    {
        RequestInitialization();
        pIgnoreAutoDisableDispatch = true;
    }

    /// <summary>
    /// Finds and wires each child control, then calls init, which needs the balance text and
    /// history holders found here.
    /// </summary>
    protected override void InitInstance()
    {
        base.InitInstance();
        Debug.Log("INIT NEW INSTANCE! ++++++++++++++++++++");
        _collectButton = transform.FindChild("ui/downText/plashka/collectButton").GetComponent<tk2dUIUpDownButton>();

        _redColorGambleButton = transform.FindChild("ui/plashkaLeft/RedColorGambleButton").GetComponent<tk2dUIUpDownButton>();
        _blackColorGambleButton = transform.FindChild("ui/plashkaLeft/BlackColorGambleButton").GetComponent<tk2dUIUpDownButton>();
        _clubsSuitGambleButton = transform.FindChild("ui/plashkaRight/ClubsColorGambleButton").GetComponent<tk2dUIUpDownButton>();
        _spadesSuitGambleButton = transform.FindChild("ui/plashkaRight/SpadesColorGambleButton").GetComponent<tk2dUIUpDownButton>();
        _heartsSuitGambleButton = transform.FindChild("ui/plashkaRight/HeartsColorGambleButton").GetComponent<tk2dUIUpDownButton>();
        _diamondsSuitGambleButton = transform.FindChild("ui/plashkaRight/DiamondColorGambleButton").GetComponent<tk2dUIUpDownButton>();

        _balanceText = transform.FindChild("ui/downText/plashka/balanceTextHolder/balanceText").GetComponent<tk2dTextMesh>();
        _balanceCounter = gameObject.AddComponent<BaseCounter>();
        _balanceCounterTextController = gameObject.AddComponent<BaseCounterTextFieldController>();
        _balanceCounterTextController.Init(_balanceCounter, _balanceText);

        _increaseColorText = transform.FindChild("ui/plashkaLeft/textBack/reward").GetComponent<tk2dTextMesh>();
        _increaseSuitText = transform.FindChild("ui/plashkaRight/textBack/reward").GetComponent<tk2dTextMesh>();
        
        _cardHolder = transform.FindChild("cardHolder").gameObject;
        

        _collectButton.uiItem.OnClick += onColllectButtonClick;

        _redColorGambleButton.uiItem.OnClick += onRedColorButtonClick;
        _blackColorGambleButton.uiItem.OnClick += onBlackColorButtonClick;
        _clubsSuitGambleButton.uiItem.OnClick += onClubsSuitButtonClick;
        _spadesSuitGambleButton.uiItem.OnClick += onSpadesSuitButtonClick;
        _heartsSuitGambleButton.uiItem.OnClick += onHeartsSuitButtonClick;
        _diamondsSuitGambleButton.uiItem.OnClick += onDiamondsSuitButtonClick;

        // The history scale is the ratio of a small example card to the large card: a 60 by 90
        // example over a 120 by 180 card gives 0.5 by 0.5. It is a static field, so every CardView
        // shares it, and the example is deactivated first because Destroy only takes effect at the
        // end of the frame.
        GameObject smallCardIdetifer = transform.Find("SmallCardExample").gameObject;
        Bounds smallCardBounds = smallCardIdetifer.GetComponent<tk2dSprite>().GetBounds();
        float width = smallCardBounds.size.x;
        float height = smallCardBounds.size.y;

        Bounds largeBounds = _cardHolder.GetComponentInChildren<tk2dSprite>().GetBounds();
        float largeWidth = largeBounds.size.x;
        float largeHeight = largeBounds.size.y;

        CardView.historyCardScale = new Vector2();
        CardView.historyCardScale.x = width / largeWidth;
        CardView.historyCardScale.y = height / largeHeight;

        smallCardIdetifer.SetActive(false);
        Destroy(smallCardIdetifer);

        Debug.Log("scale: " + CardView.historyCardScale.ToString ());

        Debug.Log("collect button: " + _collectButton);
        Debug.Log("uiItem: " + _collectButton.uiItem); 

		init();
    }

    /// <summary>
    /// Replaces Balance with the new amount, places the new card over the large slot, hides the
    /// slot, and continues in cardShowed once the card's show animation ends.
    /// </summary>
    public void SetCardResult(RiskGame.Card card, bool win, long coins = 0)
    {
        Balance = coins;
        _win = win;

        _currentCard = createCard(card);
        _currentCard.transform.position = _cardHolder.transform.position;
        _cardHolder.SetActive(false);

        _currentCard.CardShowedAction = cardShowed;
        _currentCard.PlayAnimShowing();

    }

    /// <summary>
    /// On a win the card grows to 1.1 over half a second, shrinks back in showWinAnime and then
    /// goes to the history; on a loss the game closes after one second. Step is not yet raised
    /// here, so the tracked step is Step + 1.
    /// </summary>
    private void cardShowed()
    {
        Hashtable gambleResult = new Hashtable();
        gambleResult.Add("step", (Step + 1));
        gambleResult.Add("win_amount", Balance);
        
        if (_win)
        {
            HOTween.To(_currentCard.transform, 0.5f, new TweenParms()
                .Prop("localScale", new Vector3(1.1f, 1.1f, 1f))
                .OnComplete(showWinAnime)
            );
            
            SoundManager.Instance.playSfx("wheel_slot_unlocked");
            gambleResult.Add("result", "win");
        } else
        {		
            gambleResult.Add("result", "lose");
            SoundManager.Instance.playSfx("bonusLose");
            StartCoroutine(DelayedCloseGame(1f));
        }

        TrackersModel.Instance.DoSimpleTrack("slot:gamble:result", gambleResult, "slot");
    }

    /// <summary>
    /// With no delay the wait is skipped; the shown card is hidden before the game deactivates.
    /// </summary>
    private IEnumerator DelayedCloseGame(float secondsDelay = 0f)
    {
        if (secondsDelay > 0f) {
            yield return new WaitForSeconds(secondsDelay);
        }
        if (_currentCard != null) {
            _currentCard.gameObject.SetActive(false);
        }
        DeactivateWithEvent();
    }

    /// <summary>
    /// The names definer must exist before createCard runs, and the balance text is cleared so
    /// UpdateTexts writes it directly instead of starting a counter animation.
    /// </summary>
    private void init()
    {       
        Step = 0;
        cardsNameDefiner = new RiskGame.RiskGameCardsNameDefiner();

        initHistory();
        
        _balanceText.text = string.Empty;

        UpdateTexts();

        SetSortingLayer("MostTop");
        DispatchActiveStatus();
    }

    private void initHistory()
    {
        _prewCards = new int[MAX_CARD_HISTORY_AMOUNT];
        _cardHolders = new RiskGame.HistoryCardHolder[MAX_CARD_HISTORY_AMOUNT];

        for (int i = 0; i < MAX_CARD_HISTORY_AMOUNT; i++)
        {
            _cardHolders[i] = transform.FindChild("history/historyCardHolder" + i).gameObject.AddComponent<RiskGame.HistoryCardHolder>();
            _cardHolders[i].Init(i);
            _prewCards[i] = 0;
        }
    }

    /// <summary>
    /// Hides each holder, then fills them from slot 0 with the reply's cards shown small;
    /// historyCards must not be longer than _cardHolders.
    /// </summary>
    private void SetHistory(int[] historyCards)
    {
        Debug.Log("Init history for risk game: " + historyCards.Length); 
        for(int i=0; i<this._cardHolders.Length; ++i)
        {
            _cardHolders[i].HideSmallCard(); 
            _cardHolders[i].gameObject.SetActive(false);  
        }
            
        for(int i=0; i<historyCards.Length; ++i)
        {
            _cardHolders[i].gameObject.SetActive(true);
            var card = new RiskGame.Card(historyCards[i]);
            var view = createCard(card);
            view.SwapToSmallCard(); 
            _cardHolders[i].SetSmallCard(view.gameObject); 
        }
    }

    /// <summary>
    /// An empty balance text is written at once with a dollar prefix; otherwise the running counter
    /// is stopped and the text controller moves it to the new Balance.
    /// </summary>
    private void UpdateTexts()
    {
        if (_balanceText.text == string.Empty)
        {
			_balanceText.text = "$ " + StringUtils.GetStringWithSeparator(Balance, 3, " " );
        } else 
        {
            _balanceCounter.StopWork(true);
            _balanceCounterTextController.SetValue(Balance, true);
        }
        
        _increaseColorText.text = StringUtils.GetStringWithSeparator(Balance * COLOR_GAMBLE_MULTIPLIER, 3, " " );        
        _increaseSuitText.text = StringUtils.GetStringWithSeparator(Balance * SUIT_GAMBLE_MULTIPLIER, 3, " " );
    }
    
    /// <summary>
    /// Disables all buttons, sends a collect request only when the last reply's HasRisk is set, and
    /// closes the game either way. The tracked step is Step, the count of rounds won.
    /// </summary>
    private void onColllectButtonClick()
    {    
        setEnabledAllButton(false);   
        
        if(_lastReply != null && _lastReply.HasRisk)
        {
            var eventParams = new Hashtable();                
            eventParams.Add(RiskRequestKeys.COLLECT, true);
            DispatchOutgoingEvent(eventParams);
        }
        
        DeactivateWithEvent();

        SoundManager.Instance.playSfx("click");

		Hashtable eventCollect = new Hashtable();
		eventCollect.Add ("win_amount", Balance);
		eventCollect.Add ("step", Step);
		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:collect", "slot", eventCollect));
    }

    private void onRedColorButtonClick()
    {
        // doGamble reads both the id and the state, so they are set first; the tracking payload
        // uses the Balance staked before any reply.
        _gambleId = 1;
        _gambleState = RiskGame.RiskGameGambleState.COLOR_RED;
        
        doGamble();

		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:bet", "slot", getGambleTrackPayload ("red")));
    }

    private void onBlackColorButtonClick()
    {
        _gambleId = 0;
        _gambleState = RiskGame.RiskGameGambleState.COLOR_BLACK;
        
        doGamble();

		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:bet", "slot", getGambleTrackPayload ("black")));
    }
    
    private void onClubsSuitButtonClick()
    {
        _gambleId = 3;
        _gambleState = RiskGame.RiskGameGambleState.SUIT_CLUBS;
        
        doGamble();

		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:bet", "slot", getGambleTrackPayload ("clubs")));
    }

    private void onSpadesSuitButtonClick()
    {
        _gambleId = 1;
        _gambleState = RiskGame.RiskGameGambleState.SUIT_SPADES;

        doGamble();

		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:bet", "slot", getGambleTrackPayload ("spades")));
    }
    private void onHeartsSuitButtonClick()
    {
        _gambleId = 2;
        _gambleState = RiskGame.RiskGameGambleState.SUIT_HEARTS;
        
        doGamble();

		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:bet", "slot", getGambleTrackPayload ("hearts")));
    }

    private void onDiamondsSuitButtonClick()
    {
        _gambleId = 4;
        _gambleState = RiskGame.RiskGameGambleState.SUIT_DIAMONDS;
        
        doGamble();

		TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:bet", "slot", getGambleTrackPayload ("diamonds")));

    }
    
    /// <summary>
    /// Sends nothing when Balance is 0 or less, leaving the buttons enabled. Red and black send the
    /// suffix "Color" and guess type "color", each suit sends "Suit" and "suit", together with
    /// _gambleId; the buttons then stay disabled until nextStep or ResetGame enables them.
    /// </summary>
    private void doGamble()
    {
        SoundManager.Instance.playSfx("click");

        if (Balance > 0)
        {
            _balanceCounter.StopWork(true);
            setEnabledAllButton(false);

            var eventParams = new Hashtable();         

            string requestSuffix = (_gambleState == RiskGame.RiskGameGambleState.COLOR_BLACK) || (_gambleState == RiskGame.RiskGameGambleState.COLOR_RED) ? "Color" : "Suit";
            string gambleType = requestSuffix.ToLower();

            eventParams.Add(RiskRequestKeys.REQUEST_SUFFIX, requestSuffix);
            eventParams.Add(RiskRequestKeys.GUESS_TYPE, gambleType);
            eventParams.Add(RiskRequestKeys.GUESS_ID, _gambleId);
            
            DispatchOutgoingEvent(eventParams);
        }
    }    
    
    /// <summary>
    /// Creates a card under this object named by its instance id, picks its look from the card's
    /// suit and number, and puts every child sprite on MostTop, the layer init gives the game.
    /// </summary>
    private CardView createCard(RiskGame.Card card)
    {
        var newCard = (Instantiate(CardPrefab) as CardView);
        newCard.name = "_CardView_" + newCard.GetInstanceID();
        newCard.transform.parent = this.transform;

        var cardName = cardsNameDefiner.GetCardNameBuySuitAndNumb(card.Suit, card.Numb);
        newCard.SetViewByName(cardName);

        tk2dBaseSprite[] sprites = newCard.gameObject.GetComponentsInChildren<tk2dBaseSprite>();
        for(int i = 0; i < sprites.Length; i++)
        {
            sprites[i].renderer.sortingLayerName = "MostTop";
        }

        return newCard;
    }

    private void setEnabledAllButton(bool enabled)
    {
        _collectButton.uiItem.enabled = enabled;
        _redColorGambleButton.uiItem.enabled = enabled;
        _blackColorGambleButton.uiItem.enabled = enabled;
        _clubsSuitGambleButton.uiItem.enabled = enabled;
        _spadesSuitGambleButton.uiItem.enabled = enabled;
        _heartsSuitGambleButton.uiItem.enabled = enabled;
        _diamondsSuitGambleButton.uiItem.enabled = enabled;
    }

    /// <summary>
    /// Frees slot 0 by shifting the row first, then sends the card there; CardShowedAction is
    /// reused so nextStep runs when the move ends.
    /// </summary>
    private void SendCardToHistory(BaseCounter counter = null)
    {
        shiftHistoryCards();
        _currentCard.CardShowedAction = nextStep;
        _currentCard.GoToHistory(_cardHolders[0]);
    }

    /// <summary>
    /// Walks from the last slot down so each card is copied before its own slot is overwritten:
    /// with cards in slots 0 and 1, slot 2 takes slot 1's card, then slot 1 takes slot 0's.
    /// </summary>
    private void shiftHistoryCards()
    {
        for(int i = _cardHolders.Length - 1; i> 0; i--)
        {
            if(!_cardHolders[i-1].IsEmpty)
            {
                _cardHolders[i].gameObject.SetActive(true);
                _cardHolders[i].SetSmallCard(_cardHolders[i-1].CardViewObject.gameObject);    
            }
        }
    }

    /// <summary>
    /// Puts the card, now small, in slot 0, counts the won round, and readies the buttons and the
    /// large slot for the next guess.
    /// </summary>
    private void nextStep()
    {
        _currentCard.SwapToSmallCard();
        _cardHolders[0].gameObject.SetActive(true);
        _cardHolders[0].SetSmallCard(_currentCard.gameObject);
        ++Step;
        
        setEnabledAllButton(true);
        _cardHolder.SetActive(true);
    }

    /// <summary>
    /// Replies of another type and collect replies are ignored; HasRisk becomes the win flag and
    /// riskAmount the new Balance.
    /// </summary>
    public override void ServerReply (object gameReply)
    {
        RiskGameReply reply = gameReply as RiskGameReply;

        if(reply != null && !reply.collectReply)
        {
            _lastReply = reply;
            var card = new RiskGame.Card(reply.resultCard);
            SetCardResult(card, _lastReply.HasRisk, reply.riskAmount); 
        }        
    }

    /// <summary>
    /// Starts a session: the counter is stopped and set to the new Balance so later animations
    /// start from it, and the text is cleared so UpdateTexts writes it directly.
    /// </summary>
    public override void ResetGame(object gameData)
    {   
        Debug.Log("Reset Game : " + GetInstanceID()); 
        RiskGameReply reply = gameData as RiskGameReply;

        Debug.Log("Reset Risk Game");  

        if(reply != null) 
        {   
            Step = 0;
            
            _cardHolder.SetActive(true); 
            SetHistory(reply.historyCards); 

            Balance = reply.riskAmount;
            
            if (Balance > 0)
            {
                // Coin and payline sounds are stopped only when there is an amount to gamble.
                SoundManager.Instance.stopSfx("coins_win");                
                SoundsConstant.StopAllPaylinesSounds();
            }
            
            _balanceCounter.StopWork(true);
            _balanceCounter.CurrentValue = Balance;
            _balanceText.text = string.Empty; 
            
            UpdateTexts();
            
            setEnabledAllButton(true);
             
            _lastReply = reply; 

			TrackersModel.Instance.DoTrack (new TrackParamsVO ("slot:gamble:start", "slot"));
        }
    }
    
    protected virtual void OnDestroy()
    {
        // _collectButton is set only in InitInstance, which also wires all seven handlers, so it
        // shows whether there is anything to remove.
        if (_collectButton != null) 
        {
            _collectButton.uiItem.OnClick -= onColllectButtonClick;
            
            _redColorGambleButton.uiItem.OnClick -= onRedColorButtonClick;
            _blackColorGambleButton.uiItem.OnClick -= onBlackColorButtonClick;
            _clubsSuitGambleButton.uiItem.OnClick -= onClubsSuitButtonClick;
            _spadesSuitGambleButton.uiItem.OnClick -= onSpadesSuitButtonClick;
            _heartsSuitGambleButton.uiItem.OnClick -= onHeartsSuitButtonClick;
            _diamondsSuitGambleButton.uiItem.OnClick -= onDiamondsSuitButtonClick;
        }

        base.OnDestroy();
    }

    private void showWinAnime()
    {
        HOTween.To(_currentCard.transform, 0.5f, new TweenParms()
            .Prop("localScale", new Vector3(1f, 1f, 1f))
            .OnComplete(afterWinAnime)
        );
    }

    /// <summary>
    /// Runs after the shrink animation; UpdateTexts animates the balance and refreshes the preview
    /// texts for the new Balance.
    /// </summary>
    private void afterWinAnime()
    { 
        SendCardToHistory();
        UpdateTexts();
    }

    /// <summary>
    /// bet is the Balance at the time of the guess, step the round in play and card the name of the
    /// guess.
    /// </summary>
    private Hashtable getGambleTrackPayload(string cardValue)
    {
        Hashtable gambleBetPayload = new Hashtable();
        gambleBetPayload.Add("bet", Balance);
        gambleBetPayload.Add("step", Step + 1);
        gambleBetPayload.Add("card", cardValue);

        return gambleBetPayload;
    }
}
