/*
 * While its toggle is on, counts the distinct materials used by the active CanvasRenderers under
 * the node and appends the count to the label's original text every frame. The set is cleared only
 * when the toggle is switched off, so the number covers every material seen since it was switched
 * on, even from renderers removed since then. Switching off also restores the original text.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    public class TreeItemCanvasRenderSt : NodeItemBase {
        public Toggle tog;
        public Text info;

        public override bool checkEnable(GameObject node) {
            // Offered only for nodes with an active CanvasRenderer at or below them.
            return node.GetComponentInChildren<CanvasRenderer>();
        }

        private string txt;

        private HashSet<Material> objSet = new HashSet<Material>();
        private List<CanvasRenderer> cache = new List<CanvasRenderer>();

        public void Start() {
            this.txt = this.info.text;
            this.tog.onValueChanged.AddListener(this.doTog);
        }

        protected void doTog(bool b) {
            if (b == false) {
                this.objSet.Clear();
                this.info.text = this.txt;
            }
        }

        protected void Update() {
            if (this.tog.isOn && this._node.node) {
                this.cache.Clear();
                this._node.node.gameObject.GetComponentsInChildren<CanvasRenderer>(this.cache);
                foreach (var r in this.cache) {
                    for (int i = 0, c = r.materialCount; i < c; i++) {
                        this.objSet.Add(r.GetMaterial(i));
                    }
                }
                this.info.text = txt + "\n" + DebugGUI.NumberToString(this.objSet.Count);
            }
        }
    }
}
