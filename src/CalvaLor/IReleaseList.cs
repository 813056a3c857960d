using System.Collections.Generic;

namespace CalvaLor
{
    /// <summary>
    /// An owner of reference-counted objects, released together by ExtendReleaseList.DisposeReleaseList.
    /// </summary>
    public interface IReleaseList
    {
        List<IRefCounter> AutoReleaseList { get; set; }
    }
}
