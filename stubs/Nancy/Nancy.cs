// Stand-in for the Nancy web framework (not served by any registry here): modules with GET routes,
// a Before hook, the request (query and form as dynamic dictionaries, method, url, user host
// address, headers, cookies) and text responses with a status code, as 011's NancyExamples uses them.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Dynamic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Nancy
{
    public enum HttpStatusCode
    {
        OK = 200,
        BadRequest = 400,
        Unauthorized = 401,
        NotFound = 404,
        InternalServerError = 500,
    }

    /// <summary>The answer to a request: status code, content type and body.</summary>
    public class Response
    {
        public HttpStatusCode StatusCode { get; set; } = HttpStatusCode.OK;
        public string ContentType { get; set; } = "text/html";
        public byte[] Contents { get; set; } = new byte[0];

        public Response WithStatusCode(HttpStatusCode statusCode)
        {
            StatusCode = statusCode;
            return this;
        }
    }

    /// <summary>Builds responses for a module (the module's <c>Response</c>).</summary>
    public class ResponseFormatter
    {
        public Response AsText(string contents, string contentType = "text/plain")
        {
            return new Response
            {
                ContentType = contentType,
                Contents = Encoding.UTF8.GetBytes(contents ?? string.Empty),
            };
        }
    }

    public class Request
    {
        public string Method { get; set; }
        public Uri Url { get; set; }
        public string UserHostAddress { get; set; }
        public dynamic Query { get; set; } = new DynamicDictionary();
        public dynamic Form { get; set; } = new DynamicDictionary();
        public IDictionary<string, IEnumerable<string>> Headers { get; set; } = new Dictionary<string, IEnumerable<string>>(StringComparer.OrdinalIgnoreCase);
        public IDictionary<string, string> Cookies { get; set; } = new Dictionary<string, string>();
    }

    public class NancyContext
    {
        public Request Request { get; set; }
        public Response Response { get; set; }
    }

    /// <summary>
    /// Keys (case-insensitive) mapped to values; a member read gives a <see cref="DynamicDictionaryValue"/>,
    /// empty when the key is absent. Enumerates its keys.
    /// </summary>
    public class DynamicDictionary : DynamicObject, IEnumerable<string>
    {
        private readonly Dictionary<string, object> _values = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        public void Add(string key, object value) => _values[key] = value;

        public override bool TryGetMember(GetMemberBinder binder, out object result)
        {
            _values.TryGetValue(binder.Name, out var value);
            result = new DynamicDictionaryValue(value);
            return true;
        }

        public override bool TryGetIndex(GetIndexBinder binder, object[] indexes, out object result)
        {
            _values.TryGetValue(indexes[0]?.ToString() ?? string.Empty, out var value);
            result = new DynamicDictionaryValue(value);
            return true;
        }

        public override IEnumerable<string> GetDynamicMemberNames() => _values.Keys;

        public IEnumerator<string> GetEnumerator() => _values.Keys.GetEnumerator();

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => GetEnumerator();
    }

    /// <summary>
    /// One value of a <see cref="DynamicDictionary"/>; a cast converts it (string, Guid?,
    /// DateTimeOffset?, int?, …): an absent value becomes null, a value that does not parse throws.
    /// </summary>
    public class DynamicDictionaryValue : DynamicObject
    {
        private readonly object _value;

        public DynamicDictionaryValue(object value)
        {
            _value = value;
        }

        public bool HasValue => _value != null;

        public object Value => _value;

        public override bool TryConvert(ConvertBinder binder, out object result)
        {
            var type = binder.Type;
            var underlying = Nullable.GetUnderlyingType(type) ?? type;
            if (_value == null)
            {
                result = null;
                return !type.IsValueType || Nullable.GetUnderlyingType(type) != null;
            }
            if (underlying.IsInstanceOfType(_value))
            {
                result = _value;
                return true;
            }
            var text = Convert.ToString(_value, CultureInfo.InvariantCulture);
            result = underlying == typeof(string)
                ? text
                : TypeDescriptor.GetConverter(underlying).ConvertFromInvariantString(text);
            return true;
        }

        public override string ToString() => _value?.ToString();
    }

    /// <summary>
    /// A set of routes. The host builds a new module for each request and sets its
    /// <see cref="Context"/> before running <see cref="Before"/> and the route.
    /// </summary>
    public abstract class NancyModule
    {
        internal readonly List<Route> Routes = new List<Route>();

        /// <summary>Runs before the route; the first hook that returns a response answers the request instead.</summary>
        public Func<NancyContext, Response> Before { get; set; }

        public NancyContext Context { get; set; }

        public Request Request => Context?.Request;

        public ResponseFormatter Response { get; } = new ResponseFormatter();

        public void Get(string path, Func<dynamic, object> action)
        {
            Routes.Add(new Route("GET", path, action));
        }
    }

    /// <summary>A method and path pattern ("/orders/{id}") with its action.</summary>
    internal class Route
    {
        private readonly string[] _segments;

        public Route(string method, string path, Func<dynamic, object> action)
        {
            Method = method;
            Action = action;
            _segments = Split(path);
        }

        public string Method { get; }
        public Func<dynamic, object> Action { get; }

        internal static string[] Split(string path) =>
            (path ?? string.Empty).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

        /// <summary>The captured parameters when the path matches, else null.</summary>
        public DynamicDictionary Match(string method, string[] pathSegments)
        {
            if (!string.Equals(method, Method, StringComparison.OrdinalIgnoreCase) || pathSegments.Length != _segments.Length)
            {
                return null;
            }
            var parameters = new DynamicDictionary();
            for (var i = 0; i < _segments.Length; i++)
            {
                var segment = _segments[i];
                if (segment.StartsWith("{") && segment.EndsWith("}"))
                {
                    parameters.Add(segment.Substring(1, segment.Length - 2), Uri.UnescapeDataString(pathSegments[i]));
                }
                else if (!string.Equals(segment, pathSegments[i], StringComparison.OrdinalIgnoreCase))
                {
                    return null;
                }
            }
            return parameters;
        }
    }
}
