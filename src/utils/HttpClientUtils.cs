/*
 * Both public methods wrap their request in a delegate and hand it to send, which owns the retry
 * loop. A new client is created and disposed on every try, so the UTF-8 encoding and the headers
 * are applied afresh each time.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Text;

namespace JalvoFen.ixrabex.ztb.utils
{
    /// <summary>
    /// GET and form POST over WebClientUtils (its own timeout), tried up to times times; the body
    /// comes back as text, or SysUtils.Err_TimeOut when every try fails.
    /// </summary>
    class HttpClientUtils
    {
        /// <summary>
        /// With times zero or less the loop never runs, and the sentinel comes back without any
        /// request being made.
        /// </summary>
        private static String send(Func<WebClientUtils, String> request, Dictionary<String, String> headers, int times)
        {
            for (int i = 0; i < times; i++)
            {
                try
                {
                    using (WebClientUtils wc = new WebClientUtils())
                    {
                        wc.Encoding = Encoding.UTF8;
                        if (headers != null)
                        {
                            foreach (KeyValuePair<String, String> header in headers)
                            {
                                wc.Headers.Add(header.Key, header.Value);
                            }
                        }
                        // Returning inside the using disposes the client before the body reaches
                        // the caller. An exception from any step, adding a header included, is
                        // swallowed and the next try starts.
                        return request(wc);
                    }
                }
                catch (Exception)
                {
                }
            }
            return SysUtils.Err_TimeOut;
        }

        public static String doGetData(String url, Dictionary<String, String> headers, int times)
        {
            return send(wc => wc.DownloadString(url), headers, times);
        }

        public static String doPostData(String url, Dictionary<String, String> param, Dictionary<String, String> headers, int times)
        {
            NameValueCollection form = new NameValueCollection();
            // param must not be null: this loop runs before send, so an exception here is not
            // caught or retried.
            foreach (KeyValuePair<String, String> item in param)
            {
                form.Add(item.Key, item.Value);
            }
            // UploadValues gives raw bytes, which are decoded as UTF-8 whatever charset the server
            // names.
            return send(wc => Encoding.UTF8.GetString(wc.UploadValues(url, "POST", form)), headers, times);
        }
    }
}
