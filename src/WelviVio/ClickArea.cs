/*
 * Enlarges the object's clickable area by adding a child with a RectTransform and a
 * NonDrawingGraphic. Its creation is posted to SystemManager as a deferred task.
 */
using UnityEngine;
using System;
using CalvaLor;

namespace WelviVio {
	public class ClickArea : MonoBehaviour {
        public int EdgeWith = 20;
        public int EdgeHeight = 10;
        
        public static Type[] typeArr = new Type[] {
            typeof (RectTransform),
            typeof (NonDrawingGraphic)
        };

        public void Start() {
			SystemManager.getInstance().PostExpensiveTask(this, "ClickArea.CreateNonDrawingGraphic", CreateNonDrawingGraphic, 100);
		}

		private void CreateNonDrawingGraphic() {
			var obj = new GameObject("ClickArea", typeArr);
			RectTransform con = (RectTransform)obj.transform;
			con.SetParent(gameObject.transform);
			// Being the first sibling puts it behind the other children, which get raycasts first;
			// the offsets then widen it by EdgeWith on each side and EdgeHeight above and below.
			con.SetAsFirstSibling();
			con.AnchorToCorners();
		    con.offsetMin = new Vector2(-EdgeWith, -EdgeHeight);
            con.offsetMax = new Vector2(EdgeWith, EdgeHeight);
		}
    }
}
