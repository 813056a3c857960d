/*
 * While its toggle is on, adds every active GameObject at or below the node, the node included, to
 * a set each frame and shows the set's size under the label's original text. The set grows across
 * frames and is cleared, with the text restored, only when the toggle is switched off, so objects
 * that were later destroyed or deactivated still count.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    public class TreeItemGameObjectSt : NodeItemBase {
        public Toggle tog;
        public Text info;

        private string txt;

        private HashSet<GameObject> objSet = new HashSet<GameObject>();
        private List<Transform> cache = new List<Transform>();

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
            if (this.tog.isOn) {
                this.cache.Clear();
                if (this._node.node) {
                    this._node.node.gameObject.GetComponentsInChildren<Transform>(cache);
                    foreach (var r in cache) {
                        this.objSet.Add(r.gameObject);
                    }
                    this.info.text = txt + "\n" + DebugGUI.NumberToString(this.objSet.Count);
                }
            }
        }
    }
}
