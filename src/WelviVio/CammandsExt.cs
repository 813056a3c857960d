/*
 * Looks up a provider's command method by name and wraps it as a Cammand delegate bound to that
 * provider instance.
 */
using System;
using System.Linq.Expressions;
using System.Reflection;
using UnityEngine;

namespace WelviVio
{
    public static class CammandsExt
    {
        /// <summary>
        /// 获取CmdProvider中的方法
        /// </summary>
        /// <param name="cmdProvider"></param>
        /// <param name="cmd"></param>
        /// <returns></returns>
        public static Cammand GetCammand(this ICammandProvider cmdProvider, string cmd)
        {
            Cammand result = null;
            MethodInfo[] temMethods = ReflectionCache.Get(cmdProvider.GetType()).CmdMembers;
            for (int i = 0; i < temMethods.Length; i++)
            {
                // Takes the first cached command method whose CmdAttribute name matches; if none
                // does, null is returned. CreateDelegate throws if the method's signature does not
                // fit Cammand.
                if (temMethods[i].GetAttribute<CmdAttribute>().CmdName == cmd)
                {
                    result = (Cammand)Delegate.CreateDelegate(typeof(Cammand), cmdProvider, temMethods[i]);
                    break;
                }
            }

            return result;
        }
    }
}
