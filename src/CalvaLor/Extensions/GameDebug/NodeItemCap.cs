/*
 * Gives a tree node a button that times a subclass-defined render step ten times, one step per
 * frame. It shows each step's cost and then the average, to three decimals. The step draws into
 * the button's RawImage texture, or into a screen-sized temporary texture that the item keeps and
 * releases when it is destroyed.
 */
namespace CalvaLor.Extensions.GameDebug {
    using UnityEngine;
    using UnityEngine.UI;
    using System.Collections;
    using System.Collections.Generic;

    public abstract class NodeItemCap : NodeItemBase {
        public Button btn_test;
        public Text txt_test;

        protected void Start() {
            btn_test.onClick.AddListener(doTest);
        }

        /// <summary>
        /// Returns the cost of one measurement; the caller only formats and averages it, so the
        /// unit is set by the subclass.
        /// </summary>
        protected abstract float doTestStep(RenderTexture target);

        RenderTexture _temporary;

        protected void OnDestroy() {
            if (_temporary != null) {
                RenderTexture.ReleaseTemporary(_temporary);
            }
        }

        private void doTest() {
            StartCoroutine(doTestThread(10));
        }

        /// <summary>
        /// Reuses the button's RenderTexture when there is one; otherwise takes a screen-sized
        /// temporary texture that stays on the image until OnDestroy releases it.
        /// </summary>
        private RenderTexture getTexture(Button btn) {
            RenderTexture rt = null;
            var img = btn.targetGraphic as RawImage;
            var aa = img.texture as RenderTexture;
            if (aa != null) {
                rt = aa;
            }
            else {
                rt = RenderTexture.GetTemporary(Screen.width, Screen.height, 8);
                _temporary = rt;
                img.texture = rt;
            }
            return rt;
        }

        /// <summary>
        /// Yielding null after each step spreads the runs over frames; the final text is the mean,
        /// so costs summing to 25.0 over 10 runs show 2.500.
        /// </summary>
        private IEnumerator doTestThread(int times) {
            var target = getTexture(btn_test);
            float total = 0;
            for (int i = 0; i < times; i++) {
                var cost = doTestStep(target);
                this.txt_test.text = cost.ToString("N3");
                total += cost;
                yield return null;
            }
            this.txt_test.text = (total / times).ToString("N3");
        }
    }

}
