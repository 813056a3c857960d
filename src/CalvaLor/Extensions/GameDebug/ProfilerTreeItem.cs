/*
 * A debug toggle that shows or hides one shared scene panel. The panel is cloned from treePrefab
 * on first use and placed under the enclosing Canvas as its first child, so it draws behind that
 * canvas's other children.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CalvaLor.Extensions.GameDebug
{
	public class ProfilerTreeItem : BuiltinItem
	{
		public Toggle tog_tree;
		public ProfilerScenePanel treePrefab;
		public static ProfilerScenePanel tree;

		internal override Text getTextComponent()
		{
			return tog_tree.GetComponentInChildren<Text>();
		}

		public void Start()
		{
			tog_tree.isOn = tree;
			tog_tree.onValueChanged.AddListener(openTree);
		}

		private void openTree(bool b)
		{
			if (!tree)
			{
				tree = Instantiate(treePrefab);
				tree.transform.SetParent(GetComponentInParent<Canvas>().transform, false);
				tree.transform.SetAsFirstSibling();
			}
			tree.gameObject.SetActive(b);
		}
	}
}
