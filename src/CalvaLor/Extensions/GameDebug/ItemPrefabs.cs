/*
 * Holds the prefab templates that DebugCanvas clones for buttons, toggles, menus, dropdowns and
 * info panels.
 */
namespace CalvaLor.Extensions.GameDebug
{
	public class ItemPrefabs : UnityEngine.MonoBehaviour
	{
		public UnityEngine.UI.Button button;
		public UnityEngine.UI.Toggle toggle;
		public UnityEngine.UI.Toggle menu;
		public UnityEngine.UI.Dropdown dropdown;
		public UnityEngine.UI.Image info;
	}
}
