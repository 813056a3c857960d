/*
 * Base for debug item templates that DebugCanvas clones, places by path and labels.
 */
namespace CalvaLor.Extensions.GameDebug
{
	public abstract class BuiltinItem : UnityEngine.MonoBehaviour
	{
		public string path;
		internal abstract UnityEngine.UI.Text getTextComponent();
	}
}
