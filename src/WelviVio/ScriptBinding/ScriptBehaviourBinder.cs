/*
 * Forwards Unity lifecycle and pooling callbacks to a proxy built by the static proxyCreator. It
 * also serializes a script name, a script asset and bind items for that proxy to use. Because of
 * ExecuteInEditMode, these callbacks also run in the editor.
 */
using UnityEngine;
using System.Collections.Generic;
using CalvaLor;

namespace WelviVio.ScriptBinding
{
    [ExecuteInEditMode]
    public class ScriptBehaviourBinder : MonoBehaviour, IPoolable
    {
        public delegate IScriptBehaviourProxy ProxyCreator(ScriptBehaviourBinder binder);
        /// <summary>
        /// proxyCreator must be assigned before any binder's Awake, including in edit mode. The
        /// first proxy access invokes it, and invoking a null delegate throws.
        /// </summary>
        public static ProxyCreator proxyCreator;
        
        
        private IScriptBehaviourProxy _proxy;
        public IScriptBehaviourProxy proxy
        {
            get
            {
                if (_proxy == null)
                {
                    // The proxy is created once, on first use, and reused for the rest of the
                    // binder's lifetime.
                    _proxy = proxyCreator(this);
                }
                return _proxy;
            }
        }
        
        public int ReleaseFrame { get { return 0; } }

        [SerializeField]
        public string scriptName;

        [SerializeField]
        public Object scriptAssets;

        [SerializeField]
        public List<ScriptBindItem> bindItems;
        

        protected void Awake()
        {
            proxy.Awake();
        }

        protected void Start()
        {
            proxy.Start();
        }

        protected void OnEnable()
        {
            proxy.OnEnable();
        }

        protected void OnDisable()
        {
            proxy.OnDisable();
        }

        public void OnPooledAlloc(Component spawner)
        {
            proxy.OnPooledAlloc(spawner);
        }

        public void OnPooledGet()
        {
            proxy.OnPooledGet();
        }

        public void OnPooledRelease()
        {
            proxy.OnPooledRelease();
        }

        protected void OnDestroy()
        {
            proxy.OnDestroy();
        }
    }
}
