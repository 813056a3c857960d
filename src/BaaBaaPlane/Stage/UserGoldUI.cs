/*
 * Shows the user's gold count in a Text and keeps it current. Start writes the current value and
 * subscribes to UserDataMgr's GoldUpdateEvent, and OnDestroy unsubscribes. The optional button
 * opens the shop panel and logs an analytics event.
 */
using UnityEngine;
using UnityEngine.UI;
using Firebase.Analytics;
using CalvaLor;
using CalvaLor.Item;
using LitJson;

namespace BaaBaaPlane.Stage
{
    public class UserGoldUI : MonoBehaviour
    {

        public Button moreCoinBtn;
        public Text curCoinCount;

        // Use this for initialization
        void Start()
        {
            InitUI();
            // Subscribing after InitUI means the text already holds the current value before any
            // update arrives.
            UserDataMgr.Instance.GoldUpdateEvent += OnUserGoldUpdate;

        }

        void OnDestroy()
        {
            // Without this, the singleton's event would keep calling into a destroyed component.
            UserDataMgr.Instance.GoldUpdateEvent -= OnUserGoldUpdate;
        }

        private void InitUI( )
        {
            // moreCoinBtn may be left unassigned; curCoinCount must be set.
            if ( moreCoinBtn != null )
            {
                moreCoinBtn.onClick.AddListener( OnMoreCoinBtn );
            }
            curCoinCount.text = UserDataMgr.Instance.GetUserGold() + "";
        }

        private void OnMoreCoinBtn()
        {
            ShopPanel shopPanel = new ShopPanel("prefab/main", "shop_panel", string.Empty, true, false);
            shopPanel.isBlurBackGround = true;
            shopPanel.show();
            FirebaseAnalytics.LogEvent("click_get_more_gold_btn");
        }

        private void OnUserGoldUpdate( int newGoldCount)
        {
            curCoinCount.text = newGoldCount + "";
        }
    }
}
