// Stands in for the BraveNia ("Norvimex") delivery service (client Clients.BraveNia): the connect call that
// trades a registration token for an access token, and delivery orders by iiko delivery id behind a bearer token.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class BraveNiaService : Service
{
    private readonly HashSet<string> _registrationTokens;
    private readonly HashSet<string> _accessTokens;
    private readonly Dictionary<string, JObject> _orders;

    public BraveNiaService(JToken data)
    {
        _registrationTokens = new HashSet<string>(data["registrationTokens"].Values<string>());
        _accessTokens = new HashSet<string>(data["accessTokens"].Values<string>());
        _orders = data["orders"].Cast<JObject>().ToDictionary(item => (string)item["iiko_id"], StringComparer.OrdinalIgnoreCase);
    }

    public override string Prefix => "bravenia";

    public override Reply Handle(Request request)
    {
        if (request.Is("POST", "connect"))
        {
            var registrationToken = (string)request.Json["registration_token"];
            if (string.IsNullOrWhiteSpace((string)request.Json["terminal_id"]))
            {
                return Json(new { terminal = Error("blank", "Terminal id is required") }, 422);
            }

            if (registrationToken == null || !_registrationTokens.Contains(registrationToken))
            {
                return Json(new { registration_token = Error("invalid", "Registration token is invalid") }, 422);
            }

            var accessToken = Guid.NewGuid().ToString("N");
            _accessTokens.Add(accessToken);
            return Json(new { access_token = accessToken, api_url = ServiceUrl });
        }

        if (request.Method == "GET" && request.Segments.Length == 2 && request.Segments[0] == "orders")
        {
            if (request.Bearer == null || !_accessTokens.Contains(request.Bearer))
            {
                return Json(new { @base = Error("unauthorized", "Invalid access token") }, 401);
            }

            return _orders.TryGetValue(request.Segments[1], out var order)
                ? Json(order)
                : Json(new { @base = Error("not_found", "Order not found") }, 404);
        }

        return NotFound();
    }

    private static object Error(string key, string message) => new { type = "error", key, message };
}
