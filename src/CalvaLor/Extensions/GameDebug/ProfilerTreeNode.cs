/*
 * One row of a scene tree view that mirrors a Transform. The row indents by depth, shows the
 * object's name, lets the user toggle the GameObject active and greys its background while the
 * object is inactive in the hierarchy. Expanding asks the owning tree to create one row per child
 * Transform; collapsing or destroying the row asks the tree to remove those rows, so expanding
 * again rebuilds from the current children.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// 场景树形图节点
    /// </summary>
    public class ProfilerTreeNode : MonoBehaviour {

        private ProfilerSceneTree hierarchy;
        public Transform node;
        public Toggle tog_children;
        public Toggle tog_active;
        public Text txt_name;
        public Transform panel_container;

        private Image back;
        private static Color inactiveColor = Color.gray;

        [NonSerialized]
        public List<ProfilerTreeNode> children;

        /// <summary>
        /// 树形图的深度
        /// </summary>
        private int depth = 0;
        private ProfilerTreeNode parent;

        private Color activeColor;

        public void Awake() {
            // The row's own Image colour at wake-up is kept as the colour for active targets.
            back = this.GetComponent<Image>();
            this.activeColor = back.color;
        }

        public void setNode(ProfilerSceneTree hierarchy, ProfilerTreeNode p, Transform node, List<GameObject> items) {
            this.hierarchy = hierarchy;

            this.parent = p;
            this.node = node;

            // Roots stay at depth 0, and each level indents the expand toggle by 8 units, so a
            // grandchild row at depth 2 sits at x = 16.
            if (p != null) {
                this.depth = this.parent.depth + 1;
            }

            RectTransform rt = this.tog_children.transform as RectTransform;
            rt.anchoredPosition = new Vector3(this.depth * 8, 0);
            this.txt_name.text = node.gameObject.name;

            // Toggle states are set before the listeners are attached, so setup neither expands
            // the row nor changes the target's active state.
            this.tog_children.isOn = false;
            this.tog_active.isOn = node.gameObject.activeSelf;
            this.tog_children.onValueChanged.AddListener(this.doSwitchChildren);
            this.tog_active.onValueChanged.AddListener(this.doSwitchActive);

            // Provider widgets move under this row's container and keep their local layout.
            foreach (var a in items) {
                a.transform.SetParent(this.panel_container, false);
            }
        }

        private void doSwitchActive(bool b) {
            this.node.gameObject.SetActive(b);
        }

        public void Update() {
            if (this.node) {
                // Uses activeInHierarchy, not activeSelf, so a row greys out when an ancestor is
                // off even though its own toggle stays on.
                if (this.node.gameObject.activeInHierarchy) {
                    this.back.color = this.activeColor;
                }
                else {
                    this.back.color = ProfilerTreeNode.inactiveColor;
                }

            }
        }

        protected void OnDestroy() {
            if (this.children != null) {
                foreach (var a in this.children) {
                    this.hierarchy.removeNode(a);
                }
                this.children = null;
            }
        }

        private void doSwitchChildren(bool b) {
            if (b) {
                if (this.children == null) {
                    this.children = new List<ProfilerTreeNode>();
                    var chidCount = this.node.childCount;
                    // Child rows are requested from the last child to the first.
                    for (int i = chidCount - 1; i >= 0; i--) {
                        var a = this.hierarchy.addNode(this, this.node.GetChild(i));
                        this.children.Add(a);
                    }
                }
            }
            else {
                if (this.children != null) {
                    foreach (var a in this.children) {
                        this.hierarchy.removeNode(a);
                    }
                    this.children = null;
                }
            }
        }
    }

}
