using System;
using System.Collections.Generic;
using UnityEngine;
using CalvaLor.Extensions.GameDebug;

namespace CalvaLor
{
    public abstract class SpecialScreenAdapter : MonoBehaviour
    {
        public const string node_screen_masks = "screen_masks";

        public enum SpecialScreenType
        {
            Unknow,
            Normal,
            iPhone_X
        }

        public struct SafeArea
        {
            public float left;
            public float right;

            public SafeArea(int left, int right)
            {
                this.left = left;
                this.right = right;
            }
        }


        private static Dictionary<SpecialScreenType, SafeArea> config = new Dictionary<SpecialScreenType, SafeArea>();

        private static SpecialScreenType _screenType = SpecialScreenType.Unknow;

        static SpecialScreenAdapter()
        {
            initScreenConfig();
#if UNITY_EDITOR || DEBUG_MODE
            DebugCanvas.addOpenHandler((c) =>
            {
                c.AddDebugToggle("适配/iPhone X", GetScreenType() == SpecialScreenType.iPhone_X, (opened) =>
                {
                    SetScreenTypeByDebugCanvas(c, opened ? SpecialScreenType.iPhone_X : SpecialScreenType.Normal);
                });
            });
#endif
        }


        private static void initConfig(SpecialScreenType type, SafeArea area)
        {
            config.Add(type, area);
        }

        private static void initScreenConfig()
        {
            //目前先iPhone x，刘海平时为竖屏
            initConfig(SpecialScreenType.iPhone_X, new SafeArea(61, 61));
        }

        public static SpecialScreenType GetScreenType()
        {
            if (_screenType == SpecialScreenType.Unknow)
            {
                _screenType = GetScreenTypeFromSystem();
            }
            return _screenType;
        }

        public static SafeArea GetScreenSafeArea()
        {
            SafeArea area;
            config.TryGetValue(_screenType, out area);
            return area;
        }

        private static SpecialScreenType GetScreenTypeFromSystem()
        {
            if (SystemInfo.deviceModel.Contains("iPhone10,3") || SystemInfo.deviceModel.Contains("iPhone10,6"))
            {
                return SpecialScreenType.iPhone_X;
            }
            return SpecialScreenType.Normal;
        }


#if UNITY_EDITOR || DEBUG_MODE
        private static void SetScreenTypeByDebugCanvas(DebugCanvas canvas, SpecialScreenType type)
        {
            var screenMasks = canvas.transform.Find(node_screen_masks);
            if (screenMasks)
            {
                for (int i = 0; i < screenMasks.childCount; i++)
                {
                    var mask = screenMasks.GetChild(i);
                    mask.gameObject.SetActive(mask.gameObject.name == type.ToString());
                }
            }
            SetScreenType(type);
        }
#endif

        public static void SetScreenType(SpecialScreenType type)
        {
            if (type == _screenType)
            {
                return;
            }
            _screenType = type;
            var safeArea = GetScreenSafeArea();
            var adapters = UnityEngine.Object.FindObjectsOfType<SpecialScreenAdapter>();
            foreach (var adapter in adapters)
            {
                adapter.ProcessSpecialScreen(type, safeArea);
            }
        }

        protected void Awake()
        {
            AdaptScreen();
        }

        //强制进行适配，比如内部有屏幕尺寸改变可以调用
        public void AdaptScreen()
        {
            ProcessSpecialScreen(GetScreenType());
        }

        public abstract void ProcessSpecialScreen(SpecialScreenType screenType, SafeArea safeArea);

        private void ProcessSpecialScreen(SpecialScreenType screenType)
        {
            SafeArea safeArea = new SafeArea();
            config.TryGetValue(screenType, out safeArea);
            ProcessSpecialScreen(screenType, safeArea);
        }
    }
}
