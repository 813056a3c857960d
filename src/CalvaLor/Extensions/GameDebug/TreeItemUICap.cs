/*
 * Profiles the UI under a tree node: it gathers the node's Graphic components and returns the cost
 * that SceneProfiler.dumpUI reports, scaled by 1000.
 */
namespace CalvaLor.Extensions.GameDebug
{
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    public class TreeItemUICap : NodeItemCap
    {
        protected override float doTestStep(RenderTexture target)
        {
            List<Graphic> uiLists = new List<Graphic>();
            // false skips inactive objects, in line with checkEnable, whose lookup also sees only
            // active children.
            _node.node.gameObject.GetComponentsInChildren<Graphic>(false, uiLists);
            var cost = SceneProfiler.dumpUI(uiLists, target, 300) * 1000;
            return cost;
        }

        public override bool checkEnable(GameObject node)
        {
            return node.GetComponentInChildren<Graphic>() != null;
        }
    }
}
