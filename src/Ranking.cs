using UnityEngine;

public class Ranking : MonoBehaviour {
    public Ranking()
    {
    }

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
        string numberString = "" + rank;
        if (rank < 10)
            numberString = "0" + rank;
        return Resources.Load<Sprite>("green-" + numberString);
    }

    public static Sprite getRankIcon(string rank)
    {
        return getRankIcon(int.Parse(rank));
    }

    public static int xpForLevel(int level)
    {
        if(level >= maxLevel)
            return 0;
        
        if(level == 1)
            return (int)(levelOne);
        float test = levelOne;

        for(int i = 1; i < level; i++)
        {
            test = test * progressionRate;
        }
        
        return Mathf.RoundToInt(test);
    }

    public static int xpForNextLevel(int level)
    {
        int toNextLevel = xpForLevel(level + 1);
        return toNextLevel;
    }

    public static int xpToNextLevel(int level, int xp)
    {
        if(level >= maxLevel)
            return 0;

        int tempLevel = level + 1;
        return xpForLevel(tempLevel) - xp;
    }
}
