/*
 * The logo stage. buildUI shows the LogoPanel and does not finish until the panel has loaded.
 * Enter then waits three seconds, switches to MainStage and initializes the ads.
 */
using System.Collections;
using BaaBaaPlane;
using BaaBaaPlane.ResConfig;
using CalvaLor;
using UnityEngine;
using UnityEngine.UI;

namespace BaaBaaPlane.Stage

{
    public class LogoStage : BaseStage
    {
        protected override void Awake()
        {
            base.Awake();
        }

        public override IEnumerator buildWorld()
        {
            yield return base.buildWorld();
        }

        public override IEnumerator buildUI()
        {
            yield return base.buildUI();
            
            LogoPanel uiPanel =
                PanelMgr.ShowScreenPanel<LogoPanel>(PanelRepository.LogoScreen) as LogoPanel;
            if (uiPanel != null)
            {
                // Waits one frame at a time until the panel reports it has loaded.
                while (!uiPanel.Loaded)
                {
                    yield return null;
                }
            }
        }

        public override void Enter()
        {
            base.Enter();
            StartCoroutine(gotoMainScene());
        }

        public IEnumerator gotoMainScene()
        {
            yield return new WaitForSeconds(3f);
            SystemManager.showStage<MainStage>(StageRepository.MainStage.SceneName);
            // Ads are initialized right after the switch to MainStage is requested.
            AdMgr.Instance.InitAllAd();
        }
    }
}
