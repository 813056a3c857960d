using BaaBaaPlane.Env;
using UnityEngine;

namespace BaaBaaPlane
{
    /// <summary>
    /// Sends the player to the store page (ServerConfig.rateUrl) to rate the game. The first time
    /// for a build it records that build as rated, which ends MainPanel's launch prompt, and grants
    /// the configured gold reward.
    /// </summary>
    public class RateTool : MonoBehaviour
    {
        public void GotoRate()
        {
            if (UserDataMgr.Instance.GetRatedVersion() != Build.Version)
            {
                PlayerPrefs.SetInt(UserDefaults.Rated_Version, Build.Version);
                PlayerPrefs.Save();
                if (ServerConfig.rateRewardGoldCount > 0)
                {
                    UserDataMgr.Instance.UpdateUserGold(ServerConfig.rateRewardGoldCount);
                }
            }

            UnityEngine.Application.OpenURL(ServerConfig.rateUrl);
        }
    }
}
