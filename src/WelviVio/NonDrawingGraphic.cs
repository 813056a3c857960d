using UnityEngine;
using UnityEngine.UI;

namespace WelviVio
{
    /// <summary>
    /// A raycast target that draws nothing: it widens the tappable area of a control (see
    /// ClickArea) without a visible image.
    /// </summary>
    public class NonDrawingGraphic : Graphic
    {
        public override void SetMaterialDirty()
        {
        }

        public override void SetVerticesDirty()
        {
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
        }
    }
}
