namespace CalvaLor
{
    /// <summary>
    /// A server address. An empty ip or a port of 0 means no address; ip is never null.
    /// apnType is the network type the address was cached on, -1 when none.
    /// </summary>
    public class IpPort
    {
        public string ip = string.Empty;
        public int port;
        public int apnType = -1;
    }
}
