// Stands in for the Ixtano menu and organisation services (client Clients.Ixtano), each with its own bearer token.
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class IxtanoService : Service
{
    private readonly string _menuToken;
    private readonly string _organizationToken;
    private readonly JArray _products;
    private readonly JArray _organizations;

    public IxtanoService(JToken data)
    {
        _menuToken = (string)data["menuToken"];
        _organizationToken = (string)data["organizationToken"];
        _products = (JArray)data["products"];
        _organizations = (JArray)data["organizations"];
    }

    public override string Prefix => "ixtano";

    public override Reply Handle(Request request)
    {
        if (request.Is("GET", "api/v1/products"))
        {
            return request.Bearer == _menuToken
                ? Json(new { success = true, products = _products })
                : Json(new { success = false, message = "Invalid token" }, 401);
        }

        if (request.Is("GET", "api/v1/organizations"))
        {
            return request.Bearer == _organizationToken
                ? Json(new { success = true, organizations = _organizations })
                : Json(new { success = false, message = "Invalid token" }, 401);
        }

        return NotFound();
    }
}
