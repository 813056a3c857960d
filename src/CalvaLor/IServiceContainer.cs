using System;

namespace CalvaLor
{
    /// <summary>
    /// Holds one service per type key, as BaseStage does for its own services.
    /// </summary>
    public interface IServiceContainer
    {
        void AddService(Type type, IService service);

        void AddService<T>(T service) where T : IService;

        IService GetService(Type type);

        T GetService<T>() where T : class, IService;
    }
}
