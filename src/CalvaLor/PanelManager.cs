using System;
using UnityEngine;
using WelviVio;

namespace CalvaLor
{
    /// <summary>
    /// Creates panels under the stage's UI root. A screen panel replaces the one shown before.
    /// </summary>
    public class PanelManager
    {
        UIPanel _screenPanel;

        public Transform UIRoot { get; private set; }

        public void Initialize(Transform uiRoot)
        {
            UIRoot = uiRoot;
        }

        public UIPanel AddPanel<T>(PanelDescriptor panelDesc) where T : UIPanel
        {
            return ShowPanel<T>(panelDesc, UIRoot.gameObject, null);
        }

        public UIPanel ShowScreenPanel<T>(PanelDescriptor panelDesc) where T : UIPanel
        {
            if (_screenPanel != null)
            {
                _screenPanel.Close();
            }
            _screenPanel = AddPanel<T>(panelDesc);
            return _screenPanel;
        }

        /// <summary>
        /// A host object under parent carries the panel; the panel loads its prefab (none for a null
        /// descriptor) and calls onCreated with the instance when it is set up.
        /// </summary>
        public static UIPanel ShowPanel<T>(PanelDescriptor panelDesc, GameObject parent, Action<UIPanel, GameObject> onCreated) where T : UIPanel
        {
            var host = new GameObject(typeof(T).Name, typeof(RectTransform));
            if (parent != null)
            {
                host.transform.SetParent(parent.transform, false);
                ((RectTransform)host.transform).AnchorToCorners();
            }
            T panel = host.AddComponent<T>();
            if (onCreated != null)
            {
                panel.AddLoadedNotify(onCreated);
            }
            if (panelDesc != null)
            {
                panel.LoadPanel(panelDesc.AssetBundle, panelDesc.Name);
            }
            else
            {
                panel.LoadPanel(null, null);
            }
            return panel;
        }
    }
}
