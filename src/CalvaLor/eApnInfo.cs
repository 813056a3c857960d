/*
 * Indexes an APN record's fields: ID is zero and name is one.
 */
using Communication;

namespace CalvaLor
{
    enum eApnInfo : int
    {
        APN_ID, /* 记录ID */
        APN_NAME /* APN网络名称 */
    }
}
