/*
 * The game's code is loaded at startup. A coroutine first waits for an added AssetChecker to
 * report completion. It then checks that the file at GameEnvironment.AssemblyPath exists and reads
 * its bytes through an AssetBundleLoader. The bytes are loaded as an assembly and searched for a
 * type named Application. AssemblyLoadedCb receives that type on success, or null with
 * AssemblyError set when the file is missing, reading fails or the type is absent; it is invoked
 * only if it is assigned at that moment.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Linq;
using UnityEngine;
using WelviVio;

namespace WelviVio
{
    public class AssemblyLoader : MonoBehaviour
    {
        /// <summary>
        /// Receives the found entry type, or null on any failure; AssemblyError then holds the
        /// reason.
        /// </summary>
        public Action<Type> AssemblyLoadedCb;

        public Type GameType { get; set; }

        public string AssemblyError { get; set; }

        public IEnumerator Start()
        {
            /// await check asset completed.
            yield return StartCoroutine(WaitAssetCheck());

            /// check assembly file exist
            string assemPath = string.Empty;
            if (CheckAssemblyStoragePath(out assemPath))
            {
                assemPath = "file://" + assemPath;
            }
            else
            {
                AssemblyError = "Assembly file not exist";
                if (AssemblyLoadedCb != null)
                {
                    AssemblyLoadedCb(null);
                }
                yield break;
            }

            //load
            AssetBundleLoader abloader = this.gameObject.AddComponent<AssetBundleLoader>();
            AssetBundleLoadState abLoadState = abloader.LoadAssetBundleAsync(assemPath);
            abLoadState.OnLoadedCB = OnLoadAssemblyData;
        }

        void OnLoadAssemblyData(byte[] assemblyData, string error)
        {
            if (string.IsNullOrEmpty(error))
            {
                this.LoadAssembly(assemblyData);
            }
            else
            {
                AssemblyError = error;
                if (AssemblyLoadedCb != null)
                {
                    AssemblyLoadedCb(null);
                }
            }
        }

        public bool LoadAssembly(byte[] assemblyData)
        {
            Assembly asm = Assembly.Load(assemblyData);
            if (asm != null)
            {
                Type appType = null;
                Type[] types = asm.GetTypes();
                // Matching uses the simple name only, so the first type named Application in any
                // namespace is chosen.
                appType = types.FirstOrDefault(t => t.Name == "Application");
                if (appType != null)
                {
                    this.GameType = appType;
                    if (AssemblyLoadedCb != null)
                    {
                        AssemblyLoadedCb(this.GameType);
                    }
                }
                else
                {
                    AssemblyError = " can not find start game script... ";
                    if (AssemblyLoadedCb != null)
                    {
                        AssemblyLoadedCb(null);
                    }
                    Debug.LogError(" can not find start game script... ");
                }
                // True means only that the assembly loaded; a missing Application type is reported
                // through AssemblyError and a null callback instead.
                return true;
            }
            else
            {
                AssemblyError = " load game  assembly failed...";
                if (AssemblyLoadedCb != null)
                {
                    AssemblyLoadedCb(null);
                }
                Debug.LogError(" load game  assembly failed...");
            }
            return false;
        }

        IEnumerator WaitAssetCheck()
        {
            AssetChecker ac = this.gameObject.AddComponent<AssetChecker>();
            // Polls once per frame until the newly added checker reports Complete.
            while (!ac.Complete)
            {
                yield return null;
                Debug.LogError(" wait for asset check complete... ");
            }
        }

        /// <summary>
        /// 检查程序dll资源是否已经下载
        /// </summary>
        /// <returns></returns>
        public bool CheckAssemblyStoragePath(out string filePath)
        {
            filePath = GameEnvironment.AssemblyPath;
            return File.Exists(filePath);
        }

        public string GetRelativePath()
        {
            if (Application.isEditor)
                return "file://" + Application.streamingAssetsPath.Replace("\\", "/");
            else if (Application.isMobilePlatform || Application.isConsolePlatform)
                return Application.streamingAssetsPath;
            else // For standalone player.
                return "file://" + Application.streamingAssetsPath;
        }
    }
}
