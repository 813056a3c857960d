/*
 * MonoBehaviour base with overridable lifecycle hooks. On destroy it releases every object in its
 * auto-release list, so overrides of OnDestroy must call the base.
 */
using UnityEngine;
using System.Collections.Generic;

namespace CalvaLor
{
    public class TKBehaviour : MonoBehaviour, IReleaseList
    {

        protected virtual void Awake()
        {

        }

        protected virtual void Start()
        {

        }


        protected virtual void OnEnable()
        {

        }

        protected virtual void OnDisable()
        {

        }

        protected virtual void OnDestroy()
        {
            this.DisposeReleaseList();
        }
        public List<IRefCounter> AutoReleaseList { get; set; }
    }
}
