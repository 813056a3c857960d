/*
 * Registers itself as the ISceneLoad service while binding, loads scenes by name through the asset
 * service, and raises SceneLoadEndHandler with null event data from Unity's OnLevelWasLoaded
 * message. Loading reports the asset service's flag and is false before binding.
 */
using UnityEngine;
using System.Collections;
using CalvaLor;
using System;

namespace CalvaLor
{
public class SceneLoader : ServiceBehaviour ,ISceneLoad
{
    private IAssetService _AssetService;
    private EventHandler _SceneLoadHandler;

    public event EventHandler SceneLoadEndHandler
    {
        add
        {
            if (_SceneLoadHandler != null)
                _SceneLoadHandler += value;
            else
                _SceneLoadHandler = value;
        }
        remove
        {
            _SceneLoadHandler -= value;
        }
    }

    public bool Loading
    {
        get
        {
            return _AssetService != null ? _AssetService.Loading : false;
        }
        
    }

    protected override IEnumerator BindService()
    {
        _AssetService = Services.GetService<IAssetService>();
        Services.AddService<ISceneLoad>(this);
        yield break;
    }

    // 标准接口，直接加载场景（通过Asset Service）
    public void LoadScene(string scene)
    {
        // BindService must have run first to set the asset service; for example "town" becomes
        // loadLevel("scene/town", "town").
        _AssetService.loadLevel("scene/" + scene, scene);
    }

    void Update()
    {
    }

    /// <summary>
    /// Unity sends this for every level load, not only those started by LoadScene, so the event
    /// fires for all of them.
    /// </summary>
    void OnLevelWasLoaded(int lvlId)
    {
        // 此时出发加载完毕事件
        if (_SceneLoadHandler != null)
            _SceneLoadHandler(this, null);
    }
}
}
