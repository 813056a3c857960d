using UnityEngine;
using UnityEngine.EventSystems;

namespace WelviVio
{
    /// <summary>
    /// Put on a button of a pop-up view: a click runs the [Cmd] method named CmdName on the
    /// provider PopLayout sets when the view loads (e.g. "confirm" on a Dialog).
    /// </summary>
    public class TKCammandBinder : MonoBehaviour, ITKCmdBinding, IPointerClickHandler
    {
        public string CmdName;

        public ICammandProvider CmdProvider { get; set; }

        /// <summary>
        /// Without a provider, or when it has no command of that name, a click does nothing.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (CmdProvider == null)
            {
                return;
            }
            Cammand cmd = CmdProvider.GetCammand(CmdName);
            if (cmd != null)
            {
                cmd();
            }
        }
    }
}
