using CalvaLor;
using CalvaLor.Item;
using UnityEngine;

namespace BaaBaaPlane
{
    /// <summary>
    /// 进入游戏的加载界面
    /// Covers the screen from the moment a level is chosen until the game stage has loaded. It is a
    /// system dialog, so it stays up while the old stage is taken down.
    /// </summary>
    public class GameLoading : MonoBehaviour
    {
        private static GameLoading _Instance = null;

        private PopLayout loadingLayout;

        public static GameLoading Instance
        {
            get
            {
                return _Instance;
            }
        }

        private void Awake()
        {
            _Instance = this;
        }

        public void Show()
        {
            if (loadingLayout != null)
            {
                return;
            }

            loadingLayout = new PopLayout("prefab/ui/game_loading", "game_loading", string.Empty, true, true);
            loadingLayout.isBlurBackGround = false;
            loadingLayout.isAlphaMask = false;
            loadingLayout.show();
        }

        /// <summary>
        /// Passed to showStage as its callback; closes the loading screen over the new stage.
        /// </summary>
        public void OnNewStageLoaded(IStage stage)
        {
            if (loadingLayout != null)
            {
                loadingLayout.dispose();
                loadingLayout = null;
            }
        }
    }
}
