/*
 * Drives a stage transition. Initialize requests six prefabs through IAssetService and retains
 * each handle. OnResLoaded sets Loaded only once every requested asset reports that it is loaded.
 * NotifyStageStep records the step, shows a pop layout on STAGE_STEP_SHOW and forwards each step
 * to subscribers. Hide disposes the layouts that Show created and raises STAGE_STEP_HIDE.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CalvaLor;
using CalvaLor.Item;
using CalvaLor.OnceOff;
using CalvaLor.TkLog;

namespace BaaBaaPlane.Stage
{
	public class Transition: ITransition
	{
		public bool IsPrepared
		{ get; set; }

		public STAGE_STEP CurStep
		{ get; set; }

        private TransitionHandler _transitionHandler;
        /// <summary>
        /// The first subscriber is assigned directly and later ones are combined. Removing the last
        /// one leaves the field null, which is why every invoke checks for null first.
        /// </summary>
        public event TransitionHandler EventRaise
        {
            add
            {
                if (_transitionHandler == null)
                {
                    _transitionHandler = value;
                }
                else
                {
                    _transitionHandler += value;
                }
            }
            remove
            {
                _transitionHandler -= value;
            }
        }

        public bool Loaded
        {
            get;
            set;
        }

        public bool Enable
        {
            get;
            set;
        }

        public string txtContent
        {
            get;
            set;
        }

        public bool OnlyNeedRealyTime
        {
            get;
            set;
        }

        public float ShowAnimTime
        {
            get
            {
                // The show animation time is always zero.
                return 0f;
            }
        }

		/// <summary>
		/// Holds the layouts created by Show, so that Hide can dispose all of them.
		/// </summary>
		private List<PopLayout> popLayoutList = new List<PopLayout> ();
		/// <summary>
		/// Holds the retained asset handles. OnResLoaded scans this list to decide Loaded.
		/// </summary>
		private List<LoadedAsset> loadedAssetList = new List<LoadedAsset> ();

		public IEnumerator Initialize ()
		{
            IAssetService assetService = CalvaLor.Services.GetService<IAssetService>();

            Dictionary<string, string> assetNameDic = new Dictionary<string, string>();
            // Dictionary.Add throws on a duplicate key, so each asset name must be unique.
            assetNameDic.Add("match_transition_panel", "prefab/ui/transition/match_transition_panel");
            assetNameDic.Add("vs", "prefab/fx/ui/vs_match");
            assetNameDic.Add("card_disappear_fx_vs", "prefab/fx/ui/card_disappear_fx_vs");
            assetNameDic.Add("transition_panel", "prefab/ui/transition/transition_panel");
            assetNameDic.Add("risk_loading_panel", "prefab/ui/transition/risk_loading_panel");
            assetNameDic.Add("GuideGameResult", "prefab/ui/guidegameresult");



            foreach (var kv in assetNameDic)
            {
                LoadedAsset loadedAsset = assetService.LoadAsset<GameObject>(kv.Value, kv.Key, OnResLoaded, false);
                // Each handle is retained before it is listed, and the list is what the
                // loaded-state check iterates.
                ExtendRefCounter.Retain(loadedAsset);
                loadedAssetList.Add(loadedAsset);
            }

			// All requests are issued before the first yield, so the coroutine ends at once.
			// Completion shows up through Loaded, not through the end of the coroutine.
			yield break;
		}

        /// <summary>
        /// Recomputes Loaded from scratch on every callback. For example, after five of the six
        /// assets load, Loaded stays false, and the sixth callback sets it true.
        /// </summary>
        private void OnResLoaded(GameObject go, string assetBundleName)
        {
            foreach (var loadedAsset in loadedAssetList)
            {
                if (loadedAsset.IsLoaded == false)
                {
                    Loaded = false;
                    return;
                }
            }

            Loaded = true;
        }

		public void Show ()
		{
			IsPrepared = true;
			// Each Show call adds another layout, so repeated calls stack layouts until Hide.
			var tPopLayout = new PopLayout (true, false);
			tPopLayout.show ();
			popLayoutList.Add (tPopLayout);
		}

		public void Hide ()
		{
			for (int i = 0; i < popLayoutList.Count; i++) {
				var popLayout = popLayoutList [i];
				popLayout.dispose ();
				popLayout = null;
			}
			// The list is cleared after disposal, so a second Hide does not dispose the same
			// layouts again.
			popLayoutList.Clear ();

            if (_transitionHandler != null)
            {
                _transitionHandler.Invoke(STAGE_STEP.STAGE_STEP_HIDE);
            }
		}

		public void NotifyStageStep (STAGE_STEP step)
		{
			// CurStep is set before Show and before the handlers run, so subscribers already see
			// the new step.
			this.CurStep = step;
            switch (step)
            {
                case STAGE_STEP.STAGE_STEP_SHOW:
                    {
                        Show();
                        break;
                    }
            }
            if (_transitionHandler != null)
            {
                _transitionHandler.Invoke(step);
            }
		}



	}
}
