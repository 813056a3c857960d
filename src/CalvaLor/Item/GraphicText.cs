/*
 * Replaces each `<quad sprite=NAME size=N />` tag in the text with a child Image. SetVerticesDirty
 * rescans the text, stores each tag's index in _imagesIndex and pairs tag i with pooled image i,
 * picking the sprite by name and sizing it. OnPopulateMesh reads the same indexes to place each
 * image on its tag's glyph and hide that glyph, so a rescan must precede the mesh rebuild.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.UI;
using System;


namespace CalvaLor.Item {

    public class GraphicText : Text 
    {
        /// <summary>
        /// 类比你需要用的图片
        /// </summary>
        public  Sprite[] SpriteList;
        /// <summary>
        /// 动态创建的图片容器
        /// </summary>
        List<GameObject> _imageList = new List<GameObject>();
        /// <summary>
        /// 保存图片显示的位置
        /// </summary>
        List<int> _imagesIndex = new List<int>();

        readonly System.Text.RegularExpressions.Regex s_Regex =
            new System.Text.RegularExpressions.Regex(@"<quad sprite=(.+?) size=(\d*\.?\d+%?) />", System.Text.RegularExpressions.RegexOptions.Singleline);

        public override void SetVerticesDirty()
        {
            base.SetVerticesDirty();
            //清空上次存储的图片位置
            _imagesIndex.Clear();
            // Drops pool entries that were destroyed (Unity's == null is true for them) and hides
            // the rest; i only advances when nothing was removed.
            for (int i = 0; i < _imageList.Count; )
            {
                if (_imageList[i] == null)
                {
                    _imageList.RemoveAt(i);
                    continue;
                }
                _imageList[i].SetActive(false);
                i++;
            }
            MatchCollection mc = s_Regex.Matches(text);
            foreach (Match m in mc)
            {
                //将图片下标存下来
                _imagesIndex.Add(m.Index + 1);
                // Images are reused by order, not by sprite name; a new one is made only when
                // there are more tags than pooled images.
                if (_imagesIndex.Count > _imageList.Count)
                {
                    //插入一段图文混排
                    var rootObj = UnityEngine.UI.DefaultControls.CreateImage(new UnityEngine.UI.DefaultControls.Resources());
                    // Hidden like a pooled one until a sprite of the tag's name is found.
                    rootObj.SetActive(false);
                    var rt = rootObj.transform as RectTransform;
                    if (rt)
                    {
                        rt.SetParent(rectTransform);
                        rt.localPosition = Vector3.zero;
                        rt.localRotation = Quaternion.identity;
                        rt.localScale = Vector3.one;
                        rt.pivot = Vector2.zero;
                    }
                    _imageList.Add(rootObj);
                }
                string quadName = m.Groups[1].Value;
                var imgObj = _imageList[_imagesIndex.Count - 1];
                var img = imgObj.GetComponent<Image>();
                // If no SpriteList entry matches a new name, the image stays hidden, keeps its old
                // sprite and gets no size.
                if (img.sprite == null || img.sprite.name != quadName)
                {
                    for (int j = 0; j < SpriteList.Length; j++)
                    {
                        if (SpriteList[j].name == quadName)
                        {
                            img.sprite = SpriteList[j];
                            imgObj.SetActive(true);
                            break;
                        }
                    }
                }
                else
                {
                    imgObj.SetActive(true);
                }
                if (imgObj.activeSelf)
                {
                    // Width is size times 0.9052734; height keeps the sprite's aspect ratio, e.g.
                    // size 32 with a sprite twice as wide as tall gives about 29 by 14.5. A size in
                    // percent is that share of fontSize.
                    string size = m.Groups[2].Value;
                    // For "50%" with fontSize 20: 50 × 0.2 × 0.9052734 ≈ 9.05.
                    float scale = float.Parse(size.TrimEnd('%'), System.Globalization.CultureInfo.InvariantCulture) * (size.EndsWith("%") ? fontSize / 100f : 1f) * 0.9052734f;
                    float scaleHeight = (img.sprite.bounds.size.y / img.sprite.bounds.size.x) * scale;
                    img.rectTransform.sizeDelta = new Vector2(scale, scaleHeight);
                }
            }
        }
        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            base.OnPopulateMesh(toFill);

            var vbo = new List<UIVertex>();
            toFill.GetUIVertexStream(vbo);
            for (int i = 0; i < _imagesIndex.Count; i++)
            {
                // idx is the tag index plus one, so a tag at index 5 gives idx 6, stream vertices
                // 30 to 35 and helper vertices 20 to 23.
                int idx = _imagesIndex[i];
                var rt = _imageList[i].transform as RectTransform;
                // Skips tags whose glyph lies beyond the vertex stream.
                if (rt != null && idx * 6 - 1 < vbo.Count)
                {
                    // With a bottom-left pivot, fontSize 30 and image height 14.5 lift the image
                    // 12 − 7.25 = 4.75 above the vertex.
                    rt.anchoredPosition = new Vector2(vbo[idx * 6 - 2].position.x, vbo[idx * 6 - 2].position.y + fontSize * 0.4f - rt.sizeDelta.y * 0.5f);
                    var tmpV1 = vbo[idx * 6 - 1];
                    // One vertex in all four corners collapses the glyph, even when its image
                    // stayed hidden.
                    toFill.SetUIVertex(tmpV1, idx * 4 - 1);
                    toFill.SetUIVertex(tmpV1, idx * 4 - 2);
                    toFill.SetUIVertex(tmpV1, idx * 4 - 3);
                    toFill.SetUIVertex(tmpV1, idx * 4 - 4);
                }
            }
        }
    }

}
