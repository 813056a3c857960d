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
        /// <summary>
        /// The binder fills this field from the bind item whose name matches, "label" in
        /// ScriptBehaviourBinderHandsEventsToItsScript, where it is the Text's own GameObject. It
        /// must be set before the first click, or OnPointerClick dereferences null.
        /// </summary>
        GameObject label = null;   // bound by the binder
        /// <summary>
        /// The click count belongs to this script instance. Pre-increment means the first click
        /// writes "taps 1" and the second "taps 2", which is the text the binder test checks.
        /// </summary>
        int taps;
        /// <summary>
        /// This handler is private and implements no interface, so its name and its
        /// PointerEventData parameter are all that tie it to the click; renaming either cuts it off
        /// from the proxy.
        /// </summary>
        void OnPointerClick(PointerEventData e) => label.GetComponent<Text>().text = "taps " + ++taps;
    }

    /// <summary>A caller's states for FiniteStateMachine.</summary>
    public class IdleState : FiniteState { }
    /// <summary>
    /// PlayState records the parameters of the change that began it, so the state machine test can
    /// check that the event's parameters arrive unchanged.
    /// </summary>
    public class PlayState : FiniteState
    {
        /// <summary>
        /// Given is null until Begin runs; after the "start" event carrying 3 it holds { 3 }.
        /// </summary>
        public object[] Given;
        /// <summary>
        /// The array is stored as it is handed in, not copied.
        /// </summary>
        public override void Begin(params object[] parameters) => Given = parameters;
    }

    /// <summary>A caller's cell for InfiniteList: keeps the index and data it was last given.</summary>
    public class InfiniteCell : MonoBehaviour, InfiniteList.IInfiniteListItem
    {
        /// <summary>
        /// Index is compared against data positions: the cell for the last of 40 items must report
        /// 39.
        /// </summary>
        public int Index;
        /// <summary>
        /// Data is typed object, so the delete check compares it with a boxed int, 31.
        /// </summary>
        public object Data;
        /// <summary>
        /// The GameObject and ScrollRect arguments are ignored; index and data are all the
        /// InfiniteList checks read back.
        /// </summary>
        public void UpdateItem(int index, GameObject go, object data, ScrollRect scrollRect = null) { Index = index; Data = data; }
        /// <summary>
        /// The body is empty because the cell has no visual parts of its own to refresh.
        /// </summary>
        public void RefreshItemUI() { }
    }

    /// <summary>
    /// Every case starts with MainScreen, so each runs on a newly booted game with the game's
    /// static fields reset. Because those statics are shared, the assembly turns off parallel runs.
    /// </summary>
    public class WidgetTests
    {
        /// <summary>
        /// MainScreen boots on a fresh data folder and runs six seconds of game time before reading
        /// the stage. The cast throws InvalidCastException if the current stage is not a BaseStage.
        /// </summary>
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
            // The prefab may still be null when show returns, so this polls for up to 60 frames.
            // If it never arrives, Show returns null and the caller's GetComponent throws.
            for (int i = 0; i < 60 && pop.prefab_GameObject == null; i++) Engine.Step();
            // One more frame passes after the prefab appears, so Start on its components has had a
            // frame to run before the caller uses them.
            Engine.Step();
            return pop.prefab_GameObject;
        }

        /// <summary>A view (prefab/ui/name/name.prefab) through the asset service.</summary>
        static GameObject Load(string name)
        {
            GameObject view = null;
            // The asset arrives through the callback into the local, so the method polls rather
            // than awaits.
            Services.GetService<IAssetService>().LoadAsset<GameObject>("prefab/ui/" + name, name, (go, n) => view = go);
            // This uses the same 60-frame bound as Show. A caller that needs a copy in the scene
            // instantiates the result, as the debug canvas case does.
            for (int i = 0; i < 60 && view == null; i++) Engine.Step();
            return view;
        }

        /// <summary>
        /// This is a substring match on the engine's screen-text dump, whose entries take the form
        /// "name: text", as other asserts show. So "page one" also matches any longer text that
        /// contains it.
        /// </summary>
        static bool Shows(string text) => Engine.ScreenText().Contains(text);
        /// <summary>
        /// The true argument includes inactive children, and the first match in hierarchy order
        /// wins. First throws InvalidOperationException when no child has that name.
        /// </summary>
        static GameObject Child(GameObject root, string name) => root.GetComponentsInChildren<Transform>(true).First(t => t.name == name).gameObject;

        [Fact]
        public void UnlimitedListShowsOnlyTheRowsInViewAndRecyclesThemOnScroll()
        {
            MainScreen();
            var view = Show("widget_list");
            var list = view.GetComponent<UnlimitedList>();
            // The height callback makes every row 50 high, so the 200-high viewport holds rows 0
            // to 3 at the start. The 10 is passed as given.
            Assert.True(list.Init(Child(view, "item"), 10, data => 50));
            list.SetItemDataList(Enumerable.Range(0, 100).ToList());
            Engine.Step();
            // Shown returns the indices of active rows, sorted so the asserts do not depend on
            // sibling order. Rows parked inactive for reuse are skipped, since
            // GetComponentsInChildren leaves out inactive objects by default.
            int[] Shown() => list.ContentGo.GetComponentsInChildren<UnlimitedItem>().Select(i => i.Index).OrderBy(i => i).ToArray();
            Assert.Equal(new[] { 0, 1, 2, 3 }, Shown());

            var center = Engine.ScreenPointOf(Child(view, "Viewport"));
            // The drag goes 300 pixels upward; after 0.2 seconds the expected rows are 5 to 8
            // rather than the first four.
            Engine.Drag(center, center + new Vector2(0, 300));
            Engine.Run(0.2f);
            Assert.Equal(new[] { 5, 6, 7, 8 }, Shown());
            // Counting inactive ones too, at most seven row objects exist for 100 items, so rows
            // that scroll off are reused rather than made one per item.
            Assert.True(view.GetComponentsInChildren<UnlimitedItem>(true).Length <= 7);

            // GoTail is checked with no frame stepped afterwards: the last four items, 96 to 99,
            // fill the 200-pixel view at once.
            list.GoTail();
            Assert.Equal(new[] { 96, 97, 98, 99 }, Shown());
        }

        [Fact]
        public void UnlimitedListKeepsItsOnlyRowWhenOneFrameScrollsItOutOfView()
        {
            MainScreen();
            var view = Show("widget_list");
            var list = view.GetComponent<UnlimitedList>();
            Assert.True(list.Init(Child(view, "item"), 10, data => 300));   // rows taller than the 200 view
            list.SetItemDataList(Enumerable.Range(0, 5).ToList());
            int[] Shown() => list.ContentGo.GetComponentsInChildren<UnlimitedItem>().Select(i => i.Index).OrderBy(i => i).ToArray();
            // A 300-high row overfills the 200-high view, so row 0 is the single row shown at the
            // start.
            Assert.Equal(new[] { 0 }, Shown());

            list.ContentPositon = 320;   // row 0 leaves the view, row 1 fills it
            // Update is called directly instead of stepping a frame, so everything happens in one
            // pass. At 320, row 0 (0 to 300) is wholly out and row 1 (300 to 600) covers the view,
            // so row 1 must be shown within this single call.
            list.Update();
            Assert.Contains(1, Shown());

            // SetScrollPosition(310) settles on row 1 alone, because 310 to 510 lies inside row
            // 1's 300 to 600.
            list.SetScrollPosition(310);
            Assert.Equal(new[] { 1 }, Shown());
            list.ContentPositon = 0;     // back: row 1 leaves, row 0 returns
            // Coming back to 0 in one pass must bring row 0 back even though row 1 was the only
            // row shown.
            list.Update();
            Assert.Contains(0, Shown());
        }

        /// <summary>An InfiniteList built as a scene holds it: cells 100x50, a buffer of two lines, cells of InfiniteCell.</summary>
        static InfiniteList Infinite(bool horizontal, Vector2 viewSize, Vector2 page, Vector2 spacing)
        {
            // The ScrollRect and its viewport both get viewSize. The content starts at default
            // size, and the first InfiniteList case reads its height after Data.
            var go = new GameObject("infinite", typeof(RectTransform), typeof(Image), typeof(ScrollRect));
            var viewport = new GameObject("Viewport", typeof(RectTransform));
            var content = new GameObject("Content", typeof(RectTransform));
            viewport.transform.SetParent(go.transform, false);
            content.transform.SetParent(viewport.transform, false);
            ((RectTransform)go.transform).sizeDelta = ((RectTransform)viewport.transform).sizeDelta = viewSize;
            var scroll = go.GetComponent<ScrollRect>();
            scroll.content = (RectTransform)content.transform;
            scroll.viewport = (RectTransform)viewport.transform;
            scroll.horizontal = horizontal;
            // Exactly one scroll axis is on, matching the horizontal flag.
            scroll.vertical = !horizontal;
            var list = go.AddComponent<InfiniteList>();
            // The template cell carries no InfiniteCell. The InfiniteCell that ShownCells finds on
            // every shown cell therefore comes through itemType.
            list.m_Cell = new GameObject("cell", typeof(RectTransform)).GetComponent<RectTransform>();
            list.m_Cell.sizeDelta = new Vector2(100, 50);
            // In both callers x is rows and y is columns per page: (4, 2) is four rows of two, and
            // (2, 3) is two rows of three.
            list.m_Page = page;
            list.m_BufferNo = 2;
            list.m_ItemSpacing = spacing;
            list.itemType = typeof(InfiniteCell);
            return list;
        }

        /// <summary>
        /// ShownCells returns active cells, since GetComponentsInChildren skips inactive ones by
        /// default.
        /// </summary>
        static InfiniteCell[] ShownCells(InfiniteList list) => list.ContentGo.GetComponentsInChildren<InfiniteCell>();

        [Fact]
        public void InfiniteListReachesItsLastRowsRefillsAfterADeleteAndReportsTheEndOfAShortList()
        {
            MainScreen();
            // Two columns, four rows a page, rows 50 high with a gap of 50: a step of 100.
            var list = Infinite(false, new Vector2(200, 400), new Vector2(4, 2), new Vector2(0, 50));
            var data = Enumerable.Range(0, 40).ToList();
            // The later RemoveAt acts on this same list before DelListItem, so the list is
            // expected to see the shortened data.
            list.Data(data);
            var content = (RectTransform)list.ContentGo.transform;
            // The content height minus the 400-high view is the largest offset. Forty items in
            // rows of two make 20 rows at a step of 100, roughly 2000 high, which puts the end
            // offset near 1600.
            content.anchoredPosition = new Vector2(0, content.sizeDelta.y - 400);   // the end
            Engine.Step();
            // Item 39 is the last one, and its cell must be active after one frame at the end.
            Assert.Contains(ShownCells(list), c => c.Index == 39);

            data.RemoveAt(30);   // first cell of the second row shown
            // After RemoveAt(30), position 30 of the data holds 31, so the refilled cell must
            // carry 31, not the removed 30.
            list.DelListItem(list.InstantiateItems[2]);
            Assert.Equal(31, list.InstantiateItems[2].GetComponent<InfiniteCell>().Data);

            int ends = 0;
            // The end callback is subscribed only now, so reaching the end of the 40 items above
            // is not counted.
            list.MoveToEndCB += () => ends++;
            // Three items make two rows, far shorter than the 400-high view, so the list already
            // sits at its end.
            list.Data(new List<int> { 0, 1, 2 });
            var center = Engine.ScreenPointOf(list.gameObject);
            // A 30-pixel drag on the short list must fire the end callback exactly once, not once
            // per frame of the drag.
            Engine.Drag(center, center + new Vector2(0, 30));
            Engine.Step();
            Assert.Equal(1, ends);
        }

        [Fact]
        public void HorizontalInfiniteListKeepsRecycledCellsInTheirRows()
        {
            MainScreen();
            // Two rows, three columns a page, 20 below the top.
            var list = Infinite(true, new Vector2(300, 120), new Vector2(2, 3), Vector2.zero);
            list.paddingTop = 20;
            list.Data(Enumerable.Range(0, 40).ToList());
            ((RectTransform)list.ContentGo.transform).anchoredPosition = new Vector2(-300, 0);   // the first column is recycled
            Engine.Step();
            // The expected y is minus the 20 padding, minus 25 to the centre of a 50-high cell,
            // minus 50 for the second row. An odd index sits in row 1: index 7 gives -20 - 25 - 50
            // = -95, and even indices give -45, including cells moved after recycling.
            Assert.All(ShownCells(list), c => Assert.Equal(-20 - 25 - (c.Index % 2) * 50, ((RectTransform)c.transform).anchoredPosition.y));
        }

        [Fact]
        public void ListScrollsToTheRowOfAnItemInAGridOfColumns()
        {
            MainScreen();
            var go = new GameObject("grid", typeof(RectTransform), typeof(ScrollRect), typeof(GameObjectList));
            var viewport = new GameObject("Viewport", typeof(RectTransform));
            var content = new GameObject("Content", typeof(RectTransform), typeof(GridLayoutGroup));
            viewport.transform.SetParent(go.transform, false);
            content.transform.SetParent(viewport.transform, false);
            ((RectTransform)viewport.transform).sizeDelta = new Vector2(330, 200);
            ((RectTransform)content.transform).sizeDelta = new Vector2(330, 0);
            content.GetComponent<GridLayoutGroup>().spacing = new Vector2(10, 10);   // cells 100: three columns
            go.GetComponent<ScrollRect>().viewport = (RectTransform)viewport.transform;
            go.GetComponent<GameObjectList>().GameObjectLst.Add(content);
            var list = go.AddComponent<List>();
            // Twelve cells make four rows of three.
            list.SetList(Enumerable.Range(0, 12).Select(i => new GameObject("cell " + i, typeof(RectTransform))).ToList());

            // Item 4 is in the second row (indices 3 to 5). With the grid's default cell size of
            // 100 and spacing 10, a row step is 110, so the content moves up one step to y = 110.
            list.ScrollItemToViewPort(4);   // second row
            Assert.Equal(110, content.transform.localPosition.y, 3);
        }

        [Fact]
        public void TabSwitchesPagesAndTheToggleClickPlaysItsSound()
        {
            MainScreen();
            // Effects are switched on so the toggle's click sound can play. The last assert looks
            // for an AudioSource on the audio manager playing a clip named click.
            TKAudioPlayManager.instance.canPlayEffectMusic = true;
            var view = Show("widget_tab");
            GameObject shown = null;
            // The callback receives the page GameObject that became shown, and its name is checked
            // after the tap.
            view.GetComponent<Tab>().TabClickCallBack += page => shown = page;
            // At the start the first page shows and the second does not.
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
            // The tooltip is found with inactive objects included (the true argument) and handed
            // to the button's behaviour.
            button.GetComponent<ToolTipsBehaviour>().ToolTip = view.GetComponentInChildren<ToolTip>(true);
            var press = new PointerEventData(EventSystem.current) { position = Engine.ScreenPointOf(button) };
            // The press is sent straight to the button through ExecuteEvents, so the pointer
            // counts as down until the matching up event is sent with the same data.
            ExecuteEvents.Execute(button, press, ExecuteEvents.pointerDownHandler);
            Engine.Run(0.3f);
            Assert.False(Shows("a tip"));
            Engine.Run(0.3f);
            // The tip is absent at 0.3 seconds held and shown by 0.6, so its delay lies in that
            // range.
            Assert.Contains("tip_text: a tip", Engine.ScreenText());
            ExecuteEvents.Execute(button, press, ExecuteEvents.pointerUpHandler);
            Engine.Step();
            // One frame after the release the tip is gone.
            Assert.False(Shows("a tip"));
        }

        [Fact]
        public void RedDotParentShowsWhileAnyChildShows()
        {
            MainScreen();
            // Both children pass 1, the parent's first argument, in the third position, and the
            // asserts show the parent following them.
            var parent = RedDotMgr.Instance.GenerateRedDot(1, 0, 0, 0);
            var mail = RedDotMgr.Instance.GenerateRedDot(2, 0, 1, 0);
            var gift = RedDotMgr.Instance.GenerateRedDot(3, 0, 1, 0);
            var told = new List<bool>();
            // Observers get a message whose Value is the red dot. This records the parent's
            // changes, so the list counts parent transitions, not child ones.
            parent.ObserverList += m => told.Add(((RedDot)m.Value).IsShown);

            // Turning mail on shows the parent, giving the first record, true. Turning gift on and
            // mail off leave it shown and add no record.
            mail.IsShown = true;
            gift.IsShown = true;
            mail.IsShown = false;
            Assert.True(parent.IsShown);
            gift.IsShown = false;
            Assert.False(parent.IsShown);
            // There are two records in all, one per parent transition, not one per child change.
            Assert.Equal(new[] { true, false }, told);
        }

        [Fact]
        public void WaitingOverlayStaysUntilEveryShowIsDisposedOrTheLatestTimeout()
        {
            MainScreen();
            // Two shows nest: the overlay, seen in the screen text as loading_p, needs two
            // disposes to close.
            Waiting.NotifyShow();
            Waiting.NotifyShow();
            Engine.Run(0.5f);
            Assert.True(Shows("loading_p"));
            Waiting.NotifyDispose();
            Engine.Step();
            // After one dispose, one show is still open, so the overlay remains.
            Assert.True(Shows("loading_p"));
            Waiting.NotifyDispose();
            Engine.Step();
            Assert.False(Shows("loading_p"));

            // Never disposed: the timeout closes it, ticked by the app's CC action ticker.
            Waiting.NotifyShow(0.1f, 1f);
            Engine.Run(0.5f);
            Assert.True(Shows("loading_p"));
            Engine.Run(1f);
            // With no dispose, the overlay is up at 0.5 seconds and gone by 1.5.
            Assert.False(Shows("loading_p"));

            // The timeout of a nested request already disposed leaves a later request open.
            Waiting.NotifyShow(0.1f, 1f);
            Waiting.NotifyShow(0.1f, 1f);
            Waiting.NotifyDispose();
            Engine.Run(0.5f);
            Waiting.NotifyShow(0.1f, 1f);
            // At 1.2 seconds the timeouts of the two shows made at the start have passed, but the
            // show made at 0.5 is still within its time.
            Engine.Run(0.7f);
            Waiting.NotifyDispose();
            Engine.Step();
            // One request is still open after this dispose, so the overlay stays; the next dispose
            // closes it.
            Assert.True(Shows("loading_p"));
            Waiting.NotifyDispose();
            Engine.Step();
            Assert.False(Shows("loading_p"));
        }

        [Fact]
        public void QueuedDialogsOpenOneAfterAnotherThenTheCallbackRuns()
        {
            var stage = MainScreen();
            bool done = false;
            // Each push takes a factory for the dialog. The second dialog is not shown while the
            // first is open, and the callback on the second push runs after the second closes.
            stage.popStackMgr.PushPopLayout(() => DefaultDialogUtils.ShowTxtDialog("first", true, null, null, false));
            stage.popStackMgr.PushPopLayout(() => DefaultDialogUtils.ShowTxtDialog("second", true, null, null, false), () => done = true);
            Engine.Run(0.5f);
            Assert.True(Shows("first") && !Shows("second"));

            // Find returns the last-made active object named confirm, which here is the first
            // dialog's button.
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
            // With a DisposeDelay of 1 second and dispose called at 0.5, the view is still on
            // screen at 1.0 and gone by 1.7.
            var pop = new AnimatedPopLayout("prefab/ui/text_dialog", "text_dialog", "", true) { DisposeDelay = 1f };
            pop.show();
            Engine.Run(0.5f);
            pop.dispose();
            Engine.Run(0.5f);
            Assert.True(Shows("text_dialog"));
            Engine.Run(0.7f);
            Assert.False(Shows("text_dialog"));

            // Hidden when disposed: nothing can animate, so it is released at once.
            var hidden = new AnimatedPopLayout("prefab/ui/text_dialog", "text_dialog", "", true) { DisposeDelay = 1f };
            hidden.show();
            Engine.Run(0.5f);
            // Once made inactive before dispose, the layout must report IsDisposed at once, with
            // no frames run.
            hidden.prefab_GameObject.SetActive(false);
            hidden.dispose();
            Assert.True(hidden.IsDisposed);
        }

        [Fact]
        public void GraphicTextHidesUnknownSpritesAndSizesPercentOfTheFont()
        {
            MainScreen();
            var text = new GameObject("graphic_text", typeof(RectTransform)).AddComponent<GraphicText>();
            var coin = Sprite.Create(new Texture2D(64, 32), new Rect(0, 0, 64, 32), new Vector2(0.5f, 0.5f));
            coin.name = "coin";
            text.SpriteList = new[] { coin };
            text.fontSize = 40;
            // The first quad's image is hidden because gem is not in SpriteList; coin is in it.
            // The coin's 50% of font size 40 gives 20 wide, and the sprite's 64 by 32 shape gives
            // 10 high.
            text.text = "a <quad sprite=gem size=32 /> b <quad sprite=coin size=50% />";
            var images = text.GetComponentsInChildren<Image>(true);
            Assert.False(images[0].gameObject.activeSelf);
            Assert.True(images[1].gameObject.activeSelf);
            // The asserts multiply both sides by the same constant.
            Assert.Equal(20 * 0.9052734f, images[1].rectTransform.sizeDelta.x, 3);
            Assert.Equal(10 * 0.9052734f, images[1].rectTransform.sizeDelta.y, 3);
        }

        [Fact]
        public void NetImageViewReportsOnlyTheLastLoad()
        {
            MainScreen();
            // Png writes a 33-byte file whose header holds w in a single byte, so only widths up
            // to 255 fit. The checks read the width back from the loaded texture.
            string Png(string name, int w)
            {
                var b = new byte[33];
                new byte[] { 0x89, 0x50, 0x4E, 0x47, 0x0D, 0x0A, 0x1A, 0x0A, 0, 0, 0, 13, 0x49, 0x48, 0x44, 0x52, 0, 0, 0, (byte)w, 0, 0, 0, 16 }.CopyTo(b, 0);
                string path = System.IO.Path.Combine(Application.persistentDataPath, name);
                System.IO.File.WriteAllBytes(path, b);
                return path;
            }
            var go = new GameObject("net_image", typeof(RectTransform));
            new GameObject("image", typeof(RectTransform), typeof(Image)).transform.SetParent(go.transform, false);
            var view = go.AddComponent<NetImageView>();
            var reported = new List<int>();
            view.Load(Png("old.png", 64), false);
            // The first load has no callback and is overtaken by the second. The reported list
            // must end with a single entry, 32, and the image must show the second file.
            view.Load(Png("new.png", 32), false, false, false, (v, ok) => reported.Add(v.ImageGo.GetComponent<Image>().sprite.texture.width));
            Engine.Run(0.5f);
            Assert.Equal(new[] { 32 }, reported);
            Assert.Equal(32, view.ImageGo.GetComponent<Image>().sprite.texture.width);
        }

        [Fact]
        public void SpecialListWithThreeSlotsShrinksAndSinksItemsDraggedFromTheMiddle()
        {
            MainScreen();
            var root = new GameObject("carousel");
            // The root stays inactive while its GameObjectList and slots are built, so
            // SpecialList's Awake runs on activation, after content and slots exist.
            root.SetActive(false);
            var content = new GameObject("content");
            var slots = new GameObject("slots");
            root.AddComponent<WelviVio.GameObjectList>().GameObjectLst.AddRange(new[] { content, slots });
            for (int i = 0; i < 3; i++)
            {
                var slot = new GameObject("slot" + i).transform;
                slot.SetParent(slots.transform, false);
                slot.localPosition = new Vector3(-100 + 100 * i, 0, i == 1 ? 0 : -50);
                slot.localScale = Vector3.one * (i == 1 ? 1f : 0.8f);
            }
            var list = root.AddComponent<SpecialList>();
            root.SetActive(true);
            var cards = Enumerable.Range(0, 3).Select(i => new GameObject("card" + i)).ToList();
            list.SetItem(cards);

            // The drag goes straight to the ListItemBehaviour found on content, with no real
            // pointer involved.
            content.GetComponent<ListItemBehaviour>().OnItemDrag(content, new PointerEventData(EventSystem.current) { delta = new Vector2(20, 0) });
            Assert.Equal(new Vector3(20, 0, -10), cards[1].transform.localPosition);
            // A 20-pixel drag is a fifth of the 100 between the middle and right slots. That gives
            // x = 20, z = 0.2 × -50 = -10, and scale = 1 + 0.2 × (0.8 - 1) = 0.96.
            Assert.Equal(0.96f, cards[1].transform.localScale.x, 4);
        }

        [Fact]
        public void TableGroupShowsPagesInAnyOrderAndUpdatesAndRecountsThem()
        {
            MainScreen();
            var page = new GameObject("page");
            page.AddComponent<TablePage>();
            var group = new GameObject("table").AddComponent<TableGroup>();
            // The page and item views come in as the asset service would hand them over.
            foreach (var (field, value) in new (string, object)[] { ("_isInitRes", true), ("_pagePrefab", page), ("_itemPrefab", new GameObject("item")) })
                typeof(TableGroup).GetField(field, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).SetValue(group, value);
            // Two items a page and 40 items give pages 0 to 19.
            group.InitCount(2, 40);
            var updated = new HashSet<int>();
            // The delegate records every item index it is handed, so the set shows which items an
            // update reached.
            group.InitDelegate((item, index) => updated.Add(index));
            // A fixed three seconds of game time is run for each step. The asserts after each call
            // rely on the coroutine having finished by then.
            void Run(System.Collections.IEnumerator step) { group.StartCoroutine(step); Engine.Run(3f); }

            // Page 5 builds 2..8; page 0 then fills 1 beside the pages already there.
            Run(group.ShowPage(5));
            Run(group.ShowPage(0));
            // Page 0 is current after being shown following page 5.
            Assert.Equal(0, group.GetCurrPageIndex());
            Assert.Equal(Quaternion.identity, group.GetItemGo(3).transform.rotation);
            // A jump past pages never built, then an update of all pages, then another page.
            Run(group.ShowPage(19));
            Assert.Equal(19, group.GetCurrPageIndex());
            updated.Clear();
            Run(group.UpdateAllPages());
            // With two items a page, item 38 lies on page 19 (38 and 39), so UpdateAllPages
            // reached the page that was jumped to.
            Assert.Contains(38, updated);
            Run(group.ShowPage(17));
            Assert.Equal(17, group.GetCurrPageIndex());
            // Fewer items: pages past the new count are hidden.
            group.InitCount(2, 20);
            // With 20 items, pages 0 to 9 remain; page 19 is past the count and must be hidden.
            Assert.True(group.GetPage(0).gameObject.activeSelf);
            Assert.False(group.GetPage(19).gameObject.activeSelf);
        }

        [Fact]
        public void EventRaisedOnTheEventServiceDrivesTheStateMachine()
        {
            MainScreen();
            var fsm = new FiniteStateMachine();
            fsm.RegisterInitialState(new IdleState());
            fsm.RegisterState(new PlayState());
            // Posting the initial type and updating once starts the machine in IdleState. The
            // change list is subscribed afterwards, so it sees only the switch to PlayState.
            fsm.PostStateChange(fsm.InitialStateType);
            fsm.Update();
            // Every raised event, whatever its name, posts a change to PlayState carrying the
            // event's parameters. The change is seen after the following Update.
            Services.GetService<IEventService>().EventRaise += (s, e) => fsm.PostStateChange(typeof(PlayState), e.RaisedEvent.Parameters);
            var changes = new List<string>();
            fsm.StateChange += (s, e) => changes.Add(e.Action + " " + e.State.GetType().Name);

            Services.GetService<IEventService>().Notify(new CalvaLor.Event("start", 3));
            fsm.Update();
            // The order is the old state's Ending, then its Ended, then the new state's Begun.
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
            // The dialog serves as the command provider, and tapping ok must run the confirm
            // action given to ShowTxtDialog.
            context.CmdProvider = dialog;
            var model = new ObservableObject();
            context.Model = model;
            int fired = 0;
            // The listener is added after Model is set, so any firing caused by the assignment
            // itself is not counted.
            context.GetComponentInChildren<UnityEventBinder>().eventAction.AddListener(() => fired++);

            model.NotifyUpdate("count", 1);
            model.NotifyUpdate("other", 5);
            model.NotifyUpdate("count", 2);
            // Two updates of count and one of other must give exactly one firing.
            Assert.Equal(1, fired);
            Engine.Tap(TestBoot.Find("ok"));
            Assert.True(confirmed);
        }

        [Fact]
        public void ScriptBehaviourBinderHandsEventsToItsScript()
        {
            MainScreen();
            var go = new GameObject("scripted", typeof(RectTransform), typeof(Text));
            // The object stays inactive while the binder is configured, so the binder's Awake sees
            // scriptName and bindItems when the object activates.
            go.SetActive(false);
            var binder = go.AddComponent<ScriptBehaviourBinder>();
            // The binder is told which script to create by the full type name of TapCountScript.
            binder.scriptName = typeof(TapCountScript).FullName;
            binder.bindItems = new List<ScriptBindItem> { new ScriptBindItem { name = "label", obj = go } };
            // The notifier points at the binder so pointer events on this object reach the script.
            go.AddComponent<PointerEventNotifier>().binder = binder;
            go.SetActive(true);
            Engine.Tap(go);
            Engine.Tap(go);
            // Two taps leave "taps 2": one script instance counted both.
            Assert.Equal("taps 2", go.GetComponent<Text>().text);
        }

        [Fact]
        public void HyperTextKeepsEachColouredLinkApart()
        {
            MainScreen();
            var go = new GameObject("hyper", typeof(RectTransform));
            var hyper = go.AddComponent<HyperText>();
            hyper.text = "<url=a color=#FF0000FF>one</url> and <url=b color=#00FF00FF>two</url>";
            // Each url tag becomes a colour tag with its own colour, and the url names drop out of
            // the shown text, read here through the Text type.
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
            // Activating twice in a row and then deactivating must restore the sprite the button
            // had before, not the glow sprite.
            Assert.Same(own, go.GetComponent<Image>().sprite);
        }

        [Fact]
        public void CameraFocusMovesTheSceneCameraToTheTargetAndBackToWhereTheFirstFocusBegan()
        {
            MainScreen();
            var rig = new GameObject("rig");
            new GameObject("scene_camera", typeof(Camera)).transform.SetParent(rig.transform, false);
            var target = new GameObject("target").transform;
            target.position = new Vector3(5, 5, 0);
            var cameras = Services.GetService<TKCameraManager>();
            // The rig, whose child holds the camera, is what moves, and it starts at the origin.
            cameras.InitSceneCamera(rig);
            var focus = ScriptableObject.CreateInstance<TKCameraParams>();
            focus.camCtrl = ECameraCtrlType.ECam_Focus;
            focus.lifeTime = 0.5f;
            focus.distance = 10f;
            // The same focus runs twice. Each time the rig is away at 0.2 seconds, then back at
            // the origin after 1.2 with TKCameraController enabled again, so each run leaves the
            // controller as it found it.
            for (int i = 0; i < 2; i++)
            {
                cameras.CameraFocusTarget(focus, target);
                Engine.Run(0.2f);
                Assert.NotEqual(Vector3.zero, rig.transform.position);
                Engine.Run(1f);
                Assert.Equal(Vector3.zero, rig.transform.position);
                Assert.True(cameras.CameraController.GetType() == typeof(TKCameraController) && cameras.CameraController.enabled);
            }

            // A focus started while another runs ends where the first began.
            var targetFocus = rig.GetComponent<TKCameraTargetFocus>();
            targetFocus.StartCameraFocus(target, 10f, 0f, 0f, 0.5f);
            Engine.Step();
            // A second focus at distance 4 starts one frame into the first at 10. After a second
            // the rig is at the origin with no rotation, where the first began.
            targetFocus.StartCameraFocus(target, 4f, 0f, 0f, 0.5f);
            Engine.Run(1f);
            Assert.Equal(Vector3.zero, rig.transform.position);
            Assert.Equal(Quaternion.identity, rig.transform.rotation);
            bool ended = false;
            // The event is subscribed only here, so the last pair of focus calls is what it
            // reports.
            cameras.CamExitMovingEvt += () => ended = true;
            cameras.CameraFocusTarget(target, 10f);
            Engine.Step();
            // One frame after a distance-10 focus, the rig is 10 from the target at (5, 5, 0).
            Assert.Equal(10f, Vector3.Distance(rig.transform.position, target.position), 3);
            cameras.CameraFocusTarget(target, 4f);
            Engine.Run(1.5f);
            Assert.True(ended);
            Assert.Equal(Vector3.zero, rig.transform.position);
        }

        [Fact]
        public void BackMusicPlaysAfterAFadeOutAfterAClipAndAfterAPause()
        {
            MainScreen();
            var audio = TKAudioPlayManager.instance;
            audio.canPlayBackMusic = true;
            // Heard joins the names of clips playing above 0.9 volume, so a fading or faded track
            // does not count and silence gives an empty string.
            string Heard() => string.Join(",", audio.GetComponents<AudioSource>().Where(a => a.isPlaying && a.volume > 0.9f).Select(a => a.clip.name));
            // The part after the bar is the clip name the asserts look for.
            audio.PlayBackMusic("prefab/ui/widget_tab|game_bg");
            Engine.Run(0.2f);
            Assert.Equal("game_bg", Heard());
            audio.FadeOutBackMusic(0.3f);
            Engine.Run(0.5f);
            // A 0.3-second fade-out is complete by 0.5: nothing is heard.
            Assert.Equal("", Heard());
            audio.PlayBackMusic("prefab/ui/widget_tab|boss_bg");
            Engine.Run(0.2f);
            Assert.Equal("boss_bg", Heard());

            audio.PlayBackMusic(AudioClip.Create("menu_bg", 1, 1, 44100, false));
            Engine.Run(0.2f);
            audio.PlayBackMusic("prefab/ui/widget_tab|boss_bg");
            Engine.Run(0.2f);
            // A clip object given directly is replaced by the path-named clip, and after 0.2
            // seconds boss_bg alone is heard.
            Assert.Equal("boss_bg", Heard());

            audio.PlayBackMusic("prefab/ui/widget_tab|game_bg", WelviVio.TKAudioPlayManagerType.ONCE);
            Engine.Run(0.2f);
            audio.PauseBackMusic();
            Engine.Run(0.2f);
            audio.ResumeBackMusic();
            // The track played once is paused and then resumed, and game_bg is heard right after
            // ResumeBackMusic with no frame in between.
            Assert.Equal("game_bg", Heard());
        }

        [Fact]
        public void DebugToolsLeaveHiddenRenderersAndOwnTargetTexturesAsTheyWere()
        {
            MainScreen();
            var hidden = new GameObject("hidden_sprite").AddComponent<SpriteRenderer>();
            hidden.enabled = false;
            var sprite = new GameObject("sprite").AddComponent<SpriteRenderer>();
            // Slot 0 is null, and the overdraw section checks slot 1.
            sprite.sharedMaterials = new Material[] { null, new Material((Shader)null) };
            var uiCamera = new GameObject("ui_camera").AddComponent<Camera>();
            var own = new RenderTexture(64, 64, 0);
            // The UI camera has its own target texture, which must be back in place after dumpUI
            // draws into rt.
            uiCamera.targetTexture = own;
            var canvas = new GameObject("canvas", typeof(RectTransform), typeof(Canvas));
            canvas.GetComponent<Canvas>().worldCamera = uiCamera;
            var image = new GameObject("image", typeof(RectTransform), typeof(Image));
            image.transform.SetParent(canvas.transform, false);
            var rt = new RenderTexture(64, 64, 0);
            SceneProfiler.dumpUI(new List<Graphic> { image.GetComponent<Image>() }, rt, 1);
            SceneProfiler.dumpRender(new List<Renderer> { sprite }, rt, 1);
            Assert.False(hidden.enabled);
            Assert.True(sprite.enabled);
            // The dumps leave the disabled renderer disabled, the enabled one enabled, and the
            // camera's texture unchanged.
            Assert.Same(own, uiCamera.targetTexture);

            // The overdraw view skips an empty material slot and swaps the rest.
            var checker = new GameObject("overdraw").AddComponent<ProfilerItemOverdrawChecker>();
            checker.text = image.AddComponent<Text>();
            checker.text.text = "Overdraw";
            checker.tog = canvas.AddComponent<Toggle>();
            checker.tog.targetGraphic = image.GetComponent<Image>();
            checker.matRender = new Material((Shader)null);
            // A frame runs so the checker can set up with its toggle before the toggle is
            // switched.
            Engine.Step();
            var original = sprite.sharedMaterials[1];
            checker.tog.isOn = true;
            Assert.NotSame(original, sprite.sharedMaterials[1]);
            checker.tog.isOn = false;
            // Switching on swaps slot 1, and switching off brings back the same material object.
            Assert.Same(original, sprite.sharedMaterials[1]);

            // With no target frame rate, no frame counts as over time.
            var fps = new GameObject("fps").AddComponent<FrameRateView>();
            fps.btn_reset = new GameObject("reset").AddComponent<Button>();
            fps.txt_over = new GameObject("over").AddComponent<Text>();
            Application.targetFrameRate = -1;
            // targetFrameRate is -1 during the run only; finally sets it to 30 even if the run
            // throws.
            try { Engine.Run(0.5f); }
            finally { Application.targetFrameRate = 30; }
            // With no target set, the over-time text begins with a zero rate.
            Assert.StartsWith("0.0#", fps.txt_over.text);
        }

        [Fact]
        public void DebugCanvasOpensOnADoubleTapWithFrameRateAndItems()
        {
            MainScreen();
            var canvas = Object.Instantiate(Load("debug_canvas"));
            DebugCanvas.addOpenHandler(c => c.AddDebugButton("Canvases", () => SceneProfiler.enableCanvasCheck(c.GetComponent<Canvas>())));
            bool refilled = false;
            // Open handlers are added before the canvas opens, and each adds a button or info line
            // when it does.
            DebugCanvas.addOpenHandler(c => c.AddDebugButton("Cheats/Refill fuel", () => refilled = true));
            DebugCanvas.addOpenHandler(c => c.AddDebugInfo("Frame", () => "frame " + Time.frameCount));
            Engine.Step();
            var toggle = Child(canvas, "switch");
            Engine.Tap(toggle);
            Engine.Tap(toggle);
            // Two taps on switch open the canvas, and half a second later its frame rate, info and
            // buttons are in the screen text.
            Engine.Run(0.5f);
            Assert.Matches(@"fps_text: \d", Engine.ScreenText());
            Assert.Contains("label: Canvases", Engine.ScreenText());
            Assert.Matches(@"text: frame \d", Engine.ScreenText());
            Assert.Contains("label: Cheats", Engine.ScreenText());
            // "Cheats/Refill fuel" puts Refill fuel under a Cheats menu, so the menu clone is
            // tapped to open it before the item.
            Engine.Tap(TestBoot.Find("menu(Clone)"));
            Engine.Tap(TestBoot.Find("Refill fuel"));
            Assert.True(refilled);

            Engine.Tap(TestBoot.Find("Canvases"));
            Assert.NotEmpty(Object.FindObjectsOfType<SceneProfiler.CanvasTesterImage>());
            // The Canvases button turns canvas checking on, which puts CanvasTesterImage objects
            // in the scene; the check is switched off again here.
            SceneProfiler.disableCanvasCheck();
        }

        [Fact]
        public void ClickAreaWidensWhereAButtonTakesTaps()
        {
            MainScreen();
            var button = Child(Show("widget_tooltip"), "tip_button");
            int clicks = 0;
            button.AddComponent<Button>().onClick.AddListener(() => clicks++);
            // ClickArea gives the button a child named ClickArea with a NonDrawingGraphic, looked
            // up half a second later.
            button.AddComponent<ClickArea>();
            Engine.Run(0.5f);
            var area = (RectTransform)button.transform.Find("ClickArea");
            Assert.NotNull(area.GetComponent<NonDrawingGraphic>());
            Assert.Equal(new Vector2(140, 80), area.rect.size);
            Engine.Tap(area.gameObject);
            // One tap on the 140 by 80 area counts as one click of the button.
            Assert.Equal(1, clicks);
        }

        [Fact]
        public void SceneLoaderLoadsASceneAndTheShaderManagerIsRegistered()
        {
            MainScreen();
            Assert.NotNull(Services.GetService<ShaderManager>());
            var loader = Services.GetService<ISceneLoad>();
            loader.LoadScene("battle");
            // Loading reads true right after LoadScene returns and false 0.2 seconds later, with
            // battle as the active scene.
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
            // The show step prepares the transition and is reported, and Hide reports the hide
            // step, so both steps are recorded in that order.
            Assert.Equal(new[] { STAGE_STEP.STAGE_STEP_SHOW, STAGE_STEP.STAGE_STEP_HIDE }, steps);
        }
    }
}
