/*
 * Keeps server-tunable game settings as static fields with built-in defaults. ParseServerConfig
 * overwrites them from a comma-separated list of records, each made of pipe-separated fields that
 * begin with a header naming the record. Build.IsInReview reads configVersion and isInReview from
 * here. The User class in the same file holds static player values, two storage-folder paths that
 * are created when first read, and the fixed level count.
 */
using System.Collections.Generic;
using BaaBaaPlane.Env;
using CalvaLor;

namespace BaaBaaPlane.Env
{
    public class ServerConfig
    {
        #region 配置信息
        /// <summary>
        /// 配置版本
        /// </summary>
        public static int configVersion;

        /// <summary>
        /// 是否在审核
        /// </summary>
        public static bool isInReview;

        /// <summary>
        /// 是否启动评价
        /// </summary>
        public static bool rateHint = false;

        /// <summary>
        /// 评价奖励金币
        /// </summary>
        public static int rateRewardGoldCount = 0;

        /// <summary>
        /// 广告ID模式
        /// </summary>
        public static int adMobIdMode = 0;
        /// <summary>
        /// 全屏广告启用状态
        /// 使用位掩码，1启动，0关闭
        /// 从右数起第二位表示横多广告
        /// </summary>
        public static string allAdType = "0";

        /// <summary>
        /// 插屏广告商优先级
        /// 1是AdMob，2是Unity，0是随机
        /// </summary>
        public static string interstitialPriority = "0";

        /// <summary>
        /// 视频广告商优先级
        /// 1是AdMob，2是Unity，0是随机
        /// </summary>
        public static string rewardAdPriority = "0";

        /// <summary>
        /// 第一个广告延迟
        /// </summary>
        public static int adFirstDelay = 10;
        /// <summary>
        /// 广告间隔
        /// </summary>
        public static int adInterval = 70;
        /// <summary>
        /// 广告间隔增幅
        /// </summary>
        public static int adIntervalIncrease = 0;
        /// <summary>
        /// 广告间隔最大值
        /// </summary>
        public static int adIntervalMax = 70;

        /// <summary>
        /// 关卡金币基础值
        /// </summary>
        public static int levelCostBase = 0;
        /// <summary>
        /// 关卡金币增幅
        /// </summary>
        public static int levelCostIncrease = 100;

        /// <summary>
        /// 复活次数
        /// </summary>
        public static int reviveCount = 2;
        /// <summary>
        /// 复活价格列表
        /// </summary>
        public static List<int> reviveCostList = new List<int>();
        /// <summary>
        /// Launch hint values stay at -1 and "NULL" until a lauchHint record arrives; -1 is also
        /// the starting Launch_Hint_Id written by UserDefaults.
        /// </summary>
        public static int lauchHintID = -1;
        public static string lauchHintZH = "NULL";
        public static string lauchHintEN = "NULL";
        public static string lauchHintUrl = "NULL";
        public static string rateUrl = "https://play.google.com/store/apps/details?id=com.aircraft.games.galaxy.war";
        #endregion

        static Dictionary<string, int> TaskCountDict;

        /// <summary>
        /// Runs once, before ServerConfig is first used. It sets isInReview from the current month:
        /// false in November and December, true otherwise. A configVersion record can later
        /// overwrite that value. It also seeds two revive prices, 100 and 500, to match the default
        /// reviveCount of 2.
        /// </summary>
        static ServerConfig()
        {
            if (System.DateTime.Now.Month >= 11)
            {
                isInReview = false;
            }
            else
            {
                isInReview = true;
            }
            
            reviveCostList.Add(100);
            reviveCostList.Add(500);
        }

        public ServerConfig()
        {
        }

        /// <summary>
        /// Records apply in order, so a repeated header overwrites the earlier one, and settings
        /// with no record keep their values. For example,
        /// "configVersion|104|false,adTime|10|70|5|120" sets configVersion 104, isInReview false,
        /// adFirstDelay 10, adInterval 70, adIntervalIncrease 5 and adIntervalMax 120. A parse
        /// exception, or a record with too few fields, stops the loop with that exception, leaving
        /// earlier records applied and later ones unread.
        /// </summary>
        public static void ParseServerConfig(string configStr)
        {
            UnityEngine.Debug.Log("开始解析服务器配置！！！");
            string[] sp1 = configStr.Split(',');
            foreach (string cfg in sp1)
            {
                string[] sp2 = cfg.Split('|');
                if (sp2.Length > 0)
                {
                    string headStr = sp2[0];
                    switch (headStr)
                    {
                        case "configVersion":
                            configVersion = int.Parse(sp2[1]);
                            isInReview = bool.Parse(sp2[2]);
                            break;
                        case "rateReward":
                            rateHint = bool.Parse(sp2[1]);
                            rateRewardGoldCount = int.Parse(sp2[2]);
                            break;
                        case "adBase":
                            // All four fields must be present, but an empty one keeps the current
                            // value: "adBase||3||1" changes only allAdType, to "3", and
                            // rewardAdPriority, to "1".
                            if (sp2[1].Length > 0)
                                adMobIdMode = int.Parse(sp2[1]);
                            if(sp2[2].Length > 0)
                                allAdType = sp2[2];
                            if(sp2[3].Length > 0)
                                interstitialPriority = sp2[3];
                            if (sp2[4].Length > 0)
                                rewardAdPriority = sp2[4];
                            break;
                        case "adTime":
                            adFirstDelay = int.Parse(sp2[1]);
                            adInterval = int.Parse(sp2[2]);
                            adIntervalIncrease = int.Parse(sp2[3]);
                            adIntervalMax = int.Parse(sp2[4]);
                            break;
                        case "levelCost":
                            levelCostBase = int.Parse(sp2[1]);
                            levelCostIncrease = int.Parse(sp2[2]);
                            break;
                        case "reviveCount":
                            reviveCount = int.Parse(sp2[1]);
                            // Prices after the count replace the whole list, so
                            // "reviveCount|3|100|500|1000" gives count 3 and prices 100, 500 and
                            // 1000, while "reviveCount|3" keeps the old list. The count and the
                            // list length are not checked against each other.
                            if (sp2.Length >= 3)
                            {
                                reviveCostList.Clear();
                                for (int i = 2; i < sp2.Length; i++)
                                {
                                    reviveCostList.Add(int.Parse(sp2[i]));
                                }
                            }
                            break;
                        case "lauchHint":
                            // All four fields are required; the two hint texts and the link are
                            // stored exactly as received.
                            lauchHintID = int.Parse(sp2[1]);
                            lauchHintZH = sp2[2];
                            lauchHintEN = sp2[3];
                            lauchHintUrl = sp2[4];
                            break;
                        case "rateUrl":
                            // A value of five characters or fewer keeps the current rateUrl.
                            if (sp2[1].Length > 5)
                                rateUrl = sp2[1];
                            break;
                        default:
                            // Unknown headers are only logged, so the remaining records are still
                            // parsed.
                            UnityEngine.Debug.LogError("不识别的头部：" + headStr);
                            break;
                    }
                }
            }

            UnityEngine.Debug.Log("服务器配置解析完成！！！");
        }
    }

    public class User
    {
        public static int curChooseLevelIndex = -1;//当前选择打的记录

        /// <summary>
        /// Default resolution values of 640 by 1136, held as static fields that any code can
        /// change.
        /// </summary>
        public static int ResolutionWidth = 640;
        public static int ResolutionHeight = 1136;



		/// <summary>
		/// Each read joins TKApplication.StoragePath and "head/" without adding a separator, and
		/// creates the folder if it is absent, so callers get the path of an existing directory.
		/// </summary>
		public static string HeadStoragePath
		{
			get{
				string path = TKApplication.StoragePath+ "head/";
				if(!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
				}
				return path;
			}
		}

		/// <summary>
		/// Works the same way as HeadStoragePath, using the "rank/" folder.
		/// </summary>
		public static string RankStoragePath
		{
			get{
				string path = TKApplication.StoragePath + "rank/";
				if(!System.IO.Directory.Exists(path))
				{
					System.IO.Directory.CreateDirectory(path);
				}
				return path;
			}

		}

        /// <summary>
        /// 获取关卡总数量
        /// </summary>
        /// <returns></returns>
        public static int getTotalLevelCount()
        {
            // Fixed at 8, the same as the eight per-level best-time leaderboard IDs and the eight
            // Boss best-time keys.
            return 8;
        }
    }
}
