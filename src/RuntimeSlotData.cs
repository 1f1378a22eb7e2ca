/*
 * Holds the open slot's runtime state: bets, the parsed spin result, slot level data and point
 * total, plus the free spin, bonus and risk flags. Changes are announced through updateEvent via
 * dispatchUpdate, and fullUpdateDispatch sends LEVEL then POINTS.
 */
using UnityEngine;
using System;
using System.Collections;

public class RuntimeSlotData
{

    private Bets _bets;
    public bool HasBigWin;
    private SpinResult _result;

    public SlotDescriptionData slotDescription;

	public int freeSpins;
	public bool hasBonus;
	public bool hasRisk;

	public RuntimeLevelData levelData;
    public long currSlotPoints;

    public event SlotDataUpdateHandler updateEvent;

    public RuntimeSlotData()
    {
        _bets = new Bets();
        _result = new SpinResult();
        levelData = new RuntimeLevelData();

        HasBigWin = false;
    }

    public Bets Bets
    {
        get
        {
            return _bets;
        }
    }

    public SpinResult Result
    {
        get
        {
            return _result;
        }
    }



    public void dispatchUpdate(SlotDataUpdateType type)
    {
        if (updateEvent != null)
        {
            updateEvent(type);
        }
    }
	
	public float GetXpProgress()
    {
        // Equal start and target return 0 instead of dividing by zero.
        if (levelData.targetPoints != levelData.startPoints)
        {
            // The inner division is integer division on longs; the result is then rounded, scaled
            // to steps of 0.01 and capped at 1. With start 100, target 300 and 150 points,
            // 100*50/200 = 25, which gives 0.25.
            return Math.Min(Mathf.Round(100 * (currSlotPoints - levelData.startPoints) / (levelData.targetPoints - levelData.startPoints)) / 100, 1);
        }

        return 0;
    }

	public void RefreshLevels(ArrayList newLevelData)
	{
		levelData.UpdateSlotLevelData (newLevelData);
	}

	public int GetSlotLevel()
	{
		return levelData.id;
	}

    public void fullUpdateDispatch()
    {
        dispatchUpdate(SlotDataUpdateType.LEVEL);
        dispatchUpdate(SlotDataUpdateType.POINTS);
    }

	/// <summary>
	/// Updates only the slot description's level; levelData is left unchanged here.
	/// </summary>
	public void SwitchToNextLevel(SlotLevelUpCommand command)
	{
		slotDescription.level = command.newLevelId;
	}
	
}
