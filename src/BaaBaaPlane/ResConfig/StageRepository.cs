/*
 * Stage descriptors, each pairing a scene id with the scene name that callers pass to
 * SystemManager.showStage (QQGameSystem does this for the logo stage).
 */
using CalvaLor;

namespace BaaBaaPlane.ResConfig
{
    /// <summary>
    /// The game's stages by scene.
    /// </summary>
    public static class StageRepository
    {
        public static readonly StageDescriptor LogoStage = new StageDescriptor { SceneId = 0, SceneName = "LogoStage" };
        public static readonly StageDescriptor MainStage = new StageDescriptor { SceneId = 1, SceneName = "MainStage" };
        public static readonly StageDescriptor GameStage = new StageDescriptor { SceneId = 2, SceneName = "GameStage" };
    }
}
