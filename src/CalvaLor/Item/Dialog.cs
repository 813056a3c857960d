/*
 * Shows a PopLayout popup with one text and confirm and cancel buttons. Text set before the layout
 * is initialised is held until NotifyLoaded, which writes it and lays out the buttons; the
 * Cmd-marked confirm and cancel dispose the dialog, then call the matching listener.
 */
using WelviVio;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// 对话框窗口
/// </summary>
namespace CalvaLor.Item
{	
	/// <summary>
	/// 包含一个文本、一个显示图片、两个按钮的窗体实例
	/// </summary>
	public class Dialog : PopLayout
	{
		/// <summary>
		/// 确认的点击时回调方法
		/// </summary>
		public System.Action confirmListener;

		/// <summary>
		/// 取消的点击时回调方法
		/// </summary>
		public System.Action cancelListener;
		/// <summary>
		/// Text waiting for the layout to load; null means nothing is pending.
		/// </summary>
		string text_WaitToSet;
		/// <summary>
		/// When true, cancel is hidden and confirm is centred.
		/// </summary>
		bool only_confirm;
		/// <summary>
		/// 初始化窗体
		/// </summary>
		public Dialog(
			string assetBundle,
			string resName,
			string id,
			bool mode,
			bool only_confirm = false) : base(assetBundle, resName, id, mode)
		{
			this.only_confirm = only_confirm;
		}
		
		/// <summary>
		/// 确认按钮的点击事件
		/// </summary>
		[Cmd("confirm")]
		public void confirm()
		{
			// Disposal happens first, so the listener runs on an already disposed dialog.
			dispose();		
			if(confirmListener != null)
				confirmListener();
		}
		
		/// <summary>
		/// 取消按钮的点击事件
		/// </summary>
		[Cmd("cancel")]
		public void cancel()
		{
			dispose();
			if(cancelListener != null)
				cancelListener();
		}

		public void setText(string text)
		{
			// Before initialisation only the latest text is kept; a later call overwrites an
			// earlier pending one.
			if(IsInited)
				setTextOnGameObject(text);
			else
				text_WaitToSet = text;
		}

		void setTextOnGameObject(string text)
		{
			if(prefab_GameObject != null)
			{
				GameObjectList list = prefab_GameObject.GetComponent<GameObjectList>();
				if(list != null)
				{
					GameObject goText = list.Find("content");
					Text text_Component = goText.GetComponent<Text>();
					if(text_Component != null)
						if(text_Component.text != text)
							text_Component.text = text;
				}
			}
		}

		public override void NotifyLoaded()
		{
			base.NotifyLoaded();
			// Pending text is cleared after writing so it is applied only once.
			if(text_WaitToSet != null)
			{
				setTextOnGameObject(text_WaitToSet);
				text_WaitToSet = null;
			}
			GameObjectList list = prefab_GameObject.GetComponent<GameObjectList>();
			if(list != null)
			{
				GameObject goConfirm = list.Find ("confirm");
				goConfirm.SetActive(true);
				GameObject goCancel = list.Find ("cancel");
				// Only local x changes: 0 with only_confirm, otherwise 138 beside the shown
				// cancel; y and z are kept.
				if(only_confirm)
				{
					Vector3 v3Pos = goConfirm.transform.localPosition;
					v3Pos.x = 0;
					goConfirm.transform.localPosition = v3Pos;
					goCancel.SetActive(false);
				}
				else
				{
					Vector3 v3Pos = goConfirm.transform.localPosition;
					v3Pos.x = 138f;
					goConfirm.transform.localPosition = v3Pos;
					goCancel.SetActive(true);
				}
			}
		}
	}        
}
