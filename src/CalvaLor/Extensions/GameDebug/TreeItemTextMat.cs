/*
 * Supplies a NodeItemSelector with the materials a UI Text can switch between, where a leading
 * null entry turns the Text off and any other entry becomes its material.
 */
namespace CalvaLor.Extensions.GameDebug
{
    using System.Collections.Generic;
    using UnityEngine;
    using UnityEngine.UI;

    public class TreeItemTextMat : NodeItemSelector<Material, Text>
    {
        public List<Material> materials = new List<Material>();
        private List<Material> materialsList = new List<Material>();

        protected void Awake()
        {
            // Null goes first so the off option always sits at index 0; the list is built once
            // here, so later additions to materials are not picked up.
            materialsList.Add(null);
            materialsList.AddRange(materials);
        }

        protected override string getItemName(Material obj)
        {
            if(obj == null)
            {
                return "不渲染";
            }
            return obj.name;
        }

        protected override Material getItemProperty(Text comp)
        {
            return comp.material;
        }

        protected override List<Material> getItems()
        {
            return materialsList;
        }

        protected override void setItemProperty(Material obj, Text comp)
        {
            // Null disables the Text, so it is not drawn at all rather than drawn with a default
            // material.
            comp.enabled = obj != null;
            comp.material = obj;
        }
    }
}
