/*
 * Names the PlayerPrefs keys for saved progress. CheckUserDefaults, called from
 * Application.Initialize at start-up, writes a default only for each key that does not exist yet,
 * so a returning player's values are never reset, and then saves once.
 */
using UnityEngine;
using BaaBaaPlane.Env;
using CalvaLor;


public class UserDefaults
{
    public static string Cur_Unlock_Level_Index = "Cur_Unlock_Level_Index";
    /// <summary>
    /// The field name and the stored key differ: the value lives under "Cur_Fighter_Index".
    /// </summary>
    public static string Cur_Player_Index = "Cur_Fighter_Index";
    public static string Player1_Class = "Player1_Class";
    public static string Player2_Class = "Player2_Class";
    public static string Player3_Class = "Player3_Class";
    public static string Player4_Class = "Player4_Class";
    public static string Player5_Class = "Player5_Class";

    public static string User_Gold_Count = "User_Gold_Count";
    public static string User_Bomb_Count = "User_Bomb_Count";
    public static string User_Best_Score = "User_Best_Score";//历史最高分记录

    public static string Cur_Launch_Count = "Cur_Launch_Count";
    public static string Launch_Hint_Id = "Launch_Hint_Id";
    public static string Rated_Version = "Rated_Version";

    /// <summary>
    /// Boss times are written with SetFloat, while every other key here is written with SetInt, so
    /// these must be read with GetFloat.
    /// </summary>
    public static string Boss1_Best_Time = "Boss1_Best_Time";
    public static string Boss2_Best_Time = "Boss2_Best_Time";
    public static string Boss3_Best_Time = "Boss3_Best_Time";
    public static string Boss4_Best_Time = "Boss4_Best_Time";
    public static string Boss5_Best_Time = "Boss5_Best_Time";
    public static string Boss6_Best_Time = "Boss6_Best_Time";
    public static string Boss7_Best_Time = "Boss7_Best_Time";
    public static string Boss8_Best_Time = "Boss8_Best_Time";

    public static string Is_No_Ads = "Is_No_Ads"; //是否已经购买了取消广告

    public static string Is_Guided_Upgrade = "Is_Guided_Upgrade"; //是否已经经过了指引升级

    public UserDefaults()
    {
    }

    /// <summary>
    /// 检查userdefaults是否存在，如果不存在则自动创建
    /// </summary>
    public static void CheckUserDefaults()
    {
        // A key that already exists is left alone. A player holding 1200 gold keeps it, while a
        // fresh install starts with 500 gold, 2 bombs, unlock level index 1 and player index 1.
        if (!PlayerPrefs.HasKey(Cur_Unlock_Level_Index))
        {
            PlayerPrefs.SetInt(Cur_Unlock_Level_Index, 1);
        }
        if (!PlayerPrefs.HasKey(Cur_Player_Index))
        {
            PlayerPrefs.SetInt(Cur_Player_Index, 1);
        }
        // Player1_Class starts at 1, while Player2_Class through Player5_Class start at 0.
        if (!PlayerPrefs.HasKey(Player1_Class))
        {
            PlayerPrefs.SetInt(Player1_Class, 1);
        }
        if (!PlayerPrefs.HasKey(Player2_Class))
        {
            PlayerPrefs.SetInt(Player2_Class, 0);
        }
        if (!PlayerPrefs.HasKey(Player3_Class))
        {
            PlayerPrefs.SetInt(Player3_Class, 0);
        }
        if (!PlayerPrefs.HasKey(Player4_Class))
        {
            PlayerPrefs.SetInt(Player4_Class, 0);
        }
        if (!PlayerPrefs.HasKey(Player5_Class))
        {
            PlayerPrefs.SetInt(Player5_Class, 0);
        }
        if (!PlayerPrefs.HasKey(User_Gold_Count))
        {
            PlayerPrefs.SetInt(User_Gold_Count, 500);
        }
        if (!PlayerPrefs.HasKey(User_Bomb_Count))
        {
            PlayerPrefs.SetInt(User_Bomb_Count, 2);
        }
        if (!PlayerPrefs.HasKey(User_Best_Score))
        {
            PlayerPrefs.SetInt(User_Best_Score, 0);
        }
        if (!PlayerPrefs.HasKey(Cur_Launch_Count))
        {
            PlayerPrefs.SetInt(Cur_Launch_Count, 0);
        }
        if (!PlayerPrefs.HasKey(Launch_Hint_Id))
        {
            // Launch_Hint_Id and Rated_Version start at -1; for Launch_Hint_Id this equals the
            // default ServerConfig.lauchHintID.
            PlayerPrefs.SetInt(Launch_Hint_Id, -1);
        }
        if (!PlayerPrefs.HasKey(Rated_Version))
        {
            PlayerPrefs.SetInt(Rated_Version, -1);
        }


        if (!PlayerPrefs.HasKey(Boss1_Best_Time))
        {
            // -1 is written as a float and is the starting value for all eight boss times.
            PlayerPrefs.SetFloat(Boss1_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss2_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss2_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss3_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss3_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss4_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss4_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss5_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss5_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss6_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss6_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss7_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss7_Best_Time, -1);
        }
        
        if (!PlayerPrefs.HasKey(Boss8_Best_Time))
        {
            PlayerPrefs.SetFloat(Boss8_Best_Time, -1);
        }

        // Is_No_Ads and Is_Guided_Upgrade are stored as int flags that start at 0.
        if (!PlayerPrefs.HasKey(Is_No_Ads))
        {
            PlayerPrefs.SetInt(Is_No_Ads, 0);
        }

        if (!PlayerPrefs.HasKey(Is_Guided_Upgrade))
        {
            PlayerPrefs.SetInt(Is_Guided_Upgrade, 0);
        }
        // A single Save after all writes flushes the new defaults to disk, instead of relying on
        // PlayerPrefs to save when the application quits.
        PlayerPrefs.Save();
    }
}
