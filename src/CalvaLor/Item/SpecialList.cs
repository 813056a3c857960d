/*
 * Drives a horizontal carousel of items laid out on preset slot objects. SetItem parents the items
 * under the content object and puts them on slots in order, extending past the last slot at the
 * spacing between slots 1 and 2. Init then caches the items, the middle slot and the depth and
 * scale slopes, and hooks the drag handlers of the content's ListItemBehaviour. While dragging,
 * onDrag moves every item by the horizontal pointer delta and recomputes depth and scale from the
 * distance to the middle slot; onEndDrag picks the item to centre and fills per-item targets,
 * which RunActionMoving animates over 0.1 seconds, and ActionEnd reports the centred item through
 * StopMiddleCallBack once all animations have finished.
 */
using UnityEngine;
using System.Collections.Generic;
using TKAction;
using System;
using UnityEngine.EventSystems;

//横向特殊的列表控件1

namespace CalvaLor.Item
{
    /// <summary>
    /// Horizontal carousel: children of the position container are slots, ordered left to right,
    /// and the middle slot ((count - 1) / 2) is the selected place. Needs at least three slots,
    /// since slots 1 and 2 set the spacing, and the middle slot and the one left of it the depth
    /// and scale slopes.
    /// </summary>
    public class SpecialList : TKBehaviour
    {
        /// <summary>
        /// Object at index 0 of the GameObjectList; its children, in child order, give the order
        /// used by items, _endPos and _endScale.
        /// </summary>
        private GameObject _content;//装item的gameObject
        /// <summary>
        /// Object at index 1 of the GameObjectList; each child is one slot.
        /// </summary>
        private GameObject _posContent;     //位置对象
        private List<GameObject> _posList = new List<GameObject>();//包含的不同位置
        private List<GameObject> items = new List<GameObject>();    //保存item 调整动画等
        private GameObject _middlePos;     //中间位置对象

        /// <summary>
        /// Target local position for each item, indexed like items; filled by onEndDrag, read by
        /// RunActionMoving and then reset to zero.
        /// </summary>
        private List<Vector3> _endPos = new List<Vector3>();
        /// <summary>
        /// Target scale per item, indexed like items; only the x component is used when animating,
        /// and it is reset to one after the animations start.
        /// </summary>
        private List<Vector3> _endScale = new List<Vector3>();
        /// <summary>
        /// Change in z per unit of x away from the middle slot, computed in Init.
        /// </summary>
        private float _ZPosDeta;
        /// <summary>
        /// Loss of scale per unit of x away from the middle slot, computed in Init.
        /// </summary>
        private float _scaleDeta;
        public Action<int, GameObject> StopMiddleCallBack;       //如果要获取中间item的下标调用这个方法
        private int StopMiddleIndex;        //中间item的下标
        private GameObject StopMiddleObject;//中间item

        /// <summary>
        /// Number of item animations finished since the last report; ActionEnd resets it to zero
        /// after reporting.
        /// </summary>
        private int movendNum = 0;

        private bool isCanSroll = true;

        /// <summary>
        /// Multiplies every drag delta before items are moved; at the default of 1, one pointer
        /// pixel moves an item one local unit.
        /// </summary>
        private float _screenScalerFactor = 1f;
        public float ScreenScalerFactor
        {
            get { return _screenScalerFactor; }
            set { _screenScalerFactor = value; }
        }

        public GameObject content
        {
            get
            {
                return _content;
            }
        }

        protected override void Awake()
        {
            base.Awake();
            // The GameObjectList needs at least two entries: the content object first and the slot
            // container second.
            _content = GetComponent<WelviVio.GameObjectList>().GameObjectLst[0]; //获取背景
            _posContent = GetComponent<WelviVio.GameObjectList>().GameObjectLst[1];   //获取postiems
            if (_content != null)
            {
                // Init reads the drag delegates from this component, so it is added when missing.
                ListItemBehaviour beh = _content.GetComponent<ListItemBehaviour>();
                if (beh == null)
                {
                    _content.AddComponent<ListItemBehaviour>();
                }
            }

            // Slots are taken in child order, which is the left-to-right order the rest of the
            // class assumes.
            for (int i = 0; i < _posContent.transform.childCount; i++)
            {
                _posList.Add(_posContent.transform.GetChild(i).gameObject);
            }
        }

        //设置item
        public void SetItem(List<GameObject> listitems, int offset = 0)
        {
            // With fewer than three slots SetItem does nothing at all, since the spacing reads
            // slots 1 and 2. Example: slots at x -200, -100, 0, 100, 200 give deta 100; with
            // offset 0 and seven items, items 0 to 4 sit on the slots and items 5 and 6 go to x
            // 300 and 400 at the last slot's y and z.
            if (_posList.Count > 2)
            {
                float deta = _posList[2].transform.localPosition.x - _posList[1].transform.localPosition.x;
                for (int i = 0; i < listitems.Count; i++)
                {
                    listitems[i].transform.SetParent(_content.transform, false);
                    if (i + offset < _posList.Count)
                    {
                        // Items on a slot take its position and scale; items past the last slot
                        // keep their own scale.
                        listitems[i].transform.localPosition = _posList[i + offset].transform.localPosition;
                        listitems[i].transform.localScale = _posList[i + offset].transform.localScale;
                    }
                    else
                    {
                        listitems[i].transform.localPosition = new Vector3(_posList[_posList.Count - 1].transform.localPosition.x + deta * (i + offset - _posList.Count + 1), _posList[_posList.Count - 1].transform.localPosition.y, _posList[_posList.Count - 1].transform.localPosition.z);
                    }
                    // The item landing on the middle slot, (count - 1) / 2, is reported at once;
                    // with five slots and offset 1 that is item 1. If i + offset never equals the
                    // middle index, no report is made here.
                    if (StopMiddleCallBack != null && i + offset == (_posList.Count - 1) / 2)
                    {
                        StopMiddleCallBack(i, listitems[i]);
                    }
                }
                // Init rebuilds items from every child of the content object, so children placed
                // there earlier are included too.
                Init();
            }
        }

        private void Init()
        {
            // The three lists get one entry per content child, which keeps their indices aligned.
            _endPos.Clear();
            for (int i = 0; i < _content.transform.childCount; i++)
            {
                _endPos.Add(new Vector3(0f, 0f, 0f));
            }
            _endScale.Clear();
            for (int i = 0; i < _content.transform.childCount; i++)
            {
                _endScale.Add(new Vector3(1f, 1f, 1f));
            }
            items.Clear();
            for (int i = 0; i < _content.transform.childCount; i++)
            {
                items.Add(_content.transform.GetChild(i).gameObject);
            }
            // With five slots the middle is slot 2; with four it is slot 1.
            _middlePos = _posList[(_posList.Count - 1) / 2];

            // Depth gained per unit of x away from the middle, and scale lost per unit of x, taken
            // from the middle slot and the one left of it; both assume a layout symmetric about the
            // middle slot.
            Transform leftPos = _posList[(_posList.Count - 1) / 2 - 1].transform;
            // Example: a middle slot at x 0, z -100, scale 1 and a left slot at x -100, z -50,
            // scale 0.8 give _ZPosDeta 0.5 and _scaleDeta 0.002.
            _ZPosDeta = (leftPos.localPosition.z - _middlePos.transform.localPosition.z) / (_middlePos.transform.localPosition.x - leftPos.localPosition.x);
            _scaleDeta = (_middlePos.transform.localScale.x - leftPos.localScale.x) / (_middlePos.transform.localPosition.x - leftPos.localPosition.x);

            // Each handler is added only while its delegate is null, so repeated SetItem calls do
            // not subscribe it again; if another handler is already attached, this one is not
            // added.
            if (_content.GetComponent<ListItemBehaviour>().OnItemDrag == null)
            {
                _content.GetComponent<ListItemBehaviour>().OnItemDrag += onDrag;
            }

            if (_content.GetComponent<ListItemBehaviour>().OnItemEndDrag == null)
            {
                _content.GetComponent<ListItemBehaviour>().OnItemEndDrag += onEndDrag;
            }
        }

        private void onDrag(GameObject go, PointerEventData eventData)
        {
            // While scrolling is disabled, drags leave the items where they are.
            if (!isCanSroll)
                return;
            for (int i = 0; i < items.Count; i++)
            {
                Vector3 itemPos = items[i].transform.localPosition;
                // An item whose new x falls outside the span from the first to the last slot moves
                // along x at the first slot's y and z, keeping its scale.
                if (items[i].transform.localPosition.x + eventData.delta.x * _screenScalerFactor < _posList[0].transform.localPosition.x ||
                        items[i].transform.localPosition.x + eventData.delta.x * _screenScalerFactor > _posList[_posList.Count - 1].transform.localPosition.x)
                {

                    items[i].transform.localPosition = new Vector3(itemPos.x + eventData.delta.x * _screenScalerFactor, _posList[0].transform.localPosition.y, _posList[0].transform.localPosition.z);
                }
                else
                {
                    // Inside the span, an item with negative z moves and takes depth and scale
                    // from its new distance to the middle slot.
                    if (itemPos.z < 0)
                    {
                        float z = GetPosZByPosX(itemPos.x + eventData.delta.x * _screenScalerFactor);
                        float scale = GetScaleByPosX(itemPos.x + eventData.delta.x * _screenScalerFactor);
                        items[i].transform.localPosition = new Vector3(itemPos.x + eventData.delta.x * _screenScalerFactor, itemPos.y, z);
                        items[i].transform.localScale = new Vector3(scale, scale, scale);
                    }
                }
                // For an item whose z was zero or more, x, depth and scale are recomputed here
                // when its current x plus the delta lies strictly between the first and last slot.
                if (itemPos.z >= 0)
                {
                    if (items[i].transform.localPosition.x + eventData.delta.x * _screenScalerFactor > _posList[0].transform.localPosition.x
                        && items[i].transform.localPosition.x + eventData.delta.x * _screenScalerFactor < _posList[_posList.Count - 1].transform.localPosition.x)
                    {
                        float z = GetPosZByPosX(itemPos.x + eventData.delta.x * _screenScalerFactor);
                        float scale = GetScaleByPosX(itemPos.x + eventData.delta.x * _screenScalerFactor);
                        items[i].transform.localPosition = new Vector3(itemPos.x + eventData.delta.x * _screenScalerFactor, itemPos.y, z);
                        items[i].transform.localScale = new Vector3(scale, scale, scale);
                    }
                }
            }
        }

        private float GetPosZByPosX(float posx)
        {
            // With the slopes from the Init example, x 60 is 60 from the middle and gives z = -100
            // + 60 × 0.5 = -70; any result above zero is cut to zero.
            float yj = System.Math.Abs(posx - _middlePos.transform.localPosition.x);
            float z = _middlePos.transform.localPosition.z + yj * _ZPosDeta;
            if (z > 0)
                z = 0;

            return z;
        }

        private float GetScaleByPosX(float posx)
        {
            float yj = System.Math.Abs(posx - _middlePos.transform.localPosition.x);
            // With the same slopes, x 60 gives 1 - 60 × 0.002 = 0.88; the result is not clamped,
            // so items far from the middle can reach zero or less.
            float z = _middlePos.transform.localScale.x - yj * _scaleDeta;

            return z;
        }

        private void onEndDrag(GameObject go, PointerEventData eventData)
        {
            if (!isCanSroll)
                return;
            Vector3 yj = new Vector3(0f, 0f, 0f);
            // Spacing is read from slots 1 and 2, the same value SetItem uses.
            float posDeta = _posList[2].transform.localPosition.x - _posList[1].transform.localPosition.x; //list坐标之间的差
            bool isPosItem = true;
            for (int i = 0; i < items.Count; i++)
            {
                Vector3 itemposxy = items[i].transform.localPosition;
                // The first item in list order whose x lies strictly within half a spacing of the
                // middle is centred. Example: spacing 100 and middle x 0 accept x between -50 and
                // 50, so an item at -40 is chosen and yj.x is 40.
                if (itemposxy.x - _middlePos.transform.localPosition.x < posDeta / 2f)
                {
                    if (itemposxy.x - _middlePos.transform.localPosition.x > -posDeta / 2f)
                    {
                        yj = _middlePos.transform.localPosition - items[i].transform.localPosition;
                        _endPos[i] = _middlePos.transform.localPosition;
                        _endScale[i] = _middlePos.transform.localScale;

                        StopMiddleIndex = i;
                        StopMiddleObject = items[i];

                        int middleIndex = (_posList.Count - 1) / 2;

                        //先放左边部分
                        int indexItem = i - 1;
                        // Items to the left of the chosen one take the slots left of the middle,
                        // nearest first.
                        for (int k = middleIndex - 1; k >= 0; k--)
                        {
                            if (indexItem >= 0)
                            {
                                _endPos[indexItem] = _posList[k].transform.localPosition;
                                _endScale[indexItem] = _posList[k].transform.localScale;
                                indexItem--;
                            }
                        }

                        // Items left over after the leftmost slot shift by the same x offset as
                        // the centred item, with z set to 0 and scale kept.
                        for (; indexItem >= 0; indexItem--)
                        {
                            _endPos[indexItem] = new Vector3(items[indexItem].transform.localPosition.x + yj.x, items[indexItem].transform.localPosition.y, 0f);
                            _endScale[indexItem] = items[indexItem].transform.localScale;
                        }

                        //再放右边部分
                        indexItem = i + 1;
                        // Items to the right fill the slots right of the middle in the same way,
                        // stopping at the end of the item list.
                        for (int k = middleIndex + 1; k < _posList.Count; k++)
                        {
                            if (indexItem < _endPos.Count)
                            {
                                _endPos[indexItem] = _posList[k].transform.localPosition;
                                _endScale[indexItem] = _posList[k].transform.localScale;
                                indexItem++;
                            }
                        }

                        // Items beyond the rightmost slot also shift by yj.x, with z 0 and scale
                        // kept.
                        for (; indexItem < _endPos.Count; indexItem++)
                        {
                            _endPos[indexItem] = new Vector3(items[indexItem].transform.localPosition.x + yj.x, items[indexItem].transform.localPosition.y, 0f);
                            _endScale[indexItem] = items[indexItem].transform.localScale;
                        }

                        isPosItem = false;
                        break;
                    }
                }
            }
            // No item near the middle: the whole row is off to one side, so it snaps back to the
            // first item (row pushed right) or to the last item (row pushed left); with no items
            // there is nothing to snap.
            if (isPosItem && items.Count > 0)
            {
                int middleIndex = (_posList.Count - 1) / 2;
                // If the first item is right of the middle, the row is laid out from the first
                // item on the middle slot rightward. Example: five slots and four items put items
                // 0 to 2 on slots 2 to 4, and item 3 moves left by the first item's distance from
                // the middle, taking the last slot's scale.
                if (items[0].transform.localPosition.x > _middlePos.transform.localPosition.x)
                {
                    float deta = items[0].transform.localPosition.x - _middlePos.transform.localPosition.x;
                    float scale = items[0].transform.localScale.x - _middlePos.transform.localScale.x;
                    for (int i = 0; i < items.Count; i++)
                    {
                        if (middleIndex + i < _posList.Count)
                        {
                            _endPos[i] = _posList[middleIndex + i].transform.localPosition;
                            _endScale[i] = _posList[middleIndex + i].transform.localScale;
                        }
                        else
                        {
                            _endPos[i] = new Vector3(items[i].transform.localPosition.x - deta, items[i].transform.localPosition.y, 0f);
                            _endScale[i] = _posList[_posList.Count - 1].transform.localScale;
                        }
                    }

                    StopMiddleIndex = 0;
                    StopMiddleObject = items[0];
                }
                else
                {
                    float deta = _middlePos.transform.localPosition.x - items[items.Count - 1].transform.localPosition.x;
                    float scale = _middlePos.transform.localScale.x - items[items.Count - 1].transform.localScale.x;
                    // Otherwise the last item goes on the middle slot and k walks left; items past
                    // slot 0 move right by the last item's distance from the middle and take slot
                    // 0's scale.
                    int k = middleIndex;

                    for (int i = items.Count - 1; i >= 0; i--)
                    {
                        if (k >= 0)
                        {
                            _endPos[i] = _posList[k].transform.localPosition;
                            _endScale[i] = _posList[k].transform.localScale;
                        }
                        else
                        {
                            _endPos[i] = new Vector3(items[i].transform.localPosition.x + deta, items[i].transform.localPosition.y, 0f);
                            _endScale[i] = _posList[0].transform.localScale;
                        }
                        k--;
                    }

                    StopMiddleIndex = items.Count - 1;
                    StopMiddleObject = items[items.Count - 1];
                }
            }
            // Runs after every path; with no items it starts nothing, so ActionEnd is not called.
            RunActionMoving();
        }

        //运行动作
        private void RunActionMoving()
        {
            // Each item gets its own node running, in sequence, a 0.1 second move by the gap to
            // its target combined with a uniform scale to the target's x, then ActionEnd.
            for (int i = 0; i < items.Count; i++)
            {
                CCNode _node = new CCNode();
                _node.CombineGameObject(items[i]);

                CCMoveBy3D moveby = new CCMoveBy3D(0.1f, _endPos[i] - items[i].transform.localPosition);
                CCScaleTo3D scale = new CCScaleTo3D(0.1f, _endScale[i].x);
                CCSpawn spawn = new CCSpawn(moveby, scale);
                CCCallFuncN callfunN = new CCCallFuncN(ActionEnd);
                CCSequence sqe = new CCSequence(spawn, callfunN);
                _node.RunAction(sqe);
            }
            // The move offset and scale value have already been passed to the actions, so
            // resetting the targets here only prepares the lists for the next drag end.
            for (int i = 0; i < _content.transform.childCount; i++)
            {
                _endPos[i] = new Vector3(0f, 0f, 0f);
            }
            for (int i = 0; i < _content.transform.childCount; i++)
            {
                _endScale[i] = new Vector3(1f, 1f, 1f);
            }
        }

        private void ActionEnd(CCNode node)
        {
            movendNum++;
            // The centred item is reported only when the count reaches the number of items, so a
            // drag end produces one report once all of its animations finish.
            if (movendNum >= items.Count)
            {
                if (StopMiddleCallBack != null)
                {
                    StopMiddleCallBack(StopMiddleIndex, StopMiddleObject);
                }
                movendNum = 0;
            }
        }

        //禁止滚动
        public void DisableScroll()
        {
            // Only the two drag handlers read this flag; animations already started are not
            // touched.
            isCanSroll = false;
        }

        //允许滚动
        public void EnableScroll()
        {
            isCanSroll = true;
        }

    }
}
