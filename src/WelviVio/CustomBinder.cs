/*
 * Binding component whose Init sets up nothing, so it has no action or filter of its own.
 */
using System.Linq.Expressions;
using UnityEngine;
using UnityEngine.UI;

namespace WelviVio
{
    /// <summary>
    /// 自定义的binder
    /// </summary>
    [AddComponentMenu("FennoDor/Databinding/CustomBinder")]
    public class CustomBinder : BindingBase
    {
        public override void Init()
        {
        }
    }
}
