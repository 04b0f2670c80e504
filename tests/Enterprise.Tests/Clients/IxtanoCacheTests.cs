/*
 * Shows that OrganizationClient instances sharing one CachingService keep a separate cached
 * response for each base URL and token. A local HttpListener on a free loopback port counts
 * requests and answers each one with a single organization whose inn echoes the Authorization
 * header and the path. Four reads use three distinct URL and token pairs, so only three requests
 * may reach the listener, and the repeated pair is answered from the cache.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using Clients.Ixtano.Clients;
using Clients.Ixtano.Models;
using LazyCache;
using Xunit;

namespace Enterprise.Tests.Clients
{
    public class IxtanoCacheTests
    {
        [Fact]
        public void SharedCacheKeepsBaseUrlsAndTokensApart()
        {
            // A TcpListener on port 0 lets the system pick a free port, and it is stopped at once
            // so the HttpListener can take that port.
            var tcp = new TcpListener(IPAddress.Loopback, 0);
            tcp.Start();
            var port = ((IPEndPoint)tcp.LocalEndpoint).Port;
            tcp.Stop();
            var requests = 0;
            using var listener = new HttpListener();
            listener.Prefixes.Add($"http://127.0.0.1:{port}/");
            listener.Start();
            Task.Run(() =>
            {
                while (listener.IsListening)
                {
                    var context = listener.GetContext();
                    requests++;
                    // The organization's inn echoes the token and the path the request came with.
                    var inn = context.Request.Headers["Authorization"] + context.Request.Url.AbsolutePath;
                    var body = Encoding.UTF8.GetBytes($"{{\"success\":true,\"organizations\":[{{\"id\":\"{Guid.Empty}\",\"inn\":\"{inn}\"}}]}}");
                    context.Response.ContentType = "application/json";
                    context.Response.OutputStream.Write(body, 0, body.Length);
                    context.Response.Close();
                }
            });

            var cache = new CachingService();
            string Inn(string path, string token) => new OrganizationClient(
                new IxtanoConfig { OrganizationUrl = $"http://127.0.0.1:{port}/{path}/", OrganizationToken = token },
                Serilog.Core.Logger.None, cache).GetOrganizations().Single().Inn;

            Assert.Equal("Bearer t1/a/api/v1/organizations", Inn("a", "t1"));
            Assert.Equal("Bearer t2/a/api/v1/organizations", Inn("a", "t2"));
            Assert.Equal("Bearer t1/b/api/v1/organizations", Inn("b", "t1"));
            // This repeats the first pair, so the cached answer is returned and the counter stays
            // at 3.
            Assert.Equal("Bearer t1/a/api/v1/organizations", Inn("a", "t1"));
            Assert.Equal(3, requests);
        }
    }
}
