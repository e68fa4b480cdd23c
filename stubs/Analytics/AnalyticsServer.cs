// Stand-in for the game's analytics server: a small HTTP listener on this machine (127.0.0.1, port
// ANALYTICS_PORT or 8095) that accepts the events the game posts, prints them and keeps them.
// Not the maker's code.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Threading.Tasks;

namespace UnityEngine.Analytics
{
    public static class AnalyticsServer
    {
        static HttpListener sListener;
        static readonly List<string> sReceived = new List<string>();

        public static int Port { get; } = int.TryParse(Environment.GetEnvironmentVariable("ANALYTICS_PORT"), out int p) ? p : 8095;
        public static string Url { get { return "http://127.0.0.1:" + Port + "/"; } }

        /// <summary>The bodies posted so far, form-encoded as sent.</summary>
        public static string[] Received { get { lock (sReceived) return sReceived.ToArray(); } }

        /// <summary>Starts listening, once; false when the port cannot be had.</summary>
        public static bool Start()
        {
            if (sListener != null) return true;
            try
            {
                var listener = new HttpListener();
                listener.Prefixes.Add(Url);
                listener.Start();
                sListener = listener;
                Task.Run(Serve);
                return true;
            }
            catch (Exception e)
            {
                Console.WriteLine("[AnalyticsServer] cannot listen on " + Url + ": " + e.Message);
                return false;
            }
        }

        static async Task Serve()
        {
            while (sListener.IsListening)
            {
                HttpListenerContext context;
                try { context = await sListener.GetContextAsync(); }
                catch (Exception) { return; }
                string body = new StreamReader(context.Request.InputStream).ReadToEnd();
                lock (sReceived) sReceived.Add(body);
                Console.WriteLine("[AnalyticsServer] " + context.Request.HttpMethod + " " + context.Request.Url.AbsolutePath + " " + WebUtility.UrlDecode(body));
                context.Response.StatusCode = 200;
                context.Response.Close();
            }
        }
    }
}
