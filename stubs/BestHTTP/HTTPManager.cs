// Stands in for BestHTTP's HTTPManager: the shared connection and the default time-outs.
using System;
using System.Net.Http;

namespace BestHTTP
{
    public static class HTTPManager
    {
        // A request (or a streamed one with EnableTimoutForStreaming) that takes longer ends as TimedOut.
        public static TimeSpan RequestTimeout = TimeSpan.FromSeconds(60);

        public static readonly TimeSpan ConnectTimeout = TimeSpan.FromSeconds(20);

        static HttpClient client;

        internal static HttpClient Client
        {
            get
            {
                if (client == null)
                {
                    var handler = new SocketsHttpHandler { ConnectTimeout = ConnectTimeout, UseCookies = false };
                    client = new HttpClient(handler) { Timeout = System.Threading.Timeout.InfiniteTimeSpan };
                }
                return client;
            }
        }
    }
}
