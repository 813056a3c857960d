using System;
using System.Collections;
using BaaBaaPlane.Env;
using BaaBaaPlane.ResConfig;
using BaaBaaPlane.Stage;
using CalvaLor;
using UnityEngine;

namespace BaaBaaPlane.GameSystem
{
    /// <summary>
    /// The game's own start on the app object: the audio manager with the saved sound settings, the
    /// ad manager, the store, the loading screen, the server config (from the address that
    /// GAME_CONFIG_URL names, a file or a URL, when set), then the logo stage.
    /// </summary>
    public class QQGameSystem : MonoBehaviour
    {
        void Start()
        {
            var audio = gameObject.AddComponent<TKAudioPlayManager>();
            audio.canPlayBackMusic = Setting.Music;
            audio.canPlayEffectMusic = Setting.Sound;
            gameObject.AddComponent<AdMgr>();
            gameObject.AddComponent<Purchaser>();
            gameObject.AddComponent<GameLoading>();

            StartCoroutine(LoadConfigAndShowLogo());
        }

        IEnumerator LoadConfigAndShowLogo()
        {
            string configUrl = Environment.GetEnvironmentVariable("GAME_CONFIG_URL");
            if (!string.IsNullOrEmpty(configUrl))
            {
                var www = new WWW(configUrl);
                yield return www;
                if (string.IsNullOrEmpty(www.error))
                {
                    ServerConfig.ParseServerConfig(www.text.Trim());
                }
                else
                {
                    Debug.LogWarning("server config not loaded: " + www.error);
                }
            }

            SystemManager.showStage<LogoStage>(StageRepository.LogoStage.SceneName);
        }
    }
}
