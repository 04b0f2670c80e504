// Stands in for the external POS service of the test plug-in (its client is Awesome.Iiko.Pos in stubs/Awesome):
// the bonus payment limits of an order, taken from the guest wallets' balances, behind HTTP basic authorization.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class PosService : Service
{
    private readonly List<Tuple<string, string>> _users;
    private readonly Dictionary<Guid, Wallet> _wallets;

    public PosService(JToken data)
    {
        _users = data["users"].Select(item => Tuple.Create((string)item["login"], (string)item["password"])).ToList();
        _wallets = data["wallets"].ToObject<List<Wallet>>().ToDictionary(item => item.Id);
    }

    public override string Prefix => "pos";

    public override Reply Handle(Request request)
    {
        if (request.Basic == null || !_users.Contains(request.Basic))
        {
            return Json(new { message = "Invalid login or password" }, 401);
        }

        if (request.Is("GET", "payment-limit"))
        {
            if (!Guid.TryParse(request.Query["orderId"], out _) || !Guid.TryParse(request.Query["walletId"], out var walletId))
            {
                return Json(new { message = "orderId and walletId must be GUIDs" }, 400);
            }

            // The guest can pay with bonuses up to the wallet's balance, and no less than its minimum.
            return _wallets.TryGetValue(walletId, out var wallet)
                ? Json(new { minSum = Math.Min(wallet.MinSum, wallet.Balance), maxSum = wallet.Balance })
                : Json(new { message = "Wallet not found" }, 404);
        }

        return NotFound();
    }

    private sealed class Wallet
    {
        public Guid Id { get; set; }
        public decimal Balance { get; set; }
        public decimal MinSum { get; set; }
    }
}
