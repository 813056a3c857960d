/*
 * Rate prompt button that loops three Spine animations on a 6-second cycle, with waits of 1, 1.5,
 * 2.3 and 1.2 seconds. When clicked, it calls rateTool.GotoRate and logs a Firebase event.
 */
using Firebase.Analytics;
using I2.Loc;
using Spine.Unity;
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;

public class RateBtn : MonoBehaviour, IPointerClickHandler
{
    public SkeletonGraphic skeletonGraphic;
    public BaaBaaPlane.RateTool rateTool;

    void Start()
    {
        StartCoroutine(Go());
    }

    IEnumerator Go()
    {
        // The loop never exits; it ends only when Unity stops the coroutine, such as when the
        // object is disabled or destroyed.
        while (true)
        {
            yield return new WaitForSeconds(1);
            skeletonGraphic.AnimationState.SetAnimation(0, "animation", false);
            yield return new WaitForSeconds(1.5f);
            skeletonGraphic.AnimationState.SetAnimation(0, "animation3", false);
            yield return new WaitForSeconds(2.3f);
            skeletonGraphic.AnimationState.SetAnimation(0, "animation2", false);
            yield return new WaitForSeconds(1.2f);
        }
    }
    void IPointerClickHandler.OnPointerClick(PointerEventData eventData)
    {
        rateTool.GotoRate();
        FirebaseAnalytics.LogEvent("click_rate_btn");
    }
}
