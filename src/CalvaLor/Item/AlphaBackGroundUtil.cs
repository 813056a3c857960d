/*
 * Creates, shows, hides and fades the dimming backdrop behind a popup layout. Depending on
 * CalvaLorConfig, the backdrop is either a child named Pop_AlphaBg with an Image, a ScreenBgScaler
 * and a fade-in TweenAlpha, or an Image stretched over the layout object itself. GetAlphaBG finds
 * whichever of the two exists, preferring the child, and ShowAlphaBG and HideAlphaBG toggle it.
 * AlphaMaskDisposeAct sets up a fade-out on the child only. GetAlphaColor reads the popup's
 * AlphaMask either as an on/off switch or as the alpha itself.
 */
using UnityEngine;
using UnityEngine.UI;
using NTween;

namespace CalvaLor.Item
{
    public class AlphaBackGroundUtil
    {
        static string ms_alpha_bg_name = "Pop_AlphaBg";

        /// <summary>
        /// The child backdrop is used when PopAlphaBgAct is on and either the new method is off or
        /// popCount is 1. Under the new method, only the first popup gets the child with a fade-in,
        /// and later popups colour their own layout object. When PopAlphaBgAct is off, every popup
        /// uses the layout object's Image.
        /// </summary>
        public static void CreateAlphaMask(PopLayout popLayout, int popCount)
        {
            if (popLayout != null && popLayout.layout_GameObject != null)
            {
                bool act = CalvaLorConfig.Instance.PopAlphaBgAct();

                if (act && (CalvaLorConfig.Instance.IsNewAlphaBGMethod() == false || popCount == 1))
                {
                    // An existing child is reused, so calling this again on the same layout
                    // recolours it and resets its tween instead of adding a second backdrop.
                    Transform trans = popLayout.layout_GameObject.transform.Find(ms_alpha_bg_name);
                    GameObject alphaBG = null;
                    if (trans != null)
                    {
                        alphaBG = trans.gameObject;
                    }

                    if (alphaBG == null)
                    {
                        alphaBG = new GameObject(ms_alpha_bg_name, new System.Type[] { typeof(Image), typeof(ScreenBgScaler) });
                        // Passing false makes the new child keep its local transform values
                        // instead of preserving its world position.
                        alphaBG.transform.SetParent(popLayout.layout_GameObject.transform, false);
                    }

                    if (alphaBG != null)
                    {
                        var alphaImage = alphaBG.GetComponent<Image>();
                        if (alphaImage != null)
                        {
                            alphaImage.color = GetAlphaColor(popLayout);

                            //set tween alpha anim
                            var tweenAlpha = alphaImage.gameObject.GetComponent<TweenAlpha>();
                            if (tweenAlpha == null)
                            {
                                tweenAlpha = alphaImage.gameObject.AddComponent<TweenAlpha>();
                            }
                            tweenAlpha.from = 0;
                            // The tween's end value is read back from the colour just set. Under
                            // the new method with AlphaMask 0, both ends are 0 and the backdrop
                            // stays invisible.
                            tweenAlpha.to = alphaImage.color.a;
                            tweenAlpha.duration = 0.20f;
                            tweenAlpha.style = NTween.UITweener.Style.Once;
                        }
                    }
                }
                else
                {
                    var graphic = popLayout.layout_GameObject.GetComponent<Image>();
                    if (graphic == null)
                    {
                        graphic = popLayout.layout_GameObject.AddComponent<Image>();
                    }

                    if (graphic != null)
                    {
                        graphic.color = GetAlphaColor(popLayout);
                        // Anchors at (0,0) and (1,1) with a zero sizeDelta stretch this Image to
                        // fill its parent rect exactly.
                        graphic.rectTransform.anchorMin = new Vector2(0, 0);
                        graphic.rectTransform.anchorMax = new Vector2(1, 1);
                        graphic.rectTransform.sizeDelta = new Vector2(0, 0);
                    }
                }
            }
        }

        /// <summary>
        /// Under the new method, AlphaMask acts as an on/off switch: above 0 the configured colour
        /// is used unchanged, and at 0 or below the result is black with alpha 0. Under the old
        /// method, AlphaMask is the alpha of black, so 0.6 gives (0, 0, 0, 0.6).
        /// </summary>
        static Color GetAlphaColor(PopLayout popLayout)
        {
            Color alphaColor = Color.black;
            if (CalvaLorConfig.Instance.IsNewAlphaBGMethod())
            {
                if (popLayout.AlphaMask > 0)
                {
                    alphaColor = CalvaLorConfig.Instance.AlphaBgColor();
                }
                else
                {
                    alphaColor.a = 0;
                }


            }
            else
            {
                alphaColor = new Color(0, 0, 0, popLayout.AlphaMask);
            }

            return alphaColor;
        }

        /// <summary>
        /// The child is looked for only while PopAlphaBgAct is on. Otherwise, or when the child is
        /// missing or has no Image, the layout object's own Image is returned. That is null if the
        /// layout object has no Image.
        /// </summary>
        public static Image GetAlphaBG(PopLayout popLayout)
        {
            Image img = null;
            if (popLayout != null && popLayout.layout_GameObject != null)
            {
                if (CalvaLorConfig.Instance.PopAlphaBgAct())
                {
                    Transform trans = popLayout.layout_GameObject.transform.Find(ms_alpha_bg_name);
                    GameObject alphaBG = null;
                    if (trans != null)
                    {
                        alphaBG = trans.gameObject;
                        if (alphaBG != null)
                        {
                            img = alphaBG.GetComponent<Image>();
                        }
                    }
                }

                if (img == null)
                {
                    img = popLayout.layout_GameObject.GetComponent<Image>();
                }
            }

            return img;
        }

        public static void ShowAlphaBG(PopLayout popLayout)
        {
            Image img = GetAlphaBG(popLayout);
            if (img != null)
            {
                img.enabled = true;
            }
        }

        public static void HideAlphaBG(PopLayout popLayout)
        {
            Image img = GetAlphaBG(popLayout);
            if (img != null)
            {
                img.enabled = false;
            }
        }

        /// <summary>
        /// Fades only the Pop_AlphaBg child, from AlphaMask to 0 over 0.1 seconds. A layout that
        /// uses its own Image is left unchanged, and nothing happens when the child is missing.
        /// </summary>
        public static void AlphaMaskDisposeAct(PopLayout popLayout)
        {
            if (popLayout != null && popLayout.layout_GameObject != null)
            {
                Transform trans = popLayout.layout_GameObject.transform.Find("Pop_AlphaBg");
                GameObject alphaBG = null;
                if (trans != null)
                {
                    alphaBG = trans.gameObject;
                    if (alphaBG != null)
                    {
                        var alphaImage = alphaBG.GetComponent<Image>();
                        if (alphaImage != null)
                        {
                            var tweenAlpha = alphaImage.gameObject.GetComponent<TweenAlpha>();
                            if (tweenAlpha == null)
                            {
                                tweenAlpha = alphaImage.gameObject.AddComponent<TweenAlpha>();
                            }
                            tweenAlpha.from = popLayout.AlphaMask;
                            tweenAlpha.to = 0.0f;
                            tweenAlpha.duration = 0.10f;
                            tweenAlpha.style = NTween.UITweener.Style.Once;
                        }
                    }
                }
            }
        }
    }
}
