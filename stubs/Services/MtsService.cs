// Stands in for the MTS Premium service (client Clients.MtsPremium): premium status by bonus link id, points of
// sale (locations) by id, and the guests' order history, behind "Authorization: Bearer <token>".
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class MtsService : Service
{
    private readonly HashSet<string> _tokens;
    private readonly Dictionary<string, JObject> _locations;
    private readonly Dictionary<Guid, int> _links;
    private readonly Dictionary<Guid, JObject> _history = new Dictionary<Guid, JObject>();

    public MtsService(JToken data)
    {
        _tokens = new HashSet<string>(data["tokens"].Values<string>());
        _locations = data["locations"].Cast<JObject>().ToDictionary(item => (string)item["id"]);
        _links = data["links"].ToDictionary(item => (Guid)item["id"], item => (int)item["status"]);
    }

    public override string Prefix => "mts";

    public override Reply Handle(Request request)
    {
        if (request.Bearer == null || !_tokens.Contains(request.Bearer))
        {
            return Json(new { message = "Invalid token" }, 401);
        }

        var segments = request.Segments;

        if (request.Method == "GET" && segments.Length == 2 && segments[0] == "premium")
        {
            return Guid.TryParse(segments[1], out var linkId) && _links.TryGetValue(linkId, out var status)
                ? Json(new { status })
                : Json(new { message = "Link not found" }, 404);
        }

        if (request.Method == "GET" && segments.Length == 2 && segments[0] == "locations")
        {
            return _locations.TryGetValue(segments[1], out var location) ? Json(location) : Json(new { message = "Location not found" }, 404);
        }

        if (request.Is("POST", "history"))
        {
            var item = request.Json;
            if (!Guid.TryParse((string)item["premium_card_id"], out var cardId) || !_links.ContainsKey(cardId)) return Json(new { message = "Premium card not found" }, 404);
            if (!_locations.ContainsKey((string)item["location_id"] ?? string.Empty)) return Json(new { message = "Location not found" }, 404);
            if (!Guid.TryParse((string)item["order_id"], out var orderId)) return Json(new { message = "Invalid order id" }, 400);

            // One history item per order: sending the order again replaces it.
            _history[orderId] = item;
            return Json(new { order_id = orderId });
        }

        if (request.Method == "GET" && segments.Length == 2 && segments[0] == "history")
        {
            return Guid.TryParse(segments[1], out var orderId) && _history.TryGetValue(orderId, out var item) ? Json(item) : Json(new { message = "Not found" }, 404);
        }

        return NotFound();
    }
}
