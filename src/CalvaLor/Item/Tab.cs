/*
 * Switches between panels with a set of toggles paired by list index. Awake collects the toggles
 * and panels from the children of two objects taken from a GameObjectList, and Start wires every
 * toggle to OnToggleValueChanged. AddTab and RemoveTab change both lists together. Whenever any
 * toggle changes, each panel is shown or hidden to match the toggle at its index, either by
 * activation or by CanvasGroup alpha and raycast blocking. Subscribers to TabClickCallBack receive
 * the panel of a toggle that is on.
 */
using System;
using System.Linq;
using System.Collections.Generic;

using WelviVio;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;


namespace CalvaLor.Item
{
    /// <summary>
    /// version 1.0
    /// </summary>
    public class Tab : TKBehaviour
    {
        /// <summary>
        /// Chooses how unselected panels are hidden: kept active but fully transparent and not
        /// blocking raycasts, or deactivated.
        /// </summary>
        public bool usingTransparency = false;

        /// <summary>
        /// Paired with panelList by index; OnToggleValueChanged reads the toggle at each panel's
        /// index.
        /// </summary>
        public List<Toggle> toggleList = new List<Toggle>();

        public List<GameObject> panelList = new List<GameObject>();

        private GameObject toggleGroup;
        private GameObject panelGroup;

        private System.Action<GameObject> _tabClickCallBack;
        public event Action<GameObject> TabClickCallBack
        {
            add
            {
                if (_tabClickCallBack == null)
                {
                    _tabClickCallBack = value;
                }
                else
                {
                    _tabClickCallBack += value;
                }
            }
            remove
            {
                _tabClickCallBack -= value;
            }
        }

        protected override void Awake()
        {
            base.Awake();

            // Entry 0 of the GameObjectList on this object holds the toggles' parent and entry 1
            // the panels' parent; their children pair up in child order.
            this.toggleGroup = this.gameObject.GetComponent<GameObjectList>().GameObjectLst[0];
            this.panelGroup = this.gameObject.GetComponent<GameObjectList>().GameObjectLst[1];

            //prepare for data
            for (int i = 0; i < this.toggleGroup.transform.childCount; i++)
            {
                Toggle toggle = this.toggleGroup.transform.GetChild(i).gameObject.GetComponent<Toggle>();
                this.toggleList.Add(toggle);

                Text[] texts = toggle.GetComponentsInChildren<Text>();
                // A toggle with exactly two Text children shows the second only while it is on;
                // this is set once here.
                if(texts.Length == 2 && texts[1] != null)
                {
                    texts[1].gameObject.SetActive(toggle.isOn);
                }
            }

            for (int i = 0; i < this.panelGroup.transform.childCount; i++)
            {
                this.panelList.Add(this.panelGroup.transform.GetChild(i).gameObject);
            }
        }

        protected override void Start()
        {
            base.Start();

            for (int i = 0; i < this.toggleList.Count(); i++)
            {
                // Removing before adding keeps a toggle registered through AddTab before Start
                // from getting the handler twice.
                this.toggleList[i].onValueChanged.RemoveListener(OnToggleValueChanged);
                this.toggleList[i].onValueChanged.AddListener(OnToggleValueChanged);
            }
        }

        public void AddTab(Toggle toggle, GameObject panel)
        {
            toggle.onValueChanged.RemoveListener(OnToggleValueChanged);
            toggle.onValueChanged.AddListener(OnToggleValueChanged);

            this.toggleList.Add(toggle);
            this.panelList.Add(panel);
        }

        public void RemoveTab(Toggle toggle)
        {
            int index = this.toggleList.IndexOf(toggle);
            if (index < 0)
            {
                Debug.LogError("Tab :: RemoveTab(Toggle toggle) : (index < 0)");
                return;
            }

            // Drops every listener on the toggle, not only this component's handler.
            toggle.onValueChanged.RemoveAllListeners();

            this.toggleList.Remove(toggle);
            // The panel is removed at the toggle's index so both lists stay aligned.
            this.panelList.RemoveAt(index);
        }

        public void RemoveTab(GameObject panel)
        {
            int index = this.panelList.IndexOf(panel);
            if (index < 0)
            {
                Debug.LogError("Tab :: RemoveTab(GameObject panel) : (index < 0)");
                return;
            }

            Toggle toggle = this.toggleList[index];
            toggle.onValueChanged.RemoveAllListeners();

            this.toggleList.Remove(toggle);
            this.panelList.Remove(panel);
        }

        public void OnToggleValueChanged(bool check)
        {
            // Stops any coroutine running on this component before the panels are switched.
            StopAllCoroutines();
            for (int i = 0; i < this.panelList.Count(); i++)
            {
                if (this.usingTransparency)
                {
                    //保证已配置的界面是激活状态的,以通过CallBack(Action) 获取界面信息结束返回时显示该界面
                    if (!this.panelList[i].activeSelf)
                    {
                        this.panelList[i].SetActive(true);
                    }

                    // A CanvasGroup is added when missing, so transparency mode can hide a panel
                    // while it stays active.
                    CanvasGroup component = this.panelList[i].GetComponent<CanvasGroup>();
                    if (component == null) component = this.panelList[i].AddComponent<CanvasGroup>();

                    if (this.toggleList[i].isOn)
                    {
                        component.alpha = 1;
                        component.blocksRaycasts = true;
                    }
                    else
                    {
                        component.alpha = 0;
                        component.blocksRaycasts = false;
                    }
                }
                else
                {
                    // An existing CanvasGroup is reset to visible, so a panel hidden by
                    // transparency mode shows again once it is activated.
                    CanvasGroup component = this.panelList[i].GetComponent<CanvasGroup>();
                    if (component != null)
                    {
                        component.alpha = 1;
                        component.blocksRaycasts = true;
                    }

                    this.panelList[i].SetActive(this.toggleList[i].isOn);
                }

                // Only the panel whose toggle is on is passed, and only for events carrying true,
                // so the off event from the toggle being deselected raises no callback.
                if (this.toggleList[i].isOn && _tabClickCallBack != null && check)
                {
                    _tabClickCallBack(this.panelList[i]);
                }
            }

        }

        public void HideToggle(int index)
        {
            // An index at or past the count is ignored; only the toggle is hidden, and its panel
            // is left as it is.
            if (index < this.toggleList.Count())
            {
                this.toggleList[index].gameObject.SetActive(false);
            }
        }
    }
}
