using CalvaLor.Item;
using UnityEngine;
using UnityEngine.UI;
using WelviVio;

namespace GameUpdate
{
	/// <summary>
	/// The system dialog that offers a new package: a title, the update notes, confirm and, unless
	/// the update is forced (ShowCancel false), cancel.
	/// </summary>
	public class UpdateTipsDialog : Dialog
	{
		private const string BUNDLE = "prefab/ui/update_tips_dialog";
		private const string RES_NAME = "update_tips_dialog";
		private string title;

		public System.Action OnConfirm
		{
			get { return confirmListener; }
			set { confirmListener = value; }
		}

		public System.Action OnCancel
		{
			get { return cancelListener; }
			set { cancelListener = value; }
		}

		public bool ShowCancel { get; set; }

		public UpdateTipsDialog(string title, string content) : base(BUNDLE, RES_NAME, null, true)
		{
			this.title = title;
			IsSystemDialog = true;
			ShowCancel = true;
			setText(content);
		}

		public override void NotifyLoaded()
		{
			base.NotifyLoaded();
			GameObjectList list = prefab_GameObject.GetComponent<GameObjectList>();
			list.Find("title").GetComponent<Text>().text = title;
			if (!ShowCancel)
			{
				// Confirm alone, centred, as Dialog lays out a confirm-only dialog.
				GameObject goConfirm = list.Find("confirm");
				Vector3 pos = goConfirm.transform.localPosition;
				pos.x = 0;
				goConfirm.transform.localPosition = pos;
				list.Find("cancel").SetActive(false);
			}
		}
	}
}
