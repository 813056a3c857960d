/*
 * Builds a debug menu on a canvas that survives scene loads, opened and closed through
 * click_switch. Start hooks doSwitch to click_switch, and each switch flips opened and calls
 * updateState, which shows or hides the frame-rate view and the item list. On opening, buidItems
 * clones every BuiltinItem under builtinItems and then runs each registered open handler, which
 * adds rows through the AddDebug methods. All rows pass through AddDebugItem, which records them
 * in addonItems so that clearItems can destroy them on close; menus are rebuilt from scratch at
 * every opening.
 */
namespace CalvaLor.Extensions.GameDebug
{
	public class DebugCanvas : UnityEngine.MonoBehaviour
	{
		public ItemPrefabs prefabs;
		public UnityEngine.RectTransform itemsContainer;
		public NoBlockClickHandler click_switch;
		public FrameRateView frameRateView;
		//  解决 AddComponent 无法设置参数的问题
		public UnityEngine.GameObject builtinItems;
		private bool opened;

		/// <summary>
		/// Holds every item and menu toggle placed since the last opening. clearItems destroys
		/// their objects, and buidItems empties the list at the next opening.
		/// </summary>
		private System.Collections.Generic.List<UnityEngine.Component> addonItems = new System.Collections.Generic.List<UnityEngine.Component>();
		/// <summary>
		/// Maps each menu name to its itemsContainer child. It is cleared on close because the menu
		/// objects are destroyed then.
		/// </summary>
		private System.Collections.Generic.Dictionary<string, UnityEngine.Transform> menuContainers = new System.Collections.Generic.Dictionary<string, UnityEngine.Transform>();

		protected void Awake()
		{
			UnityEngine.Object.DontDestroyOnLoad(gameObject);
		}

		/// <summary>
		/// Static and locked, so handlers registered from anywhere persist across scene loads and
		/// run at every opening.
		/// </summary>
		private static System.Collections.Generic.List<System.Action<DebugCanvas>> openHandlers = new System.Collections.Generic.List<System.Action<DebugCanvas>>();
		/// <summary>
		/// Removes handlers whose delegate target is an instance of type. Handlers built from
		/// static methods have a null target and are never matched.
		/// </summary>
		public static void ClearHandlers(System.Type type)
		{
			lock (openHandlers)
			{
				openHandlers.RemoveAll(h => type.IsInstanceOfType(h.Target));
			}
		}
		public static void addOpenHandler(System.Action<DebugCanvas> handler)
		{
			lock (openHandlers)
			{
				openHandlers.Add(handler);
			}
		}

		/// <summary>
		/// Only the first two segments of path are used. "A/B" puts an item named B under menu A,
		/// and "C" goes straight into itemsContainer with the name C. The item is activated last,
		/// after naming and parenting, so its Start sees the final label.
		/// </summary>
		public void AddDebugItem(string path, UnityEngine.Component item, UnityEngine.UI.Text text = null)
		{
			var items = path.Split('/');
			var name = path;
			var container = itemsContainer.transform as UnityEngine.Transform;
			if (items.Length > 1)
			{
				container = getMenuContainer(items[0]);
				name = items[1];
			}
			item.gameObject.name = name;
			if (text)
				text.text = name;
			item.transform.SetParent(container, false);
			addonItems.Add(item);
			item.gameObject.SetActive(true);
		}
		public UnityEngine.UI.Dropdown AddDebugDropdown(string path, string itemsStr, int currIndex, UnityEngine.Events.UnityAction<int> action)
		{
			var item = UnityEngine.Object.Instantiate(prefabs.dropdown);
			item.ClearOptions();
			item.AddOptions(new System.Collections.Generic.List<string>(itemsStr.Split(';')));
			item.value = currIndex;
			item.onValueChanged.AddListener(action);
			AddDebugItem(path, item, item.captionText);
			return item;
		}
		public UnityEngine.UI.Button AddDebugInfo(string path, System.Func<string> infoFunc, float updateInterval = 0.5f)
		{
			var button = UnityEngine.Object.Instantiate(prefabs.button);
			var txt = button.GetComponentInChildren<UnityEngine.UI.Text>();
			AddDebugItem(path, button, txt);

			var info = UnityEngine.Object.Instantiate(prefabs.info);
			var infoText = info.GetComponentInChildren<UnityEngine.UI.Text>();
			info.transform.SetParent(button.transform, false);

			// The info text is computed once now and again each time the button is clicked.
			infoText.text = infoFunc();
			button.onClick.AddListener(delegate ()
			{
				infoText.text = infoFunc();
			});

			return button;
		}
		public UnityEngine.UI.Button AddDebugButton(string path, UnityEngine.Events.UnityAction action)
		{
			var item = UnityEngine.Object.Instantiate(prefabs.button);
			item.onClick.AddListener(delegate ()
			{
				action();
			});
			AddDebugItem(path, item, item.GetComponentInChildren<UnityEngine.UI.Text>());
			return item;
		}
		public UnityEngine.UI.Toggle AddDebugToggle(string path, bool on, UnityEngine.Events.UnityAction<bool> action)
		{
			var item = UnityEngine.Object.Instantiate(prefabs.toggle);
			// isOn is set before the listener is attached, so the initial state does not call
			// action.
			item.isOn = on;
			item.onValueChanged.AddListener(action);

			AddDebugItem(path, item, item.GetComponentInChildren<UnityEngine.UI.Text>());
			return item;
		}

		/// <summary>
		/// On the first use of a name, creates a collapsed menu toggle whose itemsContainer child
		/// is shown only while the toggle is on. Later calls with the same name reuse that
		/// container.
		/// </summary>
		private UnityEngine.Transform getMenuContainer(string name)
		{
			UnityEngine.Transform container = null;
			if (!menuContainers.TryGetValue(name, out container))
			{
				var item = UnityEngine.Object.Instantiate(prefabs.menu);
				var txt = item.GetComponentInChildren<UnityEngine.UI.Text>();
				txt.text = name;

				item.isOn = false;
				var itemContainer = item.transform.Find("itemsContainer");
				item.onValueChanged.AddListener(delegate (bool b)
				{
					itemContainer.gameObject.SetActive(b);
				});
				itemContainer.gameObject.SetActive(false);

				item.transform.SetParent(itemsContainer.transform, false);
				addonItems.Add(item);

				menuContainers.Add(name, itemContainer);
				container = itemContainer;
			}
			return container;
		}

		public void buidItems()
		{
			addonItems.Clear();
			// Passing true includes inactive templates. Each template is cloned, so the originals
			// under builtinItems stay untouched and only the clones are destroyed on close.
			foreach (var item in builtinItems.GetComponentsInChildren<BuiltinItem>(true))
			{
				var realItem = UnityEngine.Object.Instantiate(item);
				AddDebugItem(realItem.path, realItem, realItem.getTextComponent());
			}
			lock (openHandlers)
			{
				foreach (var h in openHandlers)
				{
					h(this);
				}
			}
		}
		private void clearItems()
		{
			menuContainers.Clear();
			foreach (var c in addonItems)
				if (c)
					UnityEngine.Object.Destroy(c.gameObject);

		}

		protected void Start()
		{
			click_switch.clickListener += doSwitch;
			updateState();
		}

		private void updateState()
		{
			frameRateView.gameObject.SetActive(opened);
			itemsContainer.gameObject.SetActive(opened);
			if (opened)
			{
				buidItems();
			}
			else
				clearItems();
		}
		private void doSwitch()
		{
			opened = !opened;
			updateState();
		}


	}
}
