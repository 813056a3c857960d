using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// Holds, for the scripts of a pop-up view, the command provider PopLayout sets when the view
    /// loads.
    /// </summary>
    public class TKCommandBridge : MonoBehaviour
    {
        public ICammandProvider CommandProvider { get; set; }
    }
}
