using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor
{
    /// <summary>
    /// The top-most layer, above every stage and dialog and kept across stages: short text tips.
    /// Made from its view on first use.
    /// </summary>
    public class UIOverlay : MonoBehaviour
    {
        const string PrefabPath = "Prefabs/UIOverlay";

        /// <summary>
        /// Seconds a tip stays, in real time, so tips also leave while the game is paused.
        /// </summary>
        const float TipsShowTime = 2f;

        static UIOverlay _instance;

        public static UIOverlay Instance
        {
            get
            {
                if (_instance == null)
                {
                    GameObject prefab = Resources.Load<GameObject>(PrefabPath);
                    Instantiate(prefab).name = prefab.name;
                }
                return _instance;
            }
        }

        public Text tipsText;

        float _hideTime = -1f;

        void Awake()
        {
            _instance = this;
            DontDestroyOnLoad(gameObject);
        }

        /// <summary>
        /// Shows the text in place of any tip still showing; with autoHide it leaves by itself after
        /// TipsShowTime.
        /// </summary>
        public void ShowCommonTips(string text, bool autoHide)
        {
            tipsText.text = text;
            tipsText.gameObject.SetActive(true);
            _hideTime = autoHide ? Time.realtimeSinceStartup + TipsShowTime : -1f;
        }

        void Update()
        {
            if (_hideTime >= 0f && Time.realtimeSinceStartup >= _hideTime)
            {
                _hideTime = -1f;
                tipsText.gameObject.SetActive(false);
            }
        }
    }
}
