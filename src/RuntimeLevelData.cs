/*
 * Holds a level's id, the points at which it started and the points needed to reach the next one.
 * It is filled from either user or slot level data, which use different keys, and advanced locally
 * on a level-up command.
 */
using System.Collections;


public class RuntimeLevelData
{
    public int id;
    public long targetPoints;
    public long startPoints;
	public Hashtable wheelData;

	public RuntimeLevelData()
    {
        id = 0;
        targetPoints = 0;
        startPoints = 0;
    }
	
    public void UpdateUserLevelData(ArrayList levelsArray)
    {
        Hashtable currLevelHash = null;
        Hashtable nextLevelHash = null;
        // if count > 2 lvl_up
        if (levelsArray.Count > 2)
        {
            // More than two entries means a level-up: entry 0 gives the start points and entry 1
            // the next level. With one or two entries only entry 0 is read, and startPoints
            // becomes 0.
            currLevelHash = levelsArray[0] as Hashtable;
            nextLevelHash = levelsArray[1] as Hashtable;
        } else
        {
            nextLevelHash = levelsArray[0] as Hashtable;
        }

        id = System.Convert.ToInt32(nextLevelHash["id"]);
        targetPoints = System.Convert.ToInt64(nextLevelHash["points"]);
        startPoints = (currLevelHash != null) ? System.Convert.ToInt64(currLevelHash["points"]) : 0;

		// Only the user variant reads wheel_data; the slot variant leaves wheelData as it was.
		wheelData = nextLevelHash ["wheel_data"] as Hashtable;
	}

    public void UpdateSlotLevelData(ArrayList levelsArray)
    {
        Hashtable currLevelHash = null;
        Hashtable nextLevelHash = null;
        // if count > 2 lvl_up
        if (levelsArray.Count > 2)
        {
            currLevelHash = levelsArray[0] as Hashtable;
            nextLevelHash = levelsArray[1] as Hashtable;
        }
        else
        {
            nextLevelHash = levelsArray[0] as Hashtable;
        }

        // Slot data uses the keys level and exp, where user data uses id and points.
        id = System.Convert.ToInt32(nextLevelHash["level"]);
        targetPoints = System.Convert.ToInt64(nextLevelHash["exp"]);
        startPoints = (currLevelHash != null) ? System.Convert.ToInt64(currLevelHash["exp"]) : 0;
    }

	public void SwitchToNextLevel(SlotLevelUpCommand newLevelData)
	{
		id = newLevelData.newLevelId;
		// The old target becomes the new start: a start of 100 and target of 250 with a new target
		// of 400 gives start 250 and target 400.
		startPoints = targetPoints;
		targetPoints = newLevelData.newLevelPoints;
	}
}
