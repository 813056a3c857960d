using System;
using UnityEngine;

namespace BaaBaaPlane
{
    /// <summary>
    /// The player's saved progress behind the UserDefaults keys, plus values kept for this run only.
    /// Fighters and levels are numbered from 1.
    /// </summary>
    public class UserDataMgr
    {
        static UserDataMgr _instance;

        public static UserDataMgr Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = new UserDataMgr();
                }
                return _instance;
            }
        }

        /// <summary>
        /// Raised with the new gold count after every change.
        /// </summary>
        public event Action<int> GoldUpdateEvent;

        /// <summary>
        /// Gold just added, shown by the add-gold popup.
        /// </summary>
        public int curAddGoldCount;

        /// <summary>
        /// Seconds the last boss took to beat.
        /// </summary>
        public float curBossPassTime;

        /// <summary>
        /// Set when the revive ad was watched, so the end-of-run ad is owed.
        /// </summary>
        public bool isPlayRewardOnGameEnd;

        /// <summary>
        /// True until the main panel has been entered once in this run.
        /// </summary>
        public bool isFirstEntryMainPanel = true;

        public int GetCurUnlockLevelIndex()
        {
            return PlayerPrefs.GetInt(UserDefaults.Cur_Unlock_Level_Index);
        }

        public void UpdateCurUnlockLevelIndex(int levelIndex)
        {
            PlayerPrefs.SetInt(UserDefaults.Cur_Unlock_Level_Index, levelIndex);
            PlayerPrefs.Save();
        }

        public bool CheckLevelIsUnlocked(int levelIndex)
        {
            return levelIndex <= GetCurUnlockLevelIndex();
        }

        public int GetCurPlayerIndex()
        {
            return PlayerPrefs.GetInt(UserDefaults.Cur_Player_Index);
        }

        public void UpdateCurPlayerIndex(int playerIndex)
        {
            PlayerPrefs.SetInt(UserDefaults.Cur_Player_Index, playerIndex);
            PlayerPrefs.Save();
        }

        static string PlayerClassKey(int playerIndex)
        {
            return "Player" + playerIndex + "_Class";
        }

        public int GetPlayerClass(int playerIndex)
        {
            return PlayerPrefs.GetInt(PlayerClassKey(playerIndex));
        }

        public void UpdatePlayerClass(int playerIndex, int playerClass)
        {
            PlayerPrefs.SetInt(PlayerClassKey(playerIndex), playerClass);
            PlayerPrefs.Save();
        }

        public bool IsGuidedUpgrade()
        {
            return PlayerPrefs.GetInt(UserDefaults.Is_Guided_Upgrade) == 1;
        }

        public void SetGuidedUpgrade()
        {
            PlayerPrefs.SetInt(UserDefaults.Is_Guided_Upgrade, 1);
            PlayerPrefs.Save();
        }

        public int GetUserGold()
        {
            return PlayerPrefs.GetInt(UserDefaults.User_Gold_Count);
        }

        public bool CheckUserGoldIsEnough(int needGold)
        {
            return GetUserGold() >= needGold;
        }

        /// <summary>
        /// Adds delta (negative to spend) to the saved gold and tells the listeners.
        /// </summary>
        public void UpdateUserGold(int delta)
        {
            int gold = GetUserGold() + delta;
            PlayerPrefs.SetInt(UserDefaults.User_Gold_Count, gold);
            PlayerPrefs.Save();
            if (GoldUpdateEvent != null)
            {
                GoldUpdateEvent(gold);
            }
        }

        public int GetUserBombCount()
        {
            return PlayerPrefs.GetInt(UserDefaults.User_Bomb_Count);
        }

        /// <summary>
        /// Adds delta to the saved bombs; returns the new count.
        /// </summary>
        public int UpdateUserBombCount(int delta)
        {
            int count = GetUserBombCount() + delta;
            PlayerPrefs.SetInt(UserDefaults.User_Bomb_Count, count);
            PlayerPrefs.Save();
            return count;
        }

        public void AddCurLaunchCount()
        {
            PlayerPrefs.SetInt(UserDefaults.Cur_Launch_Count, GetCurLaunchCount() + 1);
            PlayerPrefs.Save();
        }

        public int GetCurLaunchCount()
        {
            return PlayerPrefs.GetInt(UserDefaults.Cur_Launch_Count);
        }

        public int GetLaunchHintID()
        {
            return PlayerPrefs.GetInt(UserDefaults.Launch_Hint_Id);
        }

        public void UpdateLaunchHintID(int id)
        {
            PlayerPrefs.SetInt(UserDefaults.Launch_Hint_Id, id);
            PlayerPrefs.Save();
        }

        public int GetRatedVersion()
        {
            return PlayerPrefs.GetInt(UserDefaults.Rated_Version);
        }
    }
}
