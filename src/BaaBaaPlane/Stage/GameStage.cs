/*
 * Builds the game stage UI by showing the game screen panel, then yielding one frame at a time
 * until it reports loaded; a null panel ends the build at once.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using BaaBaaPlane.ResConfig;
using CalvaLor;

namespace BaaBaaPlane.Stage
{

    public class GameStage : BaseStage
    {
        public override IEnumerator buildUI()
        {
            var panel = PanelMgr.ShowScreenPanel<UIPanel>(PanelRepository.GameScreen);
            if (panel != null)
            {
                while (!panel.Loaded)
                {
                    yield return null;
                }
            }
        }
    }
}
