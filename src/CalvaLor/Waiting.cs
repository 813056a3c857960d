/*
 * A single shared, modal wait overlay driven by static calls. NotifyShow counts requests and
 * builds and shows the overlay only on the first; NotifyDispose counts down and closes it at zero;
 * ForceDispose closes it at once and resets the count. A timer on a shared CCNode closes the
 * overlay if no matching NotifyDispose arrives. Once the prefab loads, its sprite fades in over
 * the requested delay.
 */
using UnityEngine;
using TKAction;
using CalvaLor;
using CalvaLor.Item;

namespace CalvaLor
{
    public class Waiting : PopLayout
    { //产品要求所有的Waiting都要统一
        public static string s_assetBundle = "prefab/fx/ui/loading_p";
         public static string s_resName = "loading_p";
        private const float MAX_WAIT = 20.0f;
        private static Waiting waiting = null;
        /// <summary>
        /// Loaded once on the first show and then reused for every later overlay.
        /// </summary>
        private static LoadedAsset s_wait_asset;
        private static CCNode sNode = new CCNode();

        /// <summary>
        /// Example: two NotifyShow calls make 2; one NotifyDispose leaves 1 and the overlay stays;
        /// a second brings it to 0 and closes it.
        /// </summary>
        private static int showCount = 0;
        private static float delayShowTime = 0.5f;
        protected Waiting(string assetBundle, string resName, string id, bool mode, bool isSystemDlg)
            : base(assetBundle, resName, id, mode, true)
        {

        }

        public static void NotifyShow(float delayTime = 0.5f, float duration = 20.0f)
        {
            showCount++;
            delayShowTime = delayTime;
            Diagnostic.Log("Waiting :: NotifyShow, showCount= " + showCount);
            if (showCount > 1)
            {
                // A nested request only adds to the count and arms the one timeout again, which
                // then closes the overlay duration seconds after the latest request, so the timer
                // of a request already disposed cannot close it; the delay of the first call stays
                // in effect.
                sNode.UnscheduleAllSelectors();
                sNode.ScheduleOnce((float t) =>
                {
                    ForceDispose();
                }, duration);
                return;
            }


            if (s_wait_asset == null)
            {
                s_wait_asset = ResourceUtil.LoadAssetToReleaseList<GameObject>(s_assetBundle, s_resName);
            }

            waiting = new Waiting(s_assetBundle, s_resName, string.Empty, true, true);
            waiting.AddNotifyLoadedCB(OnLoaded);

            waiting.isBlurBackGround = false;
            waiting.isAlphaMask = true;
            waiting.AlphaMask = 0.5f;
            waiting.show();
            // The first request's timer counts down once through NotifyDispose, while a nested
            // request's timer closes the overlay outright.
            sNode.ScheduleOnce((float t) =>
            {
                NotifyDispose();
            }, duration);
        }

        private static void OnLoaded()
        {
            if (waiting != null && waiting.prefab_GameObject != null)
            {
                GameObject go = waiting.prefab_GameObject;

                SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
                if (renderer == null)
                {
                    renderer = go.GetComponentInChildren<SpriteRenderer>();
                }
                // The sprite starts transparent and reaches full alpha after delayShowTime
                // seconds, with cubic ease-in.
                sNode.RunAction(new CCEaseCubicIn(new CCActionSpriteAlpha(delayShowTime, 0.0f, 1.0f, renderer)));
            }
        }

        public static void ForceDispose()
        {
            if (waiting != null)
            {
                Diagnostic.Log("Waiting :: NotifyDispose, ForceDispose");
                // The count is reset only when an overlay exists; with none, the count is left
                // unchanged.
                showCount = 0;
                Waiting keeptmp = waiting;
                // The static is cleared before dispose, so calls made during disposal see no
                // overlay; the fade and all timers are stopped as well.
                waiting = null;
                sNode.StopAllActions();
                sNode.UnscheduleAllSelectors();
                keeptmp.dispose();
            }
        }

        public static void NotifyDispose()
        {
            // The count never goes below zero; an extra call at zero still reaches ForceDispose,
            // which does nothing when no overlay exists.
            if (showCount > 0)
            {
                showCount--;
            }
            Diagnostic.Log("Waiting :: NotifyDispose, showCount= " + showCount);
            if (showCount <= 0)
            {
                ForceDispose();
            }
        }

        public static bool HasWaiting() { return showCount >= 1; }
    }
}
