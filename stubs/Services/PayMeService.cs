// Stands in for the PayMe receipts service (client Clients.PayMe): one JSON method endpoint (POST api,
// {method: "receipts.create|send|check|cancel|get", params}) behind "X-Auth: <cash register id>:<password>", and the
// checkout page of the pay link (GET checkout/{receipt id}), where the guest pays.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class PayMeService : Service
{
    // receipt states, as the client's ReceiptState
    private const int Created = 0, Paid = 4, Canceled = 50;

    private readonly HashSet<string> _xAuth;
    private readonly Dictionary<string, Receipt> _receipts = new Dictionary<string, Receipt>();

    public PayMeService(JToken data)
    {
        _xAuth = new HashSet<string>(data["cashRegisters"].Select(item => $"{item["id"]}:{item["password"]}"));
    }

    public override string Prefix => "payme";

    public override Reply Handle(Request request)
    {
        if (request.Method == "GET" && request.Segments.Length == 2 && request.Segments[0] == "checkout")
        {
            if (!_receipts.TryGetValue(request.Segments[1], out var toPay)) return Text("Receipt not found", 404);
            if (toPay.State != Created) return Text("Receipt can not be paid", 409);

            // This GET alone marks the receipt paid, with no card data entered, unlike the real
            // PayMe checkout, where the guest must pay with a card first.
            toPay.State = Paid;
            return Text($"Paid {toPay.Amount / 100m}");
        }

        if (!request.Is("POST", "api")) return NotFound();

        var id = request.Json["id"];
        if (request.Headers["X-Auth"] == null || !_xAuth.Contains(request.Headers["X-Auth"]))
        {
            return Error(id, -32504, "Insufficient privileges");
        }

        var method = (string)request.Json["method"];
        var parameters = request.Json["params"] as JObject ?? new JObject();

        if (method == "receipts.create")
        {
            var amount = (int?)parameters["amount"] ?? 0;
            if (amount <= 0 || parameters["account"] == null) return Error(id, -31050, "Invalid amount or account");

            var receipt = new Receipt
            {
                Id = Guid.NewGuid().ToString("N").Substring(0, 24),
                Amount = amount,
                Account = parameters["account"],
                Detail = parameters["detail"],
                Created = DateTimeOffset.Now.ToUnixTimeMilliseconds()
            };
            _receipts[receipt.Id] = receipt;
            return Json(new { id, result = new { receipt = receipt.ToJson() } });
        }

        if (!_receipts.TryGetValue((string)parameters["id"] ?? string.Empty, out var found))
        {
            return Error(id, -31602, "Receipt not found");
        }

        switch (method)
        {
            case "receipts.send":
                var phone = (string)parameters["phone"];
                if (string.IsNullOrWhiteSpace(phone)) return Error(id, -31110, "Phone is required");
                if (found.State != Created) return Error(id, -31008, "Receipt is not waiting for payment");

                // The phone is only recorded and no SMS goes out, unlike the real receipts.send,
                // which sends the receipt to that phone.
                found.Phones.Add(phone);
                return Json(new { id, result = new { success = true } });
            case "receipts.check":
                return Json(new { id, result = new { state = found.State } });
            case "receipts.get":
                return Json(new { id, result = new { receipt = found.ToJson() } });
            case "receipts.cancel":
                if (found.State == Canceled) return Error(id, -31007, "Receipt is already canceled");

                found.State = Canceled;
                return Json(new { id, result = new { receipt = found.ToJson() } });
            default:
                return Error(id, -32601, "Method not found");
        }
    }

    private static Reply Error(JToken id, int code, string message) => Json(new { id, error = new { code, message } });

    private sealed class Receipt
    {
        public string Id { get; set; }
        public int Amount { get; set; }
        public JToken Account { get; set; }
        public JToken Detail { get; set; }
        public long Created { get; set; }
        public int State { get; set; } = PayMeService.Created;
        public List<string> Phones { get; } = new List<string>();

        public object ToJson() => new { id = Id, create_time = Created, amount = Amount, account = Account, detail = Detail, state = State, phones = Phones };
    }
}
