/*
 * A TKObject that adds itself to the ObjectRegistor registry from its constructor when its runtime
 * type has ObjectRegistAttribute and the registry exists.
 */
using WelviVio;

namespace CalvaLor
{
    /// <summary>
    /// 带自动注册功能的TKObject基类
    /// </summary>
    public class TKRegistObject : TKObject
    {
        public TKRegistObject()
        {
            if (this.GetType().HasAttribute<ObjectRegistAttribute>() && WelviVio.ObjectRegistor.CmdObjsResistor != null)
            {
                WelviVio.ObjectRegistor.CmdObjsResistor.AddInstance(this);
            }
        }
    }
}
