/*
 * Holds the leaderboard ID strings: one for the best score and one best-time ID for each of the
 * eight levels counted by User.getTotalLevelCount. The fields are static but not readonly, so any
 * code can reassign them.
 */
using UnityEngine;

public class LeaderboardID 
{
	public LeaderboardID()
	{
	}

    public static string Best_Score = "privedex.plane.s1.best.score";

    public static string Best_Time_Level1 = "privedex.plane.s1.best.time1";
    public static string Best_Time_Level2 = "privedex.plane.s1.best.time2";
    public static string Best_Time_Level3 = "privedex.plane.s1.best.time3";
    public static string Best_Time_Level4 = "privedex.plane.s1.best.time4";
    public static string Best_Time_Level5 = "privedex.plane.s1.best.time5";
    public static string Best_Time_Level6 = "privedex.plane.s1.best.time6";
    public static string Best_Time_Level7 = "privedex.plane.s1.best.time7";
    public static string Best_Time_Level8 = "privedex.plane.s1.best.time8";
}
