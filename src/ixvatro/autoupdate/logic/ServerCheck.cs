using System;
using System.Text;
using System.Net.NetworkInformation;

namespace ixvatro.autoupdate.logic
{
    public static class ServerCheck
    {
        /// <summary>
        /// 使用Ping类
        /// </summary>
        /// <param name="serverIP"></param>
        /// <returns></returns>
        public static bool Ping(string serverIP)
        {
            bool available = false;
            try
            {
                using (Ping pingSender = new Ping())
                {
                    PingOptions options = new PingOptions();

                    // Use the default Ttl value which is 128,
                    // but change the fragmentation behavior.
                    options.DontFragment = true;

                    // Create a buffer of 32 bytes of data to be transmitted.
                    string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
                    byte[] buffer = Encoding.ASCII.GetBytes(data);
                    int timeout = 1000;
                    // Timeout is in milliseconds, so the wait is one second.
                    PingReply reply = pingSender.Send(serverIP, timeout, buffer, options);
                    if (reply.Status == IPStatus.Success)
                    {
                        available = true;
                    }
                }
            }
            catch (Exception)
            {
            }
            return available;
        }
    }
}
