/*
 * Empty base class for plain, non-Unity objects such as TKRegistObject.
 */
namespace CalvaLor
{
    public class TKObject
    {
    }
}
