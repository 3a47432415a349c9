/*
 * WebClient subclass whose requests use a timeout in seconds for both waiting on the response and
 * reading or writing the stream; a zero or negative value falls back to 10 seconds.
 */
using System;
using System.Net;

namespace ixvatro.autoupdate.logic
{
    /// <summary>
    /// 带超时设置的WebClient，默认超时10秒
    /// </summary>
    public class MyWebClient : WebClient
    {
        private int _timeOut = 10;           

        //超时时长，单位：秒，默认为10秒
        public int Timeout
        {
            get
            {
                return _timeOut;
            }

            set
            {
                if (value <= 0)
                {
                    _timeOut = 10;
                }
                else
                {
                    _timeOut = value;
                }
            }
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);
            // Seconds are turned into milliseconds, so 10 becomes 10000; the address must be HTTP
            // or HTTPS, or the cast above throws.
            request.Timeout = 1000 * Timeout;
            request.ReadWriteTimeout = 1000 * Timeout;
            return request;
        }
    }
}
