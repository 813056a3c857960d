/*
 * Replaces the quad of a Simple-type Image with the sprite's own polygon mesh. ModifyMesh reads
 * the quad's corners, maps each sprite vertex into that rectangle and rebuilds the mesh from the
 * sprite's triangle indices.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;


namespace CalvaLor
{
	public class UIPolygonImage : BaseMeshEffect
	{
	    public void Start()
		{
            Diagnostic.Log($" PolygonImage On Start");
        }

	    public override void ModifyMesh( VertexHelper vh)
	    {
	        var mImage = GetComponent<Image>();
            if (mImage.type != Image.Type.Simple)
	        {
	            Diagnostic.Log($" PolygonImage  != Image.Type.Simple");
	            return;
	        }
		    var mSprite = mImage.overrideSprite;
		    // Six indices are just two triangles, the same shape as the default quad, so the quad
		    // is kept.
		    if (mSprite == null || mSprite.triangles.Length == 6)
		    {
                Diagnostic.Log($" PolygonImage  only 2 triangles");
                return;
		    }
	        if (vh.currentVertCount != 4)
	        {
                Diagnostic.Log($" PolygonImage  vh.currentVertCount != 4 ,={vh.currentVertCount} ");
            }
            Diagnostic.Log($" PolygonImage   ModifyMesh(VertexHelper vh)");
	        var vertex = new UIVertex();
	        // Vertex 0 and vertex 2 of the Simple image quad are its bottom-left and top-right
	        // corners.
	        vh.PopulateUIVertex(ref vertex, 0);
	        var min = (Vector2) vertex.position;
	        vh.PopulateUIVertex(ref vertex, 2);
	        var max = (Vector2) vertex.position;
		    int vertextLen = mSprite.vertices.Length;
	        var verts = new List<UIVertex>(vertextLen);

		    var pivot = (Vector2) mSprite.bounds.center;
		    var pivotToFactor = new Vector2(1/mSprite.bounds.size.x , 1/mSprite.bounds.size.y);

		    for (var i = 0; i < vertextLen; i++)
	        {
	            vertex = new UIVertex();
	            // Normalises the vertex within the sprite bounds: with a centre of 0 and a width
	            // of 2, x = -1 gives 0, x = 0 gives 0.5 and x = 1 gives 1, which Lerp then maps
	            // onto the range from min to max.
	            var factorX = (mSprite.vertices[i].x - pivot.x) * pivotToFactor.x+.5f;
	            var factorY =  (mSprite.vertices[i].y - pivot.y) * pivotToFactor.y+.5f;
	            vertex.position = new Vector2(
	                Mathf.Lerp(min.x, max.x, factorX),
	                Mathf.Lerp(min.y, max.y, factorY));
	            vertex.color = mImage.color;
	            vertex.uv0 = mSprite.uv[i];
	            verts.Add(vertex);
	        }

	        vertextLen = mSprite.triangles.Length;
	        var indexs = new List<int>(vertextLen);
	        for (var i = 0; i < vertextLen; i++)
	            indexs.Add(mSprite.triangles[i]);
	        vh.Clear();
	        vh.AddUIVertexStream(verts, indexs);
	    }



    }
}
