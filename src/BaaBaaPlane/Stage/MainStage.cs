/*
 * Builds the main stage's UI by showing the main screen panel, then waits frame by frame until the
 * panel reports Loaded. A null panel ends the coroutine at once.
 */
using BaaBaaPlane;
using I2.Loc;
using UnityEngine;
using CalvaLor;
using System.Collections;
using UnityEngine.UI;
using BaaBaaPlane.ResConfig;

namespace BaaBaaPlane.Stage
{
    public class MainStage : BaseStage
    {
        public MainStage() 
        {
        }
        public override IEnumerator buildUI()
        {
            var panel = PanelMgr.ShowScreenPanel<UIPanel>(PanelRepository.MainScreen);
            if (panel != null)
            {
                while (!panel.Loaded) yield return null;
            }
        }
    }
}
