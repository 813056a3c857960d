/*
 * Boots the game from one scene object: Awake logs device, memory and storage details and empties
 * the UIList and PopList children, then Start calls Initialize. Initialize keeps the object across
 * scene loads, seeds saved preferences, counts the launch and adds a QQGameSystem component. Each
 * frame, Update shows one exit confirmation while Escape is held and warns about slow frames; the
 * game quits only through Confirm_Quit, the dialog's callback.
 */
using UnityEngine;
using CalvaLor;
using CalvaLor.Item;
using I2.Loc;
using BaaBaaPlane.GameSystem;

namespace BaaBaaPlane.App
{
    public class Application : TKApplication
    {
        QQGameSystem instance_QQGameSystem;

        /// <summary>
        /// Tag set on the exit dialog, so Update can look up an open one by this id and skip
        /// opening another.
        /// </summary>
        string IDFlag_exitDialog = "ExitDialog@Application";
        public Application()
        {

        }

        protected override void Awake()
        {
            base.Awake();

            Diagnostic.Log("********************Application Awake********************");

            Time.timeScale = 1f;
            Diagnostic.Log("设备名: " + SystemInfo.deviceName);
            Diagnostic.Log("设备类型: " + SystemInfo.deviceModel);
            Diagnostic.Log("CPU核数: " + SystemInfo.processorCount);
            Diagnostic.Log("CPU名称: " + SystemInfo.processorType);
            Diagnostic.Log("CPU频率: " + SystemInfo.processorFrequency);
            Diagnostic.Log("内存容量: " + SystemInfo.systemMemorySize);
            Diagnostic.Log("显存容量: " + SystemInfo.graphicsMemorySize);
            Diagnostic.Log("显卡名称: " + SystemInfo.graphicsDeviceName);
            Diagnostic.Log("操作系统: " + SystemInfo.operatingSystem);
            Diagnostic.Log("是否支持后期处理效果: " + (SystemInfo.supportsImageEffects ? "true" : "false"));
            Diagnostic.Log("支持最大贴图尺寸: " + SystemInfo.maxTextureSize);
            Diagnostic.Log("数据目录: " + UnityEngine.Application.persistentDataPath);
            // Byte counts are divided by 1024 twice with long integer division, so the figure
            // rounds down; for example, 5,368,709,999 bytes logs as 5120MB.
            Diagnostic.Log("可用存储空间: " + Native.GetAvailableSize(UnityEngine.Application.persistentDataPath) / 1024L / 1024L + "MB");
            Diagnostic.Log("总共存储空间: " + Native.GetTotalSize(UnityEngine.Application.persistentDataPath) / 1024L / 1024L + "MB");

            
            // The placeholder children are removed only when this component is enabled.
            if (enabled)
            {

                GameUtil.DestroyChildren(transform.Find("UIList"));
                GameUtil.DestroyChildren(transform.Find("PopList"));
            }
            


        }

        protected override void Start()
        {
            base.Start();
            Initialize();
        }

        protected override void OnDestroy()
        {
            base.OnDestroy();

            Diagnostic.Shutdown();
        }

        private void Update()
        {
            // 监听Back键
            if (Input.GetKey("escape"))
            {
                // GetKey stays true on every frame the key is held, so this lookup is what keeps
                // it to a single dialog instead of one per frame.
                PopLayout popLayout = SystemManager.getInstance().PopManager.FindFirstPopLayoutByID(IDFlag_exitDialog);
                if (popLayout == null)
                {
                    Dialog dialog = DefaultDialogUtils.ShowTxtDialog(ScriptLocalization.Confirm_Exit_Game, true, Confirm_Quit);
                    dialog.id = IDFlag_exitDialog;
                }
            }

            // 检测卡顿
            if (Time.deltaTime > 0.1f)
            {
                // Frames longer than 0.1 s, which is below 10 frames per second, are logged; a
                // 0.25 s frame logs "frame time too long: 0.25".
                Diagnostic.Warn("frame time too long: " + Time.deltaTime);
            }
        }

        private void OnApplicationPause(bool paused)
        {
            Diagnostic.Log("OnApplicationPause: " + paused);
        }

        private void OnApplicationFocus(bool focus)
        {
            Diagnostic.Log("OnApplicationFocus: " + focus);
        }

        public void Confirm_Quit()
        {
            UnityEngine.Application.Quit();
        }

        /// <summary>
        /// 初始化
        /// </summary>
        void Initialize()
        {
            // Keeps this object, and the QQGameSystem component added to it below, alive when a
            // new scene loads.
            Object.DontDestroyOnLoad(gameObject);

            // Missing preference keys get their defaults here, before the launch count is raised
            // and QQGameSystem is added.
            UserDefaults.CheckUserDefaults();
            UserDataMgr.Instance.AddCurLaunchCount();

            Input.multiTouchEnabled = true;

            instance_QQGameSystem = gameObject.AddComponent(typeof(QQGameSystem)) as QQGameSystem;
        }
    }
}
