using UnityEngine;
using CalvaLor;

namespace BaaBaaPlane.Env
{
    static class Build
    {
        /// <summary>
        /// 跳过引导
        /// </summary>
        public static bool isSkipGuide = false;

        /// <summary>
        /// 这个值一定要根据配置表中的configVersion来填，否则本地提示不出来。
        /// </summary>
        public static int Version = 103;// (不是配置表中的ConfigVersion) <see cref="ServerConfig.configVersion"/>
        /// <summary>
        /// 发布模式
        /// </summary>
        public static bool RELEASE_ENV = false;
        /// <summary>
        /// 是否正在审核
        /// </summary>
        public static bool IsInReview()
        {
            // A build older than the remote config version is never treated as in review; only a
            // build at or above it follows the server flag.
            if (Version < ServerConfig.configVersion)
                return false;

            // Before any config is parsed this is the value set by ServerConfig's static
            // constructor.
            return ServerConfig.isInReview;
        }
    }
}
