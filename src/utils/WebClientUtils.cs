/*
 * Extends WebClient so every request gets one millisecond timeout, 2800 by default, for both the
 * response and stream reads and writes.
 */
using System;
using System.Net;

namespace JalvoFen.ixrabex.ztb.utils
{
    class WebClientUtils: WebClient
    {
        private int _timeOut = 2800;

        public int Timeout
        {
            get
            {
                return _timeOut;
            }
            set
            {
                if (value <= 0) _timeOut = 10;
                _timeOut = value;
            }
        }

        protected override WebRequest GetWebRequest(Uri address)
        {
            // The cast limits this client to HTTP and HTTPS addresses; other schemes throw
            // InvalidCastException.
            HttpWebRequest request = (HttpWebRequest)base.GetWebRequest(address);

            request.Timeout = this.Timeout;

            request.ReadWriteTimeout = this.Timeout;

            return request;
        }
    }
}
