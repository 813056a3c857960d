/*
 * Wraps a tab button's off-state and on-state name labels and its red-point marker, writing the
 * same name to both labels and reading it back from the on-state one.
 */
using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor.Item
{
    /// <summary>
    /// version 1.0
    /// </summary>
    public class TabToggle : TKUIBehaviour
    {
        [UIObject("TextOff-Name")]
        public GameObject nameTextOffGo { get; set; }

        [UIObject("TextOn-Name")]
        public GameObject nameTextOnGo { get; set; }

        [UIObject("RedPoint")]
        public GameObject redPointGo { get; set; }

        public void SetName(string name)
        {
            //未选中状态按钮文本
            nameTextOffGo.GetComponent<Text>().text = name;
            //选中状态按钮文本
            nameTextOnGo.GetComponent<Text>().text = name;
        }

        public string GetName()
        {
            // Returns an empty string when the on-state label or its Text is missing, while
            // SetName expects both labels to have a Text.
            string name = string.Empty;
            if (nameTextOnGo != null && nameTextOnGo.GetComponent<Text>() != null)
            {
                name = nameTextOnGo.GetComponent<Text>().text;
            }

            return name;
        }

        public void SetRedPointVisible(bool isVisible)
        {
            redPointGo.SetActive(isVisible);
        }
    }
}
