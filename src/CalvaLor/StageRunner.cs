using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace CalvaLor
{
    /// <summary>
    /// Shows one stage at a time. A new stage object is created (after its scene when asked), loaded
    /// and entered; the stage it replaces is left at once and released and destroyed after its
    /// UnloadDelay. Stage objects live across scene loads: the runner ends them.
    /// </summary>
    public class StageRunner : IStageRunner
    {
        public event EventHandler<CreateStageProgressChangeEventArgs> CreateStageProgressChange;
        public event EventHandler<StageChangeEventArgs> StageChange;

        public IStage CurrentStage { get; private set; }

        public void ShowStage(Type stageType, string sceneName, bool isloadScene, Action<IStage> addStageCallBack)
        {
            SystemManager.getInstance().StartCoroutine(RunStage(stageType, sceneName, isloadScene, addStageCallBack));
        }

        IEnumerator RunStage(Type stageType, string sceneName, bool isloadScene, Action<IStage> addStageCallBack)
        {
            var oldStage = CurrentStage as BaseStage;

            if (isloadScene)
            {
                ISceneLoad sceneLoad = Services.GetService<ISceneLoad>();
                sceneLoad.LoadScene(sceneName);
                yield return null;
                while (sceneLoad.Loading)
                {
                    yield return null;
                }
            }

            var stageObject = new GameObject(stageType.Name);
            UnityEngine.Object.DontDestroyOnLoad(stageObject);
            var stage = (BaseStage)stageObject.AddComponent(stageType);
            RaiseProgress(0f, stage);
            stage.LoadPanel(null, null);
            while (!stage.Loaded)
            {
                yield return null;
            }
            RaiseProgress(1f, stage);

            if (oldStage != null)
            {
                oldStage.Leave();
            }
            CurrentStage = stage;
            stage.Enter();
            if (StageChange != null)
            {
                StageChange(this, new StageChangeEventArgs(stage));
            }
            if (addStageCallBack != null)
            {
                addStageCallBack(stage);
            }

            if (oldStage != null)
            {
                yield return new WaitForSeconds(oldStage.UnloadDelay);
                DestroyStage(oldStage);
            }
        }

        void RaiseProgress(float progress, IStage stage)
        {
            if (CreateStageProgressChange != null)
            {
                CreateStageProgressChange(this, new CreateStageProgressChangeEventArgs(progress, stage));
            }
        }

        static void DestroyStage(BaseStage stage)
        {
            stage.Release();
            UnityEngine.Object.Destroy(stage.gameObject);
        }

        /// <summary>
        /// Leaves, releases and destroys the current stage at once.
        /// </summary>
        public void ReleaseGameStage()
        {
            var stage = CurrentStage as BaseStage;
            CurrentStage = null;
            if (stage != null)
            {
                stage.Leave();
                DestroyStage(stage);
            }
        }

        /// <summary>
        /// The template a stage takes its missing layers from: UIList and PopList (screen canvases,
        /// the pop layer drawn above) and StageScene.
        /// </summary>
        public GameObject CreateStageObject()
        {
            var root = new GameObject("StageTemplate");
            int order = 0;
            foreach (string layer in new[] { "UIList", "PopList" })
            {
                var go = new GameObject(layer, typeof(RectTransform), typeof(Canvas), typeof(CanvasScaler), typeof(GraphicRaycaster));
                go.GetComponent<Canvas>().sortingOrder = order++;
                go.transform.SetParent(root.transform, false);
            }
            new GameObject("StageScene").transform.SetParent(root.transform, false);
            return root;
        }
    }
}
