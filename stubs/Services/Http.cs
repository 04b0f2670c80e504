// Stands in for nothing by itself: the small HTTP plumbing the service stand-ins share (a request read from
// HttpListener, a reply, and the base class each outside service derives from).
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services;

/// <summary>One outside service, reached under BaseUrl + Prefix.</summary>
public abstract class Service
{
    /// <summary>Path prefix without slashes, e.g. "ixtano".</summary>
    public abstract string Prefix { get; }

    /// <summary>The host's base URL ("http://127.0.0.1:{port}/"); set before the first request.</summary>
    public string BaseUrl { get; internal set; }

    /// <summary>This service's own base URL, BaseUrl + Prefix + "/".</summary>
    public string ServiceUrl => BaseUrl + Prefix + "/";

    public abstract Reply Handle(Request request);

    protected static Reply Json(object value, int status = 200) => Reply.Json(value, status);

    protected static Reply Text(string text, int status = 200) => new Reply(status, "text/plain; charset=utf-8", text);

    protected static Reply NotFound() => Text("Not found", 404);
}

public sealed class Reply
{
    public Reply(int status, string contentType, string body)
    {
        Status = status;
        ContentType = contentType;
        Body = body;
    }

    public int Status { get; }
    public string ContentType { get; }
    public string Body { get; }

    public static Reply Json(object value, int status = 200) =>
        new Reply(status, "application/json; charset=utf-8", JsonConvert.SerializeObject(value));
}

public sealed class Request
{
    private NameValueCollection _form;
    private JObject _json;

    public Request(HttpListenerRequest request, string path)
    {
        Method = request.HttpMethod.ToUpperInvariant();
        Path = path;
        Query = request.QueryString;
        Headers = request.Headers;
        using (var reader = new StreamReader(request.InputStream, Encoding.UTF8))
        {
            Body = reader.ReadToEnd();
        }
    }

    public string Method { get; }

    /// <summary>Path after the service prefix, without leading or trailing slashes.</summary>
    public string Path { get; }

    public string[] Segments => Path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);

    public NameValueCollection Query { get; }
    public NameValueCollection Headers { get; }
    public string Body { get; }

    public bool Is(string method, string path) => Method == method && string.Equals(Path, path, StringComparison.OrdinalIgnoreCase);

    /// <summary>The body as an url-encoded form (empty when the body is JSON or missing).</summary>
    public NameValueCollection Form => _form ??= ParseForm(Body.TrimStart().StartsWith("{") ? string.Empty : Body);

    /// <summary>The body as a JSON object (an empty one when the body is not JSON).</summary>
    public JObject Json
    {
        get
        {
            if (_json != null) return _json;
            try { _json = JObject.Parse(Body); }
            catch (JsonException) { _json = new JObject(); }
            return _json;
        }
    }

    /// <summary>A value from the query string or the form body.</summary>
    public string Param(string name) => Query[name] ?? Form[name];

    /// <summary>The token of an "Authorization: Bearer ..." header, or null.</summary>
    public string Bearer
    {
        get
        {
            var value = Headers["Authorization"];
            return value != null && value.StartsWith("Bearer ", StringComparison.OrdinalIgnoreCase) ? value.Substring(7).Trim() : null;
        }
    }

    /// <summary>User name and password of an "Authorization: Basic ..." header, or null.</summary>
    public Tuple<string, string> Basic
    {
        get
        {
            var value = Headers["Authorization"];
            if (value == null || !value.StartsWith("Basic ", StringComparison.OrdinalIgnoreCase)) return null;
            try
            {
                var text = Encoding.UTF8.GetString(Convert.FromBase64String(value.Substring(6).Trim()));
                var colon = text.IndexOf(':');
                return colon < 0 ? null : Tuple.Create(text.Substring(0, colon), text.Substring(colon + 1));
            }
            catch (FormatException)
            {
                return null;
            }
        }
    }

    private static NameValueCollection ParseForm(string body)
    {
        var form = new NameValueCollection();
        foreach (var pair in body.Split(new[] { '&' }, StringSplitOptions.RemoveEmptyEntries))
        {
            var eq = pair.IndexOf('=');
            var name = eq < 0 ? pair : pair.Substring(0, eq);
            var value = eq < 0 ? string.Empty : pair.Substring(eq + 1);
            form.Add(Decode(name), Decode(value));
        }
        return form;
    }

    private static string Decode(string value) => Uri.UnescapeDataString(value.Replace('+', ' '));
}
