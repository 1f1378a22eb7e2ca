/*
 * Holds the per-line bet steps received from the server and an index into them. It exposes the
 * current bet, the total across MainScript.DEFAULT_LINES_AMOUNT lines, and methods that move the
 * index. Every index change goes through OnBetChanged, which compares against the last announced
 * index, so BetChanged fires only on a real change. UpdateBetsList forces a fresh announcement
 * when the list length changes. CurrentBet and the totals need a non-empty list.
 */
using System.Collections.Generic;

public class Bets
{
    public bool BetWasIncreased;
    public float PrevBet;



    private List<int> _currentBetsList;

    private int _currentBetIndex;
    private int _prevBetIndex;

    public Bets()
    {
        _currentBetsList = new List<int>();
    }

    public delegate void BetChangedHandler(int currentBet);

    public event BetChangedHandler BetChanged;

    public event BetChangedHandler BetListChanged;

    public List<int> BetList
    {
        get
        {
            return _currentBetsList;
        }
    }

    /// <summary>
    /// Fires BetChanged only when the index has moved since the last announcement, then records it.
    /// Setting _prevBetIndex to -1 beforehand forces a fire.
    /// </summary>
    public void OnBetChanged()
    {
        if (_currentBetIndex != _prevBetIndex)
        {
            _prevBetIndex = _currentBetIndex;
            if (BetChanged != null)
            {
                BetChanged(CurrentBet);
            }
        }
    }

    public void UpdateBetsList(System.Collections.ArrayList rawBets)
    {
        int prevBetsAmount = _currentBetsList.Count;
        _currentBetsList.Clear();
        for (int i = 0; i < rawBets.Count; i++)
        {
            _currentBetsList.Add(System.Convert.ToInt32(rawBets[i]));
        }
        
        // True whenever the new length differs from the old one, whether longer or shorter. A list
        // of the same length keeps the current index and raises no events, even if its values
        // changed.
        BetWasIncreased = (_currentBetsList.Count != prevBetsAmount)? true : false;
        if (BetWasIncreased)
        {
            _currentBetIndex = _currentBetsList.Count - 1;
            _prevBetIndex = -1;
            OnBetChanged();
            if (BetListChanged != null)
            {
                BetListChanged(CurrentBet);
            }
        }
    }

    public int CurrentBet
    {
        get
        {
            return _currentBetsList[_currentBetIndex];
        }
    }

    public string GetCurrentBetText()
    {
        return StringUtils.GetStringWithSeparator((string.Empty + (_currentBetsList[_currentBetIndex] * MainScript.DEFAULT_LINES_AMOUNT)), 3, " ");
    }

    public int TotalBet
    {
        get { return _currentBetsList[_currentBetIndex] * MainScript.DEFAULT_LINES_AMOUNT; }
    }

    public int SetMaxBet()
    {
        _currentBetIndex = _currentBetsList.Count - 1;
        OnBetChanged();
        return CurrentBet;
    }

    /// <summary>
    /// Scans the whole list, so with duplicate values the last match wins. An unknown value leaves
    /// the bet unchanged and returns the current one.
    /// </summary>
    public int SetBet(int newBetValue)
    {
        for (int i = 0; i < _currentBetsList.Count; i++)
        {
            if (_currentBetsList[i] == newBetValue)
            {
                _currentBetIndex = i;
                OnBetChanged();
            }
        }
        return CurrentBet;
    }

    public int IncreaseBet()
    {
        if (_currentBetIndex < _currentBetsList.Count - 1)
        {
            _currentBetIndex++;
        }

        OnBetChanged();
        return CurrentBet;
    }

    public int DecreaseBet()
    {
        if (_currentBetIndex > 0)
        {
            _currentBetIndex--;
        }

        OnBetChanged();
        return CurrentBet;
    }
	
	public bool CanReduceBet(double targetCoins)
	{
		return targetCoins >= (_currentBetsList [0] * MainScript.DEFAULT_LINES_AMOUNT);
	}
	
	/// <summary>
	/// Walks from the end down and picks the first bet whose total fits targetCoins, which is the
	/// largest fitting one when the list is ascending. For example, with bets 1, 5, 10,
	/// DEFAULT_LINES_AMOUNT of 20 and 150 coins: 200 is over 150 and 100 fits, so index 1 (bet 5)
	/// is chosen. Returns false and leaves the bet alone if even the first entry does not fit.
	/// </summary>
	public bool SetReducedBet(double targetCoins)
	{
		for(int i=_currentBetsList.Count-1; i>=0 ;i--)
		{
			if (_currentBetsList[i] * MainScript.DEFAULT_LINES_AMOUNT <= targetCoins)
			{
				_currentBetIndex = i;
				OnBetChanged();
				return true;
			}
		}
		
		return false;
	}

    public int GetMaxBet()
    {
        return _currentBetsList[_currentBetsList.Count - 1];
    }
}
