/*
 * Recolors a graphic's vertices by height, blending from bottomColor at the lowest y to topColor
 * at the highest.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace WelviVio
{
	public class Gradient : BaseMeshEffect
	{
		[SerializeField]
		public Color32 topColor= Color.white;
        [SerializeField]
        public Color32 bottomColor = Color.black;

		public override void ModifyMesh(VertexHelper vh)
		{
			if(!IsActive())return;
			List<UIVertex> vertexs=new List<UIVertex>();
			vh.GetUIVertexStream(vertexs);
			int count=vertexs.Count;
			if(count>0)
			{
				float low=vertexs[0].position.y;
				float high=vertexs[0].position.y;

				for(int i=1;i<count;i++)
				{
					float y=vertexs[i].position.y;
					if(y>high)
					{
						high=y;
						// A new high cannot also be a new low, since low never exceeds high.
						continue;
					}
					if(y<low)low = y;
				}
				float height=high-low;
				for(int i=0;i<count;i++)
				{
					UIVertex vertex=vertexs[i];
					// The blend factor is the vertex's share of the height: with low 0 and high
					// 50, y 25 gets the color halfway between.
					vertex.color=Color32.Lerp(bottomColor,topColor,(vertex.position.y-low)/height);
					vertexs[i]=vertex;
				}
				vh.AddUIVertexTriangleStream(vertexs);
			}
		}

        public Color32 TopColor 
        { 
            get 
            {
                return topColor;
            } 
            // Marking the vertices dirty makes ModifyMesh run again; setting the fields directly
            // does not.
            set
            {
                topColor = value;
                
                if (base.graphic != null)
                    base.graphic.SetVerticesDirty();
            }
        }

        public Color32 BottomColor 
        {
            get 
            {
                return bottomColor;
            }
            set
            {
                bottomColor = value;

                if (base.graphic != null)
                    base.graphic.SetVerticesDirty();
            }
        }
    }
}
