/*
 * Times the active renderers under the node with SceneProfiler.dumpRender over 300 passes and
 * turns its seconds per pass into milliseconds; offered only for nodes with an active Renderer at
 * or below them.
 */
namespace CalvaLor.Extensions.GameDebug {
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    /// <summary>
    /// Render节点渲染能力
    /// </summary>
    public class TreeItemRenderCap : NodeItemCap {
        protected override float doTestStep(RenderTexture target) {
            var rs = new List<Renderer>();
            this._node.node.gameObject.GetComponentsInChildren<Renderer>(false, rs);
            return SceneProfiler.dumpRender(rs, target, 300) * 1000f;
        }

        public override bool checkEnable(GameObject node) {
            return node.GetComponentInChildren<Renderer>();
        }
    }
}
