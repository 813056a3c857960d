/*
 * Lists the active scene's objects as rows in a scroll view. Start finds the enclosing panel and
 * binds its reset button to resetRootList, which destroys the root rows and adds one row per root
 * object. Each row comes from addNode, which asks every registered provider for extra objects and
 * hands them to the row's setNode.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace CalvaLor.Extensions.GameDebug
{
	public class ProfilerSceneTree : MonoBehaviour
	{
		public ProfilerTreeNode nodePrefab;
		public ScrollRect scrollRect;
		private List<ProfilerTreeNode> rootList = new List<ProfilerTreeNode>();

		public interface ITreeNodeItemProvider
		{
			void providerNodeItems(ProfilerTreeNode node, GameObject nodeObj, List<GameObject> result);
		}
		/// <summary>
		/// Static, so a provider registered once serves every tree.
		/// </summary>
		public static List<ITreeNodeItemProvider> nodeItemProviders = new List<ITreeNodeItemProvider>();

		[System.NonSerialized]
		public ProfilerScenePanel panel;
		public Renderer testRender;
		public RawImage testImage;

		public void Start()
		{
			this.panel = this.GetComponentInParent<ProfilerScenePanel>();
			this.panel.btn_reset.onClick.AddListener(resetRootList);

			resetRootList();
		}

		public static void addNodeItemProvider(ITreeNodeItemProvider provider)
		{
			nodeItemProviders.Add(provider);
		}

		public void resetRootList()
		{
			foreach (var item in rootList)
			{
				removeNode(item);
			}
			rootList.Clear();
			var roots = new List<GameObject>();

			SceneManager.GetActiveScene().GetRootGameObjects(roots);
			foreach (var root in roots)
			{
				rootList.Add(addNode(null, root.transform));
			}
		}

		public ProfilerTreeNode addNode(ProfilerTreeNode parent, Transform node)
		{
			var item = Instantiate(nodePrefab);
			item.gameObject.SetActive(true);
			item.transform.SetParent(scrollRect.content, false);
			if (parent)
			{
				// Places the row right after its parent's row; a parent at index 4 puts it at 5. A
				// later child of the same parent therefore lands above earlier ones.
				item.transform.SetSiblingIndex(parent.transform.GetSiblingIndex() + 1);
			}

			//custom
			var customList = new List<GameObject>();
			foreach (var p in nodeItemProviders)
			{
				p.providerNodeItems(item, node.gameObject, customList);
			}

			item.setNode(this, parent, node, customList);
			return item;
		}
		public void removeNode(ProfilerTreeNode node)
		{
			Destroy(node.gameObject);
		}
	}
}
