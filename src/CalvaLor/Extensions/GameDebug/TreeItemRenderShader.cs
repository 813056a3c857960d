/*
 * Shader choices for the selector over Renderers: a null entry first, then the configured shaders.
 * A picked shader is written into the renderer's shared material, so every renderer using that
 * material changes too. Null disables the renderer and leaves its shader as it was; restoring
 * enables it again when the snapshot shader is not null.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections.Generic;

    /// <summary>
    /// 材质选择器
    /// </summary>
    public class TreeItemRenderShader : NodeItemSelector<Shader, Renderer> {
        public List<Shader> shaders = new List<Shader>();
        private List<Shader> shadersList = new List<Shader>();

        protected void Awake() {
            shadersList.Add(null);
            shadersList.AddRange(shaders);
        }

        protected override string getItemName(Shader obj) {
            if (obj == null) {
                return "不渲染";
            }
            return obj.name;
        }

        protected override Shader getItemProperty(Renderer comp) {
            return comp.sharedMaterial.shader;
        }

        protected override List<Shader> getItems() {
            return shadersList;
        }

        protected override void setItemProperty(Shader obj, Renderer comp) {
            comp.enabled = obj != null;
            if (obj) {
                comp.sharedMaterial.shader = obj;
            }
        }
    }

}
