using System.Collections.Generic;
using UnityEngine;

namespace WelviVio
{
    /// <summary>
    /// A list of objects set up in the view, reached by index or by name.
    /// </summary>
    public class GameObjectList : MonoBehaviour
    {
        public List<GameObject> GameObjectLst = new List<GameObject>();

        /// <summary>
        /// The first listed object of that name, or null.
        /// </summary>
        public GameObject Find(string name)
        {
            for (int i = 0; i < GameObjectLst.Count; i++)
            {
                if (GameObjectLst[i] != null && GameObjectLst[i].name == name)
                {
                    return GameObjectLst[i];
                }
            }
            return null;
        }
    }
}
