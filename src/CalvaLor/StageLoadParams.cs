/*
 * A plain holder for a stage load request: the stage type to create, whether a scene must also be
 * loaded, and that scene's name, stored as given.
 */
using System;
using UnityEngine;

namespace CalvaLor
{
public class StageLoadParams
{
    public Type StageType;//哪个舞台
    public bool BNeedSceneLoad;
    public string SceneName;    

    public StageLoadParams(Type stage,bool bneedSceneLoad,string sceneName)
    {
        StageType = stage;
        BNeedSceneLoad = bneedSceneLoad;
        SceneName = sceneName;
    }

}
}
