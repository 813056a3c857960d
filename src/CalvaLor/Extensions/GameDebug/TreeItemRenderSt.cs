/*
 * While its toggle is on, gathers the shared materials of each active renderer under the node that
 * is visible this frame, and shows how many distinct ones it has seen under the label's original
 * text. The set only grows until the toggle is switched off, which clears it and restores the
 * text, so a material stays counted after its renderer goes out of view.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    public class TreeItemRenderSt : NodeItemBase {
        public Toggle tog;
        public Text info;

        public override bool checkEnable(GameObject node) {
            // Offered only for nodes with an active Renderer at or below them.
            return node.GetComponentInChildren<Renderer>();
        }

        private string txt;

        private HashSet<Material> objSet = new HashSet<Material>();
        private List<Renderer> cache = new List<Renderer>();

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
                this._node.node.gameObject.GetComponentsInChildren<Renderer>(cache);
                foreach (var r in this.cache) {
                    // Renderers that no camera sees this frame are skipped, and so are their
                    // materials.
                    if (r.isVisible) {
                        Material[] materials = r.sharedMaterials;
                        for (int i = 0, c = materials.Length; i < c; i++) {
                            var shard = materials[i];
                            this.objSet.Add(shard);
                        }
                    }
                }
                this.info.text = txt + "\n" + DebugGUI.NumberToString(this.objSet.Count);
            }
        }
    }
}
