/*
 * A panel that hosts the scene tree. Because inited is static, it registers builtinItems as a node
 * item provider, and keeps that object from unloading, only once per process.
 */
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace CalvaLor.Extensions.GameDebug
{
	public class ProfilerScenePanel : MonoBehaviour
	{
		public ProfilerSceneTree tree;
		public Button btn_reset;

		public BuiltinItems builtinItems;
		public System.Collections.Generic.List<Shader> renShaders = new System.Collections.Generic.List<Shader>();

		private static bool inited = false;
		public void Start()
		{
			if (!inited)
			{
				builtinItems.gameObject.hideFlags = HideFlags.DontUnloadUnusedAsset;

				ProfilerSceneTree.addNodeItemProvider(builtinItems);
				inited = true;
			}
		}
		private void doClose()
		{
			gameObject.SetActive(false);
		}
	}
}
