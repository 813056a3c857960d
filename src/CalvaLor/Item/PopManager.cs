/*
 * Keeps the ordered stack of open PopLayouts under one root transform, where the last element is
 * the top. AddPopPanel inserts by priority, fixes sibling order and depth offsets, then creates a
 * blur or alpha mask and may hide the current stage. RemovePopPanel detaches and destroys the
 * layout, removes the blur, re-shows the new top or reports that the stack is empty, and restores
 * the stage once no remaining blurred dialog has content. Mask clicks reach TouchOutOfBounds,
 * which closes a non-modal top dialog when the press falls outside it. _curStageShowState makes
 * the stage hide and show delegates fire once per transition.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using CalvaLor.Item;
using UnityEngine;
using UnityEngine.EventSystems;

namespace CalvaLor.Item
{
    public class PopManager
    {
        /// <summary>
        /// Fires when an added panel lands on top, or when a removal exposes a new top.
        /// </summary>
        public Action<PopLayout> PopToTopCallBack = null;
        public Action PopEmptyCallBack = null;

        public Transform PopRoot { get; private set; }



		#region 模糊毛玻璃
		public BlurBackground blur = null;
		public GameObject _blurBG = null;
		public Action HideCurStageDelegate;
		public Action ShowCurStageDelegate;

		#endregion

        /// <summary>
        /// PopRoot must be set before dialogs are parented here. The blur prefab is loaded only if
        /// none exists yet.
        /// </summary>
        public void Initialize(Transform rootTransform)
        {
			this.PopRoot = rootTransform;

			if (isOpenBlur && _blurBG == null) 
			{
				BlurBackGroundUtil.LoadBlurPrefab(this);
			}
        }

        private List<PopLayout> popPanelList = new List<PopLayout>();
		/// <summary>
		/// True while the stage behind the dialogs is shown; it flips false on the first blurred
		/// dialog and back when none remain.
		/// </summary>
		public bool _curStageShowState = true;
		public bool isOpenBlur = true;

        /// <summary>
        /// Scans from the top for the highest entry whose priority is at or below the given one and
        /// returns the slot above it. Example: priorities [0,5,5,9] with a new 5 matches index 2
        /// and returns 3. Lower than every entry, or an empty list, returns 0.
        /// </summary>
        public int PriorityToLayoutIndex(int priority)
        {
            int createIndex = 0;
            if (popPanelList.Count() > 0)
            {
                for (int i = popPanelList.Count() - 1; i >= 0; i--)
                {
                    if (priority >= popPanelList[i].priority)
                    {
                        createIndex = i + 1;
                        break;
                    }
                }
            }

            return createIndex;
        }

        public PopLayout AddPopPanel(PopLayout popLayout)
        {
            var createIndex = this.PriorityToLayoutIndex(popLayout.priority);

            //插入到popPanelList指定集合中去
            if (createIndex < popPanelList.Count())
            {
                popPanelList.Insert(createIndex, popLayout);
            }
            else
            {
                popPanelList.Add(popLayout);
            }
            // Depth shifting starts at the insertion point, so panels below it keep their
            // positions.
            popLayout.SetLayoutSiblingIndex(createIndex);
            this.ResetLayoutDepth(createIndex);

            this.CreateMaskBG(popLayout);
			return popLayout;
        }

        private void CreateMaskBG(PopLayout popLayout)
        {
         
            this.CreateMask(popLayout);



            // 如果添加的面板恰好在最顶层
            PopLayout topPanel = GetTopPopLayout();
            if (popLayout == topPanel && PopToTopCallBack != null)
            {
                PopToTopCallBack(popLayout);
            }


            //需要对 PopCom模糊背景显示状态进行重置
            if (isOpenBlur && _curStageShowState && popLayout.isBlurBackGround)
            {
                if (HideCurStageDelegate != null)
                {
                    HideCurStageDelegate();
                }

                _curStageShowState = false;
            }
        }


        IEnumerator IOSCreateMask(PopLayout popLayout)
        {
            if (popLayout.isBlurBackGround&&popLayout.IsSystemDialog==true)
            {
                yield return new WaitForEndOfFrame();
            }

            CreateMaskBG(popLayout); 
        }



		/// <summary>
		/// Returns null when the stack is empty.
		/// </summary>
		public PopLayout GetTopPopLayout()
		{
			PopLayout topLayout = null; 
			if (popPanelList.Count > 0)
			{
				topLayout = popPanelList[popPanelList.Count - 1]; 
			}
			return topLayout;
		}

		private bool IsTopPopLayout(PopLayout popLayout)
		{
			PopLayout topLayout = GetTopPopLayout(); 
			return popLayout == topLayout;
		}
			

		public int GetPoplayoutCount()
		{
			int count = popPanelList.Count; 
			return count;
		}

        /// <summary>
        /// Needs an exact runtime type match, so subclasses are not found. It searches from the
        /// bottom.
        /// </summary>
        public PopLayout GetPopLayoutByType(Type popType)
        {
            PopLayout rePanel = null;
            for (int i = 0; i < popPanelList.Count; i++)
            {
                PopLayout tmpPanel = popPanelList[i];

                if (tmpPanel.GetType() == popType)
                {
                    rePanel = tmpPanel;
                    break;
                }
            }

            return rePanel;
        }

        /// <summary>
        /// 根据id 查找panel
        /// </summary>
        /// <param name="id"> the popLayerout's id </param>
        /// <returns></returns>
		public PopLayout FindFirstPopLayoutByID(string id)
        {
            PopLayout rePanel = null;
            for (int i = 0; i < popPanelList.Count; i++)
            {
				PopLayout tmpPanel = popPanelList[i];

				if (tmpPanel.id == id)
                {
                    rePanel = tmpPanel;
                    break;
                }
            }

            return rePanel;
        }
		

		/// <summary>
		/// Positions are shifted relative to where they already are: the panel at layoutIndex by the
		/// summed Depth below it, the panels above it, already shifted, by its Depth only. Example:
		/// a panel of Depth 1 inserted under one of Depth 2 stays put and moves that one by 1.
		/// </summary>
		private void ResetLayoutDepth(int layoutIndex)
        {
            if (popPanelList.Count() > 1)
            {
                for (int i = layoutIndex; i < popPanelList.Count(); i++)
                {
                    float tplag = 0;
                    PopLayout tmpPanel = popPanelList[i];
                    if (tmpPanel != null)
                    {
                        for (int j = 0; j < i; j++)
                        {
                            if (i == layoutIndex || j == layoutIndex)
                            {
                                tplag += popPanelList[j].Depth;
                            }
                        }
                        if (tmpPanel.layout_GameObject != null)
                        {
                            Vector3 tmpForward = tmpPanel.layout_GameObject.transform.forward;
                            // The shift is added to the current world position, so each call
                            // accumulates along the negative forward axis.
                            tmpPanel.layout_GameObject.transform.position = tmpPanel.layout_GameObject.transform.position - tmpForward * tplag;
                        }
                    }
                }
            }
        }

		/// <summary>
		/// 是否存在某个弹出界面
		/// </summary>
		/// <param name="panel"></param>
		/// <returns></returns>
		public bool HasPopPanel(PopLayout panel)
		{
			for (int i = 0; i < popPanelList.Count; i++)
			{
				if (popPanelList[i] == panel)
				{
					return true;
				}
			}
			return false;
		}

        /// <summary>
        /// Layouts not in the list are ignored. The blur flag is read before anything changes. The
        /// layout is detached, unlisted, hidden, its OnHideCB fired, then its object destroyed.
        /// </summary>
        public void RemovePopPanel(PopLayout popLayout)
        {
            if (popLayout != null && popPanelList.Contains(popLayout))
            {
				bool isBlur = popLayout.isBlurBackGround;
				if (popLayout.layout_GameObject != null)
				{
					popLayout.layout_GameObject.transform.SetParent( null, false);
				}

                popPanelList.Remove(popLayout);
				popLayout.OnFakeHide ();
				if (popLayout.OnHideCB != null)
				{
					popLayout.OnHideCB ();
				}
                // 这里要销毁层级和底层prefab的内容
                if (popLayout.layout_GameObject != null)
                {
                    GameObject.Destroy(popLayout.layout_GameObject);
                }

				// Runs after the list removal, so the blur utility sees only the remaining
				// dialogs.
				this.RemoveMask (isBlur);
				if (popPanelList.Count() > 0)
				{
					// The new top is re-shown if it was fake-hidden, gets its alpha background and
					// OnShowCB, then is reported through PopToTopCallBack.
					PopLayout topLayout = popPanelList[popPanelList.Count() - 1];
					if (topLayout.layout_GameObject != null)
					{
						if (topLayout.isFakeHide) {
							topLayout.OnFakeShow();
						}
						topLayout.OnZOrderChanged(true);
						if (topLayout.OnShowCB != null) {
							topLayout.OnShowCB ();
						}
					}
					if (PopToTopCallBack != null)
					{
						PopToTopCallBack (topLayout);
					}
				}
				else if (PopEmptyCallBack != null)
				{
					PopEmptyCallBack ();
				}
				//should show  cur stage

				bool curCanShow = true;
				for (int i = 0; i < popPanelList.Count; i++) {
					if (popPanelList [i].isBlurBackGround == true && popPanelList [i].prefab_GameObject != null) {
						curCanShow = false;
						break;
					}
				}
				if (curCanShow == true && _curStageShowState == false) {
					if (ShowCurStageDelegate != null) {
						ShowCurStageDelegate ();
					}
					_curStageShowState = true;
				}
				
				
			}
        }

        //获取已打开框框个数
        public int getPopCount()
        {


            if (popPanelList != null)
                return popPanelList.Count;

            return 0;
        }

        /// <summary>
        /// Returns the live list; changing it directly skips the mask, depth and callback handling.
        /// </summary>
        public List<PopLayout> getPanelList()
        {
            return popPanelList;
        }

		#region 遮罩控制


		//创建遮罩
		private void CreateMask(PopLayout popLayout)
		{

			if (isOpenBlur && popLayout.isBlurBackGround) {
				
				BlurBackGroundUtil.CreateBlurMask (_blurBG, popPanelList, popLayout, this);

				if (_blurBG != null)
				{
					UIEventListenerMgr.RegisterEventListener<PointerClickListener>(this._blurBG, this.OnMaskClick);
                }
			}

			if (!isOpenBlur || !popLayout.isBlurBackGround) {
				if (popLayout.isAlphaMask == true) {

					// The count already includes the new panel, so the first dialog gets 1.
					int _timeTmpIndex = getPopCount ();

					AlphaBackGroundUtil.CreateAlphaMask (popLayout, _timeTmpIndex);

					if (popLayout.layout_GameObject != null) {
						UIEventListenerMgr.RegisterEventListener<PointerDownListener>(popLayout.layout_GameObject, this.OnMaskClick);
					}
				}
			}
		}

        private void OnMaskClick(GameObject go, BaseEventData eventData)
        {
            TouchOutOfBounds(eventData);
        }

		//移除遮罩
		private void RemoveMask(bool isBlur)
		{
			if (isOpenBlur && isBlur) {
				BlurBackGroundUtil.RemoveBlurMask (_blurBG, popPanelList, this);
			}
		}

		/// <summary>
		/// Only the top dialog is checked, and only when its mode is false. The prefab's rect is
		/// preferred, with the layout's rect as fallback; a press inside does nothing.
		/// </summary>
		public void TouchOutOfBounds(BaseEventData eventData)
		{
			if (eventData == null) {
				return;
			}

			PointerEventData theEvent = eventData as PointerEventData;
			if (theEvent != null && popPanelList.Count>0)
			{
				PopLayout top = popPanelList.ElementAt(popPanelList.Count - 1);
				if(top!=null){
					if (!top.mode) {
						if (top.prefab_GameObject != null) {
							if (!RectTransformUtility.RectangleContainsScreenPoint ((RectTransform)top.prefab_GameObject.transform, theEvent.position, theEvent.pressEventCamera)) {
								top.disposeOutTouch ();
							}
						} else if (top.layout_GameObject != null) {

							if (!RectTransformUtility.RectangleContainsScreenPoint ((RectTransform)top.layout_GameObject.transform, theEvent.position, theEvent.pressEventCamera)) {
								top.disposeOutTouch ();
							}
						}
					}
				}
			}
		}

		#endregion

		/// <summary>
		/// For every dialog below the top with HideWhenNewDialog set, the first pass fake-hides it
		/// and fires OnHideCB. If it is already fake-hidden, its prefab is deactivated and OnHideCB
		/// fires again, but only while the prefab is active. Every dialog below the top gets
		/// OnZOrderChanged(false).
		/// </summary>
		public void HandPreDialogState(){
			//现需求:新推出的对话框会把之前的对话框隐藏掉
			if (popPanelList != null)
			{
				if (popPanelList.Count > 1)
				{
					for(int i = popPanelList.Count - 2; i >= 0; i--)
					{
						PopLayout tmpPopLayout = popPanelList[i];
						if (tmpPopLayout != null)
						{
							if(tmpPopLayout.HideWhenNewDialog){
								if(!tmpPopLayout.isFakeHide){
									
									tmpPopLayout.OnFakeHide();
									if(tmpPopLayout.OnHideCB!=null){
										tmpPopLayout.OnHideCB();
									}
								}else 
								{
									if(tmpPopLayout.prefab_GameObject!=null && tmpPopLayout.prefab_GameObject.activeSelf)
									{
										tmpPopLayout.prefab_GameObject.SetActive(false);
										if (tmpPopLayout.OnHideCB != null)
										{
											tmpPopLayout.OnHideCB();
										}
									}
								}
							}

							tmpPopLayout.OnZOrderChanged (false);
						}
					}
				}
			}
		}

		public void RemoveAllDialog()
		{
			if (popPanelList != null) {
				// Walks from the top down. dispose usually shrinks the list, and the bounds check
				// covers removals of more than one entry. A delayed AnimatedPopLayout stays listed
				// until its wait ends.
				for(int i=popPanelList.Count-1;i>=0;i--){
					if(i<popPanelList.Count && popPanelList[i]!=null){
						popPanelList[i].dispose();
					}
				}
			}
		}
	}
}
