/*
 * Stores a tooltip's text and anchor in serialized fields and exposes both through the
 * ITipsContent properties, which read and write those same fields directly.
 */
using UnityEngine;
using UnityEngine.UI.Extensions;
namespace CalvaLor
{
    public class CommonTipsContent : MonoBehaviour, ITipsContent
    {
        public TipsAnchor tipsAnchor;
        
        public string TipsContent = string.Empty;
        
        public string TipsText
        {
            get { return TipsContent; }
            set { TipsContent = value;}
        }

        public TipsAnchor Anchor
        {
            get { return tipsAnchor; }
            set { tipsAnchor = value; }
        }
    }
}
