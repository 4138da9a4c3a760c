/*
 * Answers HTTP requests on a background thread, one at a time, from a map of paths to bodies.
 * Dispose closes the listener, which makes the blocked GetContext throw and ends the loop, then
 * waits up to 5 seconds for the thread.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;

namespace ManuUpdate.Tests
{
    /// <summary>
    /// The update server of the tests, on the address that App.config names: GET and HEAD of the
    /// files it is given, 404 for any other path.
    /// </summary>
    sealed class TestHttpServer : IDisposable
    {
        /// <summary>
        /// HttpListener prefixes must end with "/".
        /// </summary>
        public const string ROOT = "http://127.0.0.1:18123/";

        private readonly HttpListener listener = new HttpListener();
        /// <summary>
        /// Keys are absolute URL paths such as "/a.pdf"; the caller's dictionary is kept by
        /// reference, not copied.
        /// </summary>
        private readonly Dictionary<string, byte[]> files;
        private readonly Thread thread;

        public TestHttpServer(Dictionary<string, byte[]> files)
        {
            this.files = files;
            listener.Prefixes.Add(ROOT);
            listener.Start();
            // Background, so a thread still blocked in GetContext cannot keep the test process
            // alive.
            thread = new Thread(serve) { IsBackground = true };
            thread.Start();
        }

        private void serve()
        {
            try
            {
                while (true)
                {
                    HttpListenerContext context = listener.GetContext();
                    byte[] body;
                    // AbsolutePath leaves out any query string, so "/a.pdf?x=1" finds "/a.pdf".
                    if (files.TryGetValue(context.Request.Url.AbsolutePath, out body))
                    {
                        // HEAD gets the same Content-Length as GET but no body.
                        context.Response.ContentLength64 = body.Length;
                        if (context.Request.HttpMethod != "HEAD")
                        {
                            context.Response.OutputStream.Write(body, 0, body.Length);
                        }
                    }
                    else
                    {
                        context.Response.StatusCode = 404;
                    }
                    // Close sends the response and ends the request, with an empty body for a 404.
                    context.Response.Close();
                }
            }
            catch (Exception)
            {
                // The listener has been stopped.
            }
        }

        public void Dispose()
        {
            listener.Close();
            thread.Join(5000);
        }
    }
}
