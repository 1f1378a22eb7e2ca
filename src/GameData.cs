/*
 * Groups the runtime user data, current slot data, slot list and pending lobby slot command, and
 * finds or orders slot descriptions. SortSlotList orders slotList in place with CompareSlots,
 * which falls back to SimpleCompareSlots. slotList is not created here, so it must be assigned
 * before any lookup or sort.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

public class GameData
{
    public RuntimeUserData user;
    public RuntimeSlotData slotData;
    public List<SlotDescriptionData> slotList;

    public SlotOpenCommand openSlotOnLobby;
    //  used in state machine to decide new states
    public string CurrentState;

    public GameData()
    {
        user = new RuntimeUserData();
        slotData = new RuntimeSlotData();
    }

    /// <summary>
    /// Linear search that returns the first slot with that id, or null.
    /// </summary>
    public SlotDescriptionData GetSlotDescription(int slotId)
    {
        for (int i = 0; i < slotList.Count; i++)
        {
            if (slotList[i].id == slotId)
            {
                return slotList[i];
            }
        }

        return null;
    }

    public void SortSlotList()
    {
        slotList.Sort(CompareSlots);
    }

    /// <summary>
    /// Opened slots come before closed ones. Among opened slots, those with mobile resources come
    /// first, and of those the ones GlobalResScript reports as downloaded; remaining ties go to
    /// SimpleCompareSlots. Closed slots are ordered only by ascending id. The result runs: opened
    /// and downloaded, opened and not downloaded, opened without mobile resources, then closed
    /// slots by id, such as 2 then 5.
    /// </summary>
    private int CompareSlots(SlotDescriptionData slot1, SlotDescriptionData slot2)
    {
        if (slot1.opened && !slot2.opened)
        {
            return -1;
        }

        if (!slot1.opened && slot2.opened)
        {
            return 1;
        }

        if (slot1.opened)
        {
            if (slot1.hasMobileResources && !slot2.hasMobileResources)
            {
                return -1;
            }

            if (!slot1.hasMobileResources && slot2.hasMobileResources)
            {
                return 1;
            }

            if (slot1.hasMobileResources)
            {
                bool inCache1 = GlobalResScript.instance.IsSlotDownloaded(slot1.id);
                bool inCache2 = GlobalResScript.instance.IsSlotDownloaded(slot2.id);

                if (inCache1 && !inCache2)
                {
                    return -1;
                }

                if (!inCache1 && inCache2)
                {
                    return 1;
                }
            }
        } else
        {
            if (slot1.id < slot2.id)
            {
                return -1;
            }

            if (slot1.id > slot2.id)
            {
                return 1;
            }

            return 0;
        }

        return SimpleCompareSlots(slot1, slot2);
    }

    /// <summary>
    /// Higher level comes first, then lower openOrder; a match on both gives 0.
    /// </summary>
    private int SimpleCompareSlots(SlotDescriptionData slot1, SlotDescriptionData slot2)
    {
        if (slot1.level > slot2.level)
        {
            return -1;
        }

        if (slot1.level < slot2.level)
        {
            return 1;
        }

        if (slot1.openOrder < slot2.openOrder)
        {
            return -1;
        }

        if (slot1.openOrder > slot2.openOrder)
        {
            return 1;
        }

        return 0;
    }
}
