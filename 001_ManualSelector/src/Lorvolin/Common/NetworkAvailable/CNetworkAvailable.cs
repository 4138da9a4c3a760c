/*
 * Tests whether an HTTP server can be reached with one HEAD request that waits at most ten
 * seconds. Any HTTP answer counts as reachable, including an error status; only failures with no
 * response, such as a refused connection, a timeout or a malformed URL, return false and are
 * logged.
 */
using System;
using System.Net;
using Lorvolin.Common.DebugLog;

namespace Lorvolin.Common.NetworkAvailable
{
    class CNetworkAvailable
    {
        private const int TIMEOUT_MS = 10000;

        private CDebugLog cDebLog = new CDebugLog();

        /// <summary>
        /// Check that the server at url answers over HTTP. An error status is an answer too.
        /// </summary>
        public bool IsInternetConnectedCheckByHttp(string url)
        {
            try
            {
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(url);
                request.Method = "HEAD";
                request.Timeout = TIMEOUT_MS;
                using (request.GetResponse())
                {
                }
            }
            catch (WebException e)
            {
                // A WebException that carries a Response means the server answered with an error
                // status such as 404; no Response means there was no answer at all.
                if (e.Response == null)
                {
                    cDebLog.OutWithTag(this, 10, "No answer from {0}.\n\tException = {1}", url, e.Message);
                    return false;
                }
                // The error response still holds a connection and is closed before the method
                // returns true.
                e.Response.Close();
            }
            catch (Exception e)
            {
                cDebLog.OutWithTag(this, 10, "No answer from {0}.\n\tException = {1}", url, e.Message);
                return false;
            }
            return true;
        }
    }
}
