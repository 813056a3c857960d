/*
 * Builds simple uGUI elements in code, without prefabs. createUI makes a GameObject with a
 * RectTransform and places it by a rect anchored at the bottom-left. It then adds the requested
 * component and applies a default setup chosen by the component's exact type: Text gets the
 * built-in Arial font, centred and without wrapping, and Button gets a translucent grey Image as
 * its target graphic. createItemButton and createItemToggle combine these into labelled items 100
 * wide and 25 high.
 */
namespace CalvaLor.Extensions.GameDebug
{
	internal static class DebugGUI
	{
		/// <summary>
		/// Keyed by exact runtime type, so subclasses of Text or Button get no default setup.
		/// </summary>
		private static System.Collections.Generic.Dictionary<System.Type, System.Action<UnityEngine.Component>> defaultSetting;

		static DebugGUI()
		{
			defaultSetting = new System.Collections.Generic.Dictionary<System.Type, System.Action<UnityEngine.Component>>();
			defaultSetting.Add(typeof(UnityEngine.UI.Text), setupText);
			defaultSetting.Add(typeof(UnityEngine.UI.Button), setupButton);
		}
		private static void setupButton(UnityEngine.Component comp)
		{
			var btn = comp as UnityEngine.UI.Button;
			var img = btn.gameObject.AddComponent<UnityEngine.UI.Image>();
			img.color = new UnityEngine.Color(0.8f, 0.8f, 0.8f, 0.5f);
			btn.targetGraphic = img;
		}
		public static string NumberToString(long number)
		{
			// Numbers below 10000 are printed as they are. Numbers below 10240000 are divided by
			// 1024, so 20480 becomes "20.000K"; larger ones are divided by 1048576, so 20971520
			// becomes "20.000M". N3 adds group separators in the current culture.
			if (number < 10000)
			{
				return number.ToString();
			}
			if (number < 1024 * 10000)
			{
				return (number / 1024f).ToString("N3") + "K";
			}
			return (number / 1024f / 1024f).ToString("N3") + "M";
		}
		private static void setupText(UnityEngine.Component comp)
		{
			var txt = comp as UnityEngine.UI.Text;
			txt.font = UnityEngine.Resources.GetBuiltinResource<UnityEngine.Font>("Arial.ttf");
			txt.alignment = UnityEngine.TextAnchor.MiddleCenter;
			txt.horizontalOverflow = UnityEngine.HorizontalWrapMode.Overflow;
		}
		public static void setupComponent(UnityEngine.Component comp)
		{
			System.Action<UnityEngine.Component> setting = null;
			if (defaultSetting.TryGetValue(comp.GetType(), out setting))
			{
				setting(comp);
			}
		}

		public static UnityEngine.UI.Button createItemButton(string name)
		{
			var btn = createUI<UnityEngine.UI.Button>(null, name, 0, 100);
			var txt = createUI<UnityEngine.UI.Text>(btn.transform, "txt", 0, 0);
			setUIFill(txt.transform);
			txt.color = UnityEngine.Color.black;
			txt.text = name;
			return btn;
		}
		public static UnityEngine.UI.Toggle createItemToggle(string name)
		{
			var toggle = createUI<UnityEngine.UI.Toggle>(null, name, 0, 100);

			// There is no default setup for Toggle, so its background Image is added and coloured
			// here.
			var img = toggle.gameObject.AddComponent<UnityEngine.UI.Image>();
			setupComponent(img);
			img.color = new UnityEngine.Color(0.8f, 0.8f, 0.8f, 0.5f);
			toggle.targetGraphic = img;

			// The mark fills the toggle, and the Toggle shows it only while on.
			var mark = createUI<UnityEngine.UI.Image>(toggle.transform, "mak", 0, 0);
			setUIFill(mark.transform);
			mark.color = new UnityEngine.Color(0, 0, 0.8f, 0.5f);
			toggle.graphic = mark;

			var txt = createUI<UnityEngine.UI.Text>(toggle.transform, "txt", 0, 0);
			setUIFill(txt.transform);
			txt.color = UnityEngine.Color.black;
			txt.text = name;
			return toggle;
		}

		public static T createUI<T>(UnityEngine.Transform parent, string name, float x, float width) where T : UnityEngine.Component
		{
			return createUI<T>(parent, name, new UnityEngine.Rect(x, 0, width, 25));
		}
		public static void setUIRect(UnityEngine.Transform trans, UnityEngine.Rect rect)
		{
			var rt = trans as UnityEngine.RectTransform;
			// Anchors and pivot sit at the parent's bottom-left corner, so rect.position is an
			// offset from that corner and rect.size is the absolute size.
			rt.anchorMin = rt.anchorMax = rt.pivot = UnityEngine.Vector2.zero;
			rt.anchoredPosition = rect.position;
			rt.sizeDelta = rect.size;
		}
		public static void setUIFill(UnityEngine.Transform trans)
		{
			// Stretches to the parent's full rect with zero margins.
			var rt = trans as UnityEngine.RectTransform;
			rt.anchorMin = UnityEngine.Vector2.zero;
			rt.anchorMax = UnityEngine.Vector2.one;
			rt.offsetMin = UnityEngine.Vector2.zero;
			rt.offsetMax = UnityEngine.Vector2.zero;
		}
		public static T createUI<T>(UnityEngine.Transform parent, string name, UnityEngine.Rect rect) where T : UnityEngine.Component
		{
			var go = new UnityEngine.GameObject(name);
			var rt = go.AddComponent<UnityEngine.RectTransform>();
			// Passing false keeps the local layout; a null parent leaves the object at the scene
			// root.
			rt.SetParent(parent, false);
			setUIRect(rt, rect);
			var comp = go.AddComponent<T>();
			DebugGUI.setupComponent(comp);
			return comp;
		}
	}
}
