/*
 * Supplies per-node widgets for a scene tree: template NodeItemBase objects placed under the
 * provider are copied once for each tree node whose GameObject passes their checkEnable test, and
 * each copy is bound to that node. A NodeItemSelector copy fills a dropdown with a "default" entry
 * followed by its subclass's values. Picking a value snapshots the current property of the
 * matching components under the node and writes the picked value to all of them. Picking
 * "default", or destroying the copy, writes the snapshots back.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 内置节点项目提供者
    /// </summary>
    public class BuiltinItems : MonoBehaviour, ProfilerSceneTree.ITreeNodeItemProvider {
        /// <summary>
        /// Template list, filled on first use and then reused, so templates added to the hierarchy
        /// later are not picked up.
        /// </summary>
        [NonSerialized]
        private List<NodeItemBase> itemsList;

        public void providerNodeItems(ProfilerTreeNode node, GameObject nodeObj, List<GameObject> result) {
            // The templates are gathered once from this object and its children, inactive ones
            // included.
            if (this.itemsList == null) {
                this.itemsList = new List<NodeItemBase>();
                this.GetComponentsInChildren<NodeItemBase>(true, this.itemsList);
            }
            foreach (var item in this.itemsList) {
                if (item.checkEnable(nodeObj)) {
                    // Each tree node gets its own clone, so the node binding and any cached
                    // snapshot stay per node; the template itself is never bound.
                    var copy = Instantiate(item);
                    copy.initHierarchyNode(node);
                    result.Add(copy.gameObject);
                }
            }
        }
    }

    /// <summary>
    /// 节点项目
    /// </summary>
    public class NodeItemBase : MonoBehaviour {
        protected ProfilerTreeNode _node;

        public void initHierarchyNode(ProfilerTreeNode node) {
            this._node = node;
        }

        public virtual bool checkEnable(GameObject node) {
            return true;
        }
    }

    /// <summary>
    /// 选择器节点
    /// </summary>
    public abstract class NodeItemSelector<PropT, CompT> : NodeItemBase where CompT : Component {
        public Dropdown dop_selector;

        protected abstract List<PropT> getItems();

        protected abstract string getItemName(PropT obj);

        protected abstract void setItemProperty(PropT obj, CompT comp);

        protected abstract PropT getItemProperty(CompT comp);

        protected void Start() {
            // Index 0 is "default", and index k picks getItems()[k - 1]; for example, index 2
            // picks the second item.
            dop_selector.options.Add(new Dropdown.OptionData("default"));
            foreach (var a in getItems()) {
                dop_selector.options.Add(new Dropdown.OptionData(getItemName(a)));
            }
            dop_selector.value = 0;
            dop_selector.itemText.text = "default";
            // The listener is attached only after the value is set, so setting up the dropdown
            // applies nothing.
            dop_selector.onValueChanged.AddListener(this.doUpdateImgMat);
        }

        public override bool checkEnable(GameObject node) {
            // True when the node or an active descendant has a CompT; the found Unity object
            // converts to bool.
            return node.GetComponentInChildren<CompT>();
        }

        protected void OnDestroy() {
            // Writes back the snapshotted values before the copy goes away, so the scene is not
            // left with the debug value.
            doUpdateImgMat(0);
        }

        private void doUpdateImgMat(int b) {
            var items = getItems();
            int cnt = setProperty(b);
            // The count of changed components, then the picked option's name.
            dop_selector.itemText.text = cnt + "+" + (b == 0 ? "default" : getItemName(items[b - 1]));
        }

        private void revertDefault() {
            // Restores each surviving component to the snapshot at the same index, then drops both
            // caches so the next non-default pick takes a fresh snapshot of the node's current
            // components.
            if (this._componentCache != null) {
                for (int i = 0; i < this._componentCache.Count; i++) {
                    var comp = this._componentCache[i];
                    var prop = this._propertyCache[i];
                    if (comp) {
                        setItemProperty(prop, comp);
                    }
                }
                this._componentCache = null;
                this._propertyCache = null;
            }
        }

        //记住还原下材质是公用的
        private List<CompT> _componentCache;
        private List<PropT> _propertyCache;

        private int setProperty(int index) {
            if (index == 0) { //默认处理
                revertDefault();
                return 0;
            }

            var sel = this._node.node.gameObject;
            var items = getItems();
            var item = items[index - 1];

            // The snapshot is taken only on the first pick after a reset, before anything is
            // changed, so going from one non-default value to another keeps the real originals.
            // Only active components are taken, and any that share a GameObject with a Mask are
            // left out.
            if (this._componentCache == null) {
                this._componentCache = new List<CompT>();
                this._propertyCache = new List<PropT>();
                var a = sel.GetComponentsInChildren<CompT>(false);
                foreach (var b in a) {
                    if (b.GetComponent<Mask>() == null) {
                        this._componentCache.Add(b);
                        this._propertyCache.Add(getItemProperty(b));
                    }
                }
            }

            // Destroyed components stay in the cache but are skipped; the returned count still
            // includes them.
            foreach (var a in this._componentCache) {
                if (a) {
                    setItemProperty(item, a);
                }
            }

            return this._componentCache.Count;
        }

    }
}
