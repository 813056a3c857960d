/*
 * Material choices for the selector over Image components. The list starts with a null entry shown
 * under a fixed name, followed by the configured materials, so dropdown option 1 hides the images
 * and option 2 applies materials[0]. Picking null disables each Image; restoring writes the
 * snapshot material back and enables the Image when that material is not null.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    /// <summary>
    /// 材质选择器
    /// </summary>
    public class TreeItemImageMat : NodeItemSelector<Material, Image> {
        public List<Material> materials = new List<Material>();
        private List<Material> materialsList = new List<Material>();

        protected void Awake() {
            materialsList.Add(null);
            materialsList.AddRange(materials);
        }

        protected override string getItemName(Material obj) {
            if (obj == null) {
                return "不渲染";
            }
            return obj.name;
        }

        protected override Material getItemProperty(Image comp) {
            return comp.material;
        }

        protected override List<Material> getItems() {
            return materialsList;
        }

        protected override void setItemProperty(Material obj, Image comp) {
            comp.enabled = obj != null;
            comp.material = obj;
        }
    }

}
