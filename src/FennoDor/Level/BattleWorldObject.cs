/*
 * Publishes the last awakened instance statically, with inspector-set root and plane objects;
 * Instance is null before any Awake.
 */
using UnityEngine;

namespace FennoDor.Level
{
    public class BattleWorldObject : MonoBehaviour
    {
        public static BattleWorldObject Instance;

        public GameObject WorldRoot;
        public GameObject WorldPlane;

        protected void Awake()
        {
            Instance = this;
        }
    }
}
