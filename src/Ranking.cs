/*
 * Maps a level to a rank icon in Resources and computes the XP each level needs. The requirement
 * starts at 30 and grows 20% per level, and is 0 at or above level 60.
 */
using UnityEngine;

public class Ranking : MonoBehaviour {
    public static float progressionRate = 1.2f;
    public static float levelOne = 30f;
    public static int maxLevel = 60;

    void Start ()
    {
    }
	
	void Update ()
    {
    }

    public static Sprite getRankIcon(int rank)
    {
        // Single digits are padded, so 7 loads "green-07" and 12 loads "green-12".
        string numberString = "" + rank;
        if (rank < 10)
            numberString = "0" + rank;
        return Resources.Load<Sprite>("green-" + numberString);
    }

    public static Sprite getRankIcon(string rank)
    {
        return getRankIcon(int.Parse(rank));
    }

    /// <summary>
    /// Level 3 gives 30 × 1.2 × 1.2 = 43.2, rounded to 43; level 2 gives 36.
    /// </summary>
    public static int xpForLevel(int level)
    {
        if(level >= maxLevel)
            return 0;
        
        if(level == 1)
            return (int)(levelOne);
        float xp = levelOne;

        for(int i = 1; i < level; i++)
        {
            xp = xp * progressionRate;
        }
        
        return Mathf.RoundToInt(xp);
    }

    public static int xpForNextLevel(int level)
    {
        return xpForLevel(level + 1);
    }

    public static int xpToNextLevel(int level, int xp)
    {
        if(level >= maxLevel)
            return 0;

        return xpForLevel(level + 1) - xp;
    }
}
