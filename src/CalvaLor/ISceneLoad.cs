using System;

namespace CalvaLor
{
    /// <summary>
    /// Loads a scene by name; Loading stays true until it is in.
    /// </summary>
    public interface ISceneLoad : IService
    {
        event EventHandler SceneLoadEndHandler;

        bool Loading { get; }

        void LoadScene(string scene);
    }
}
