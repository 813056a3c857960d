// [widgets] Framework widgets and tools the game's screens don't use, each driven through the framework's own classes on the booted game.
using System.Collections.Generic;
using System.Linq;
using CalvaLor;
using CalvaLor.Extensions.GameDebug;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using WelviVio;
using WelviVio.ScriptBinding;
using Xunit;

namespace Tests
{
    /// <summary>A caller's script for ScriptBehaviourBinder: the binder's proxy drives it by message name.</summary>
    public class TapCountScript
    {
        GameObject label = null;   // bound by the binder
        int taps;
        void OnPointerClick(PointerEventData e) => label.GetComponent<Text>().text = "taps " + ++taps;
    }

    /// <summary>A caller's states for FiniteStateMachine.</summary>
    public class IdleState : FiniteState { }
    public class PlayState : FiniteState
    {
        public object[] Given;
        public override void Begin(params object[] parameters) => Given = parameters;
    }

    public class WidgetTests
    {
        static BaseStage MainScreen()
        {
            TestBoot.FreshBoot();
            Engine.Run(6f);
            return (BaseStage)SystemManager.getInstance().GetStage();
        }

        /// <summary>A widget view (prefab/ui/name) shown in a pop layout on the current stage.</summary>
        static GameObject Show(string name)
        {
            var pop = new PopLayout("prefab/ui/" + name, name, "", true);
            pop.show();
            for (int i = 0; i < 60 && pop.prefab_GameObject == null; i++) Engine.Step();
            Engine.Step();
            return pop.prefab_GameObject;
        }

        /// <summary>A view (prefab/ui/name/name.prefab) through the asset service.</summary>
        static GameObject Load(string name)
        {
            GameObject view = null;
            Services.GetService<IAssetService>().LoadAsset<GameObject>("prefab/ui/" + name, name, (go, n) => view = go);
            for (int i = 0; i < 60 && view == null; i++) Engine.Step();
            return view;
        }

        static bool Shows(string text) => Engine.ScreenText().Contains(text);
        static GameObject Child(GameObject root, string name) => root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

        [Fact]
        public void UnlimitedListShowsOnlyTheRowsInViewAndRecyclesThemOnScroll()
        {
            MainScreen();
            var view = Show("widget_list");
            var list = view.GetComponent<UnlimitedList>();
            Assert.True(list.Init(Child(view, "item"), 10, data => 50));
            list.SetItemDataList(Enumerable.Range(0, 100).ToList());
            Engine.Step();
            int[] Shown() => list.ContentGo.GetComponentsInChildren<UnlimitedItem>().Select(i => i.Index).OrderBy(i => i).ToArray();
            Assert.Equal(new[] { 0, 1, 2, 3 }, Shown());

            var center = Engine.ScreenPointOf(Child(view, "Viewport"));
            Engine.Drag(center, center + new Vector2(0, 300));
            Engine.Run(0.2f);
            Assert.Equal(new[] { 5, 6, 7, 8 }, Shown());
            Assert.True(view.GetComponentsInChildren<UnlimitedItem>(true).Length <= 7);

            list.GoTail();
            Assert.Equal(new[] { 96, 97, 98, 99 }, Shown());
        }

        [Fact]
        public void TabSwitchesPagesAndTheToggleClickPlaysItsSound()
        {
            MainScreen();
            TKAudioPlayManager.instance.canPlayEffectMusic = true;
            var view = Show("widget_tab");
            GameObject shown = null;
            view.GetComponent<Tab>().TabClickCallBack += page => shown = page;
            Assert.True(Shows("page one") && !Shows("page two"));

            Engine.Tap(Child(view, "tab_two"));
            Assert.True(Shows("page two") && !Shows("page one"));
            Assert.Equal("page_two", shown.name);
            Assert.Contains(TKAudioPlayManager.instance.GetComponents<AudioSource>(), a => a.isPlaying && a.clip.name == "click");
        }

        [Fact]
        public void ToolTipShowsWhileThePointerIsHeldAndHidesOnRelease()
        {
            MainScreen();
            var view = Show("widget_tooltip");
            var button = Child(view, "tip_button");
            button.GetComponent<ToolTipsBehaviour>().ToolTip = view.GetComponentInChildren<ToolTip>(true);
            var press = new PointerEventData(EventSystem.current) { position = Engine.ScreenPointOf(button) };
            ExecuteEvents.Execute(button, press, ExecuteEvents.pointerDownHandler);
            Engine.Run(0.3f);
            Assert.False(Shows("a tip"));
            Engine.Run(0.3f);
            Assert.Contains("tip_text: a tip", Engine.ScreenText());
            ExecuteEvents.Execute(button, press, ExecuteEvents.pointerUpHandler);
            Engine.Step();
            Assert.False(Shows("a tip"));
        }

        [Fact]
        public void RedDotParentShowsWhileAnyChildShows()
        {
            MainScreen();
            var parent = RedDotMgr.Instance.GenerateRedDot(1, 0, 0, 0);
            var mail = RedDotMgr.Instance.GenerateRedDot(2, 0, 1, 0);
            var gift = RedDotMgr.Instance.GenerateRedDot(3, 0, 1, 0);
            var told = new List<bool>();
            parent.ObserverList += m => told.Add(((RedDot)m.Value).IsShown);

            mail.IsShown = true;
            gift.IsShown = true;
            mail.IsShown = false;
            Assert.True(parent.IsShown);
            gift.IsShown = false;
            Assert.False(parent.IsShown);
            Assert.Equal(new[] { true, false }, told);
        }

        [Fact]
        public void WaitingOverlayStaysUntilEveryShowIsDisposed()
        {
            MainScreen();
            Waiting.NotifyShow();
            Waiting.NotifyShow();
            Engine.Run(0.5f);
            Assert.True(Shows("loading_p"));
            Waiting.NotifyDispose();
            Engine.Step();
            Assert.True(Shows("loading_p"));
            Waiting.NotifyDispose();
            Engine.Step();
            Assert.False(Shows("loading_p"));

            // Never disposed: the timeout closes it, ticked by the app's CC action ticker.
            Waiting.NotifyShow(0.1f, 1f);
            Engine.Run(0.5f);
            Assert.True(Shows("loading_p"));
            Engine.Run(1f);
            Assert.False(Shows("loading_p"));
        }

        [Fact]
        public void QueuedDialogsOpenOneAfterAnotherThenTheCallbackRuns()
        {
            var stage = MainScreen();
            bool done = false;
            stage.popStackMgr.PushPopLayout(() => DefaultDialogUtils.ShowTxtDialog("first", true, null, null, false));
            stage.popStackMgr.PushPopLayout(() => DefaultDialogUtils.ShowTxtDialog("second", true, null, null, false), () => done = true);
            Engine.Run(0.5f);
            Assert.True(Shows("first") && !Shows("second"));

            Engine.Tap(TestBoot.Find("confirm"));
            Engine.Run(0.5f);
            Assert.True(Shows("second") && !Shows("first") && !done);
            Engine.Tap(TestBoot.Find("confirm"));
            Engine.Run(0.5f);
            Assert.True(done);
        }

        [Fact]
        public void AnimatedPopLayoutStaysForItsDisposeDelay()
        {
            MainScreen();
            var pop = new AnimatedPopLayout("prefab/ui/text_dialog", "text_dialog", "", true) { DisposeDelay = 1f };
            pop.show();
            Engine.Run(0.5f);
            pop.dispose();
            Engine.Run(0.5f);
            Assert.True(Shows("text_dialog"));
            Engine.Run(0.7f);
            Assert.False(Shows("text_dialog"));
        }

        [Fact]
        public void EventRaisedOnTheEventServiceDrivesTheStateMachine()
        {
            MainScreen();
            var fsm = new FiniteStateMachine();
            fsm.RegisterInitialState(new IdleState());
            fsm.RegisterState(new PlayState());
            fsm.PostStateChange(fsm.InitialStateType);
            fsm.Update();
            Services.GetService<IEventService>().EventRaise += (s, e) => fsm.PostStateChange(typeof(PlayState), e.RaisedEvent.Parameters);
            var changes = new List<string>();
            fsm.StateChange += (s, e) => changes.Add(e.Action + " " + e.State.GetType().Name);

            Services.GetService<IEventService>().Notify(new CalvaLor.Event("start", 3));
            fsm.Update();
            Assert.Equal(new[] { "Ending IdleState", "Ended IdleState", "Begun PlayState" }, changes);
            Assert.Equal(new object[] { 3 }, fsm.GetState<PlayState>().Given);
        }

        [Fact]
        public void BindingContextRelaysModelUpdatesAndRunsTheProvidersCommand()
        {
            MainScreen();
            bool confirmed = false;
            var dialog = DefaultDialogUtils.ShowTxtDialog("bound", true, () => confirmed = true, null, false);
            var context = Show("widget_binding").GetComponent<BindingContext>();
            context.CmdProvider = dialog;
            var model = new ObservableObject();
            context.Model = model;
            int fired = 0;
            context.GetComponentInChildren<UnityEventBinder>().eventAction.AddListener(() => fired++);

            model.NotifyUpdate("count", 1);
            model.NotifyUpdate("other", 5);
            model.NotifyUpdate("count", 2);
            Assert.Equal(1, fired);
            Engine.Tap(TestBoot.Find("ok"));
            Assert.True(confirmed);
        }

        [Fact]
        public void ScriptBehaviourBinderHandsEventsToItsScript()
        {
            MainScreen();
            var go = new GameObject("scripted", typeof(RectTransform), typeof(Text));
            go.SetActive(false);
            var binder = go.AddComponent<ScriptBehaviourBinder>();
            binder.scriptName = typeof(TapCountScript).FullName;
            binder.bindItems = new List<ScriptBindItem> { new ScriptBindItem { name = "label", obj = go } };
            go.AddComponent<PointerEventNotifier>().binder = binder;
            go.SetActive(true);
            Engine.Tap(go);
            Engine.Tap(go);
            Assert.Equal("taps 2", go.GetComponent<Text>().text);
        }

        [Fact]
        public void HyperTextKeepsEachColouredLinkApart()
        {
            MainScreen();
            var go = new GameObject("hyper", typeof(RectTransform));
            var hyper = go.AddComponent<HyperText>();
            hyper.text = "<url=a color=#FF0000FF>one</url> and <url=b color=#00FF00FF>two</url>";
            Assert.Equal("<color=#FF0000FF>one</color> and <color=#00FF00FF>two</color>", ((Text)hyper).text);
        }

        [Fact]
        public void ButtonEffectGivesBackTheButtonsOwnSpriteAfterTwoActivations()
        {
            MainScreen();
            var go = new GameObject("effect_btn", typeof(RectTransform), typeof(Image));
            var own = Sprite.Create(new Texture2D(1, 1) { name = "own" }, new Rect(0, 0, 1, 1), Vector2.zero);
            go.GetComponent<Image>().sprite = own;
            go.AddComponent<Button>().image = go.GetComponent<Image>();
            var effect = go.AddComponent<FennoDor.UIBase.UIButtonEffect>();
            effect.ImgNormal = Sprite.Create(new Texture2D(1, 1) { name = "glow" }, new Rect(0, 0, 1, 1), Vector2.zero);
            effect.Active = true;
            effect.Active = true;
            effect.Active = false;
            Assert.Same(own, go.GetComponent<Image>().sprite);
        }

        [Fact]
        public void CameraFocusMovesTheSceneCameraToTheTargetAndBack()
        {
            MainScreen();
            var rig = new GameObject("rig");
            new GameObject("scene_camera", typeof(Camera)).transform.SetParent(rig.transform, false);
            var target = new GameObject("target").transform;
            target.position = new Vector3(5, 5, 0);
            var cameras = Services.GetService<TKCameraManager>();
            cameras.InitSceneCamera(rig);
            bool ended = false;
            cameras.CamExitMovingEvt += () => ended = true;

            cameras.CameraFocusTarget(target, 10f);
            Engine.Step();
            Assert.Equal(10f, Vector3.Distance(rig.transform.position, target.position), 3);
            Engine.Run(1.2f);
            Assert.True(ended);
            Assert.Equal(Vector3.zero, rig.transform.position);
        }

        [Fact]
        public void DebugCanvasOpensOnADoubleTapWithFrameRateAndItems()
        {
            MainScreen();
            var canvas = Object.Instantiate(Load("debug_canvas"));
            DebugCanvas.addOpenHandler(c => c.AddDebugButton("Canvases", () => SceneProfiler.enableCanvasCheck(c.GetComponent<Canvas>())));
            bool refilled = false;
            DebugCanvas.addOpenHandler(c => c.AddDebugButton("Cheats/Refill fuel", () => refilled = true));
            DebugCanvas.addOpenHandler(c => c.AddDebugInfo("Frame", () => "frame " + Time.frameCount));
            Engine.Step();
            var toggle = Child(canvas, "switch");
            Engine.Tap(toggle);
            Engine.Tap(toggle);
            Engine.Run(0.5f);
            Assert.Matches(@"fps_text: \d", Engine.ScreenText());
            Assert.Contains("label: Canvases", Engine.ScreenText());
            Assert.Matches(@"text: frame \d", Engine.ScreenText());
            Assert.Contains("label: Cheats", Engine.ScreenText());
            Engine.Tap(TestBoot.Find("menu(Clone)"));
            Engine.Tap(TestBoot.Find("Refill fuel"));
            Assert.True(refilled);

            Engine.Tap(TestBoot.Find("Canvases"));
            Assert.NotEmpty(Object.FindObjectsOfType<SceneProfiler.CanvasTesterImage>());
            SceneProfiler.disableCanvasCheck();
        }

        [Fact]
        public void ClickAreaWidensWhereAButtonTakesTaps()
        {
            MainScreen();
            var button = Child(Show("widget_tooltip"), "tip_button");
            int clicks = 0;
            button.AddComponent<Button>().onClick.AddListener(() => clicks++);
            button.AddComponent<ClickArea>();
            Engine.Run(0.5f);
            var area = (RectTransform)button.transform.Find("ClickArea");
            Assert.NotNull(area.GetComponent<NonDrawingGraphic>());
            Assert.Equal(new Vector2(140, 80), area.rect.size);
            Engine.Tap(area.gameObject);
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void SceneLoaderLoadsASceneAndTheShaderManagerIsRegistered()
        {
            MainScreen();
            Assert.NotNull(Services.GetService<ShaderManager>());
            var loader = Services.GetService<ISceneLoad>();
            loader.LoadScene("battle");
            Assert.True(loader.Loading);
            Engine.Run(0.2f);
            Assert.False(loader.Loading);
            Assert.Equal("battle", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
        }

        [Fact]
        public void TransitionShowsOnTheShowStepAndReportsEachStep()
        {
            MainScreen();
            var transition = new BaaBaaPlane.Stage.Transition();
            var steps = new List<STAGE_STEP>();
            transition.EventRaise += steps.Add;
            transition.NotifyStageStep(STAGE_STEP.STAGE_STEP_SHOW);
            Assert.True(transition.IsPrepared);
            transition.Hide();
            Assert.Equal(new[] { STAGE_STEP.STAGE_STEP_SHOW, STAGE_STEP.STAGE_STEP_HIDE }, steps);
        }
    }
}
