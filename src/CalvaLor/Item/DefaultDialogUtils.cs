using System;

namespace CalvaLor.Item
{
    /// <summary>
    /// Opens the shared text dialog: a message, a confirm button and, unless onlyConfirm, a cancel
    /// button.
    /// </summary>
    public static class DefaultDialogUtils
    {
        const string TxtDialogBundle = "prefab/ui/text_dialog";
        const string TxtDialogName = "text_dialog";

        /// <summary>
        /// mode true: a tap outside does not close it. A system dialog stays above stage changes
        /// (SystemManager's PopManager); otherwise it opens on the current stage.
        /// </summary>
        public static Dialog ShowTxtDialog(string text, bool mode, Action onConfirm, Action onCancel = null,
            bool isSystemDialog = true, bool isBlurBackGround = true, bool onlyConfirm = false)
        {
            Dialog dialog = new Dialog(TxtDialogBundle, TxtDialogName, string.Empty, mode, onlyConfirm);
            dialog.IsSystemDialog = isSystemDialog;
            dialog.isBlurBackGround = isBlurBackGround;
            dialog.confirmListener = onConfirm;
            dialog.cancelListener = onCancel;
            dialog.setText(text);
            dialog.show();
            return dialog;
        }
    }
}
