/*
 * Component on a dialog's content object that points back to its owning PopLayout; only this
 * assembly can set it.
 */
using UnityEngine;

namespace CalvaLor.Item
{
    public class PopLayoutHolder : MonoBehaviour
    {
        PopLayout _layout;

        internal void SetPopLayout(PopLayout layout)
        {
            this._layout = layout;
        }

        public PopLayout GetPopLayout()
        {
            return this._layout;
        }
    }
}
