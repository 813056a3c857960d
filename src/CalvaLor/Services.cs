/*
 * Static registry that maps a Type key to one service instance. Services register under a type,
 * and callers fetch them by that type, getting null when nothing is registered.
 */
using System;
using System.Collections.Generic;

namespace CalvaLor
{
	public static class Services
    {
        private static Dictionary<Type, IService> services = new Dictionary<Type, IService>();
        
        public static void AddService(Type type, IService service)
        {
            // Dictionary.Add throws if the type is already registered, so each type can be added
            // only once.
            services.Add(type, service);
        }
        
        public static void AddService<T>(T service) where T:IService
        {
            // The key is the compile-time type T, so AddService(this) registers under the caller's
            // own class, not under an interface it implements.
            services.Add(typeof(T), service);
        }
        
        public static IService GetService(Type type)
        {
            IService service = null;
            if (services.TryGetValue(type, out service))
            {
                return service;
            }
            return null;
        }
        
        public static T GetService<T>() where T:class,IService
        {
            IService service = null;
            if (services.TryGetValue(typeof(T), out service))
            {
                // Also returns null when the stored service is not a T.
                return service as T;
            }
            return null;
        }
		
		/// <summary>
		/// 释放AssetService占有的内存资源，不包含shader
		/// </summary>
		public static void UnloadAllAssetService()
		{
			// The service is fetched through the IAssetService key, then cast to the concrete
			// AssetService to reach UnloadAll.
			AssetService ass = Services.GetService<IAssetService>() as AssetService;
			ass.UnloadAll();
		}
    }
}
