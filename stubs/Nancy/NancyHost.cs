// Stand-in for Nancy.Hosting.Self (not served by any registry here): serves the Nancy modules of the
// loaded assemblies over HttpListener at the given addresses.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;

namespace Nancy.Hosting.Self
{
    /// <summary>
    /// CreateAutomatically is only stored and never read here, whereas Nancy's self host uses it to
    /// create a missing URL reservation when opening the listener is refused.
    /// </summary>
    public class UrlReservations
    {
        /// <summary>Kept for the callers; no URL reservation is needed for loopback addresses here.</summary>
        public bool CreateAutomatically { get; set; }
    }

    public class HostConfiguration
    {
        /// <summary>
        /// When set, a "localhost" address is also served under 127.0.0.1, so both names of this
        /// machine answer; it is never widened to every interface.
        /// </summary>
        public bool RewriteLocalhost { get; set; } = true;
        public Action<Exception> UnhandledExceptionCallback { get; set; }
        public UrlReservations UrlReservations { get; set; } = new UrlReservations();
    }

    public class NancyHost : IDisposable
    {
        private readonly HostConfiguration _configuration;
        private readonly Uri[] _baseUris;
        private readonly HttpListener _listener = new HttpListener();
        private List<Type> _moduleTypes;
        private Thread _thread;

        public NancyHost(HostConfiguration configuration, params Uri[] baseUris)
        {
            _configuration = configuration ?? new HostConfiguration();
            _baseUris = baseUris;
        }

        /// <summary>Finds the modules, opens the listener and starts answering requests.</summary>
        public void Start()
        {
            var nancy = typeof(NancyModule).Assembly.GetName().Name;
            _moduleTypes = AppDomain.CurrentDomain.GetAssemblies()
                .Where(a => a.GetReferencedAssemblies().Any(r => r.Name == nancy))
                .SelectMany(SafeGetTypes)
                .Where(IsModule)
                .Where(t => ((NancyModule)Activator.CreateInstance(t)).Routes.Count > 0)
                .ToList();

            foreach (var prefix in _baseUris.SelectMany(Prefixes).Distinct())
            {
                _listener.Prefixes.Add(prefix);
            }
            _listener.Start();
            _thread = new Thread(Listen) { IsBackground = true, Name = "NancyHost" };
            _thread.Start();
        }

        private IEnumerable<string> Prefixes(Uri uri)
        {
            var path = uri.AbsolutePath.EndsWith("/") ? uri.AbsolutePath : uri.AbsolutePath + "/";
            yield return $"{uri.Scheme}://{uri.Host}:{uri.Port}{path}";
            if (_configuration.RewriteLocalhost && uri.IsLoopback && uri.Host == "localhost")
            {
                yield return $"{uri.Scheme}://127.0.0.1:{uri.Port}{path}";
            }
        }

        /// <summary>A concrete module with a parameterless constructor; a type that can't load (e.g. a WPF view under Mono) is none.</summary>
        private static bool IsModule(Type type)
        {
            try
            {
                return typeof(NancyModule).IsAssignableFrom(type) && !type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null;
            }
            catch (Exception)
            {
                return false;
            }
        }

        private static IEnumerable<Type> SafeGetTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (System.Reflection.ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
            catch (Exception)
            {
                return Enumerable.Empty<Type>();
            }
        }

        private void Listen()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                ThreadPool.QueueUserWorkItem(_ => Handle(context));
            }
        }

        private void Handle(HttpListenerContext listenerContext)
        {
            Response response;
            try
            {
                response = Process(listenerContext.Request);
            }
            catch (Exception exception)
            {
                _configuration.UnhandledExceptionCallback?.Invoke(exception);
                response = new ResponseFormatter().AsText(exception.Message).WithStatusCode(HttpStatusCode.InternalServerError);
            }

            try
            {
                var output = listenerContext.Response;
                output.StatusCode = (int)response.StatusCode;
                output.ContentType = response.ContentType;
                output.ContentLength64 = response.Contents.Length;
                output.OutputStream.Write(response.Contents, 0, response.Contents.Length);
                output.Close();
            }
            catch (Exception exception)
            {
                _configuration.UnhandledExceptionCallback?.Invoke(exception);
            }
        }

        private Response Process(HttpListenerRequest listenerRequest)
        {
            var request = ToRequest(listenerRequest);
            var segments = Route.Split(RelativePath(listenerRequest.Url));
            // The modules are tried in the order they were found, and the first route whose
            // pattern fits answers the request, even if another module has a better route. Nancy
            // instead ranks the matching routes of all modules, so a literal segment beats a
            // captured one. Example: "/orders/new" beside "/orders/{id}" can reach the capture
            // here.
            foreach (var moduleType in _moduleTypes)
            {
                var module = (NancyModule)Activator.CreateInstance(moduleType);
                var match = module.Routes
                    .Select(route => (route, parameters: route.Match(request.Method, segments)))
                    .FirstOrDefault(item => item.parameters != null);
                if (match.route == null)
                {
                    continue;
                }

                var context = new NancyContext { Request = request };
                module.Context = context;
                var before = module.Before?.GetInvocationList()
                    .Cast<Func<NancyContext, Response>>()
                    .Select(hook => hook(context))
                    .FirstOrDefault(result => result != null);
                var result = before ?? match.route.Action(match.parameters);
                context.Response = result as Response
                    ?? new ResponseFormatter().AsText(result?.ToString(), "text/html");
                return context.Response;
            }
            return new ResponseFormatter().AsText("Not found").WithStatusCode(HttpStatusCode.NotFound);
        }

        /// <summary>The request path below the base address it came in on.</summary>
        private string RelativePath(Uri url)
        {
            var path = url.AbsolutePath;
            var basePath = _baseUris
                .Select(u => u.AbsolutePath.TrimEnd('/'))
                .Where(p => p.Length > 0 && path.StartsWith(p, StringComparison.OrdinalIgnoreCase))
                .OrderByDescending(p => p.Length)
                .FirstOrDefault();
            return basePath == null ? path : path.Substring(basePath.Length);
        }

        private static Request ToRequest(HttpListenerRequest listenerRequest)
        {
            var request = new Request
            {
                Method = listenerRequest.HttpMethod,
                Url = listenerRequest.Url,
                UserHostAddress = listenerRequest.RemoteEndPoint?.Address.ToString(),
                Query = ParseQuery(listenerRequest.Url.Query),
            };
            foreach (var name in listenerRequest.Headers.AllKeys)
            {
                request.Headers[name] = listenerRequest.Headers.GetValues(name) ?? new string[0];
            }
            foreach (Cookie cookie in listenerRequest.Cookies)
            {
                request.Cookies[cookie.Name] = cookie.Value;
            }
            if (listenerRequest.HasEntityBody && (listenerRequest.ContentType ?? string.Empty).StartsWith("application/x-www-form-urlencoded"))
            {
                using (var reader = new StreamReader(listenerRequest.InputStream, listenerRequest.ContentEncoding ?? Encoding.UTF8))
                {
                    request.Form = ParseQuery(reader.ReadToEnd());
                }
            }
            return request;
        }

        private static DynamicDictionary ParseQuery(string query)
        {
            var result = new DynamicDictionary();
            foreach (var pair in (query ?? string.Empty).TrimStart('?').Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
            {
                var parts = pair.Split(new[] { '=' }, 2);
                result.Add(Decode(parts[0]), parts.Length > 1 ? Decode(parts[1]) : string.Empty);
            }
            return result;
        }

        private static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));

        public void Stop()
        {
            if (_listener.IsListening)
            {
                _listener.Stop();
            }
        }

        public void Dispose()
        {
            Stop();
            _listener.Close();
        }
    }
}
