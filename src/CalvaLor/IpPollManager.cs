using System;
using System.Collections.Generic;
using UnityEngine;

namespace CalvaLor
{
    /// <summary>
    /// Where the network client connects. The environment variable GAME_SERVER lists "host:port"
    /// entries separated by commas: the first is the host address, the others form the poll list
    /// that is walked in turn when the host cannot be reached. Unset, there is no address and every
    /// connect fails. The address that last worked is cached with the network type it worked on and
    /// is offered once after each save.
    /// </summary>
    public class IpPollManager
    {
        const string ServerVariable = "GAME_SERVER";

        private static IpPollManager _instance;
        public static IpPollManager Instance
        {
            get
            {
                if (_instance == null)
                    _instance = new IpPollManager();
                return _instance;
            }
        }

        public List<IpPort> vecPollIpPortList = new List<IpPort>();
        private string hostUrl = string.Empty;
        private int hostPort = 0;
        private int pollIndex = -1;
        // The address handed out last, which is the one a successful connection went to.
        private string curIp = string.Empty;
        private int curPort = 0;
        private IpPort cacheIpPort = null;
        private bool cacheOffered = false;

        public IpPollManager()
        {
            string setting = Environment.GetEnvironmentVariable(ServerVariable);
            if (string.IsNullOrEmpty(setting))
                return;
            bool first = true;
            foreach (string entry in setting.Split(','))
            {
                string text = entry.Trim();
                if (text.Length == 0)
                    continue;
                int colon = text.LastIndexOf(':');
                int port;
                if (colon <= 0 || !int.TryParse(text.Substring(colon + 1), out port) || port <= 0 || port > 65535)
                {
                    Diagnostic.Warn("IpPollManager ignores " + ServerVariable + " entry \"" + text + "\", not host:port");
                    continue;
                }
                string ip = text.Substring(0, colon);
                if (first)
                {
                    hostUrl = ip;
                    hostPort = port;
                    first = false;
                }
                else
                {
                    IpPort ipPort = new IpPort();
                    ipPort.ip = ip;
                    ipPort.port = port;
                    vecPollIpPortList.Add(ipPort);
                }
            }
        }

        static int CurrentApnType()
        {
            return (int)Application.internetReachability;
        }

        /// <summary>
        /// The cached address if it was saved on the current network type and has not been offered
        /// since it was saved; otherwise an empty IpPort.
        /// </summary>
        public IpPort GetCacheMatchIpPort()
        {
            if (cacheIpPort == null || cacheOffered || cacheIpPort.apnType != CurrentApnType())
                return new IpPort();
            cacheOffered = true;
            curIp = cacheIpPort.ip;
            curPort = cacheIpPort.port;
            IpPort result = new IpPort();
            result.ip = cacheIpPort.ip;
            result.port = cacheIpPort.port;
            result.apnType = cacheIpPort.apnType;
            return result;
        }

        public string GetHostUrl()
        {
            curIp = hostUrl;
            return hostUrl;
        }

        public int GetHostPort()
        {
            curPort = hostPort;
            return hostPort;
        }

        /// <summary>
        /// The poll list entry after the last one handed out, from the start again after the last
        /// entry; an empty IpPort when the list is empty.
        /// </summary>
        public IpPort GetNextIpPort()
        {
            if (vecPollIpPortList.Count == 0)
                return new IpPort();
            pollIndex = (pollIndex + 1) % vecPollIpPortList.Count;
            IpPort next = vecPollIpPortList[pollIndex];
            curIp = next.ip;
            curPort = next.port;
            return next;
        }

        public string GetConnSuccessIp()
        {
            return curIp;
        }

        public int GetConnSuccessPort()
        {
            return curPort;
        }

        /// <summary>
        /// Caches the address on the current network type; the next GetCacheMatchIpPort offers it.
        /// </summary>
        public void SaveIpPortToCache(IpPort ipPort)
        {
            if (string.IsNullOrEmpty(ipPort.ip) || ipPort.port == 0)
                return;
            cacheIpPort = new IpPort();
            cacheIpPort.ip = ipPort.ip;
            cacheIpPort.port = ipPort.port;
            cacheIpPort.apnType = CurrentApnType();
            cacheOffered = false;
        }

        /// <summary>
        /// Marks a poll entry as working: a later poll goes on from the entry after it.
        /// </summary>
        public void SetIpPortConnectSuccess(string ip, int port)
        {
            int index = vecPollIpPortList.FindIndex(p => p.ip == ip && p.port == port);
            if (index >= 0)
                pollIndex = index;
        }
    }
}
