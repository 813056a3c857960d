using System;

namespace CalvaLor
{
    public static class TimeUtil
    {
        static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Unspecified);

        /// <summary>
        /// The device's local clock as milliseconds since 1970-01-01 00:00 local time; never 0.
        /// </summary>
        public static long GetLocationTimeStamp()
        {
            return (long)(DateTime.Now - Epoch).TotalMilliseconds;
        }
    }
}
