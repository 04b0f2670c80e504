// Stands in for the ZendeNix fast-payment service (client 003_ClientsZendeNix): accounts with their cash registers
// (POS), payment operations, and the page the guest's phone opens from the QR code to pay.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class ZendeNixService : Service
{
    // status of an operation
    private const int Pending = 0, Paid = 1, Canceled = 2, Returned = 3;

    private readonly List<Account> _accounts;
    private readonly Dictionary<string, Operation> _operations = new Dictionary<string, Operation>();

    public ZendeNixService(JToken data)
    {
        _accounts = data["accounts"].ToObject<List<Account>>();
    }

    public override string Prefix => "zendenix";

    public override Reply Handle(Request request)
    {
        // The guest's phone: no register credentials.
        if (request.Method == "GET" && request.Segments.Length == 2 && request.Segments[0] == "pay")
        {
            return Pay(request.Segments[1]);
        }

        var account = _accounts.FirstOrDefault(item => item.ApiKey == request.Headers["api-key"] && item.UserToken == request.Headers["user-token"]);
        if (account == null)
        {
            // Errors come as HTTP 200: the client retries a return 25 times on any HTTP error.
            return Json(Error(401, "Invalid api-key or user-token"));
        }

        if (request.Is("GET", "api/s1/accounts"))
        {
            return Json(account.Pos.Select(item => new { name = item.Name, key = item.Key, active = item.Active }));
        }

        if (request.Is("POST", "api/s1/account/create"))
        {
            var name = (string)request.Json["name"];
            if (string.IsNullOrWhiteSpace(name)) return Json(Error(403, "Name is required"));
            if (account.Pos.Count >= account.PosLimit) return Json(Error(412, "POS creation limit exceeded"));

            var pos = new Pos { Name = name, Key = Guid.NewGuid().ToString("N"), Active = true };
            account.Pos.Add(pos);
            return Json(new { code = 1, CodeError = 0, name = pos.Name, key = pos.Key, active = pos.Active });
        }

        if (request.Is("POST", "api/s1/operation/create"))
        {
            var posKey = (string)request.Json["pos_key"];
            if (!account.Pos.Any(item => item.Key == posKey && item.Active)) return Json(Error(411, "POS not found"));

            var cost = (decimal?)request.Json["cost"] ?? 0;
            if (cost <= 0) return Json(Error(403, "Cost must be positive"));

            var operation = new Operation
            {
                SaleToken = Guid.NewGuid().ToString("N"),
                PosKey = posKey,
                Cost = cost,
                Items = request.Json["items"],
                Expires = DateTime.UtcNow.AddSeconds((int?)request.Json["expire_in"] is int seconds && seconds > 0 ? seconds : 300)
            };
            _operations[operation.SaleToken] = operation;
            return Json(new { code = 1, CodeError = 0, qrKey = ServiceUrl + "pay/" + operation.SaleToken, sale_token = operation.SaleToken });
        }

        if (request.Is("GET", "operation/result"))
        {
            if (!TryGet(account, request.Query["sale_token"], out var operation)) return Json(Error(101, "Operation not found"));
            if (operation.Status == Pending && operation.Expires < DateTime.UtcNow) return Json(Error(102, "Operation expired"));

            return Json(new
            {
                code = 1,
                CodeError = 0,
                sale_token = operation.SaleToken,
                status = operation.Status,
                result = operation.Status == Pending ? (bool?)null : operation.Status == Paid,
                data_pay = operation.Status == Pending ? null : new
                {
                    start_cost = operation.Cost,
                    cost = operation.Cost,
                    tips = 0,
                    cashback_spend = 0,
                    cashback_client = 0,
                    eqv = operation.Cost,
                    total_cost = operation.Cost
                }
            });
        }

        if (request.Is("POST", "api/s1/operation/cancel"))
        {
            var posKey = (string)request.Json["pos_key"];
            var last = _operations.Values.Where(item => item.PosKey == posKey && account.Pos.Any(pos => pos.Key == posKey)).OrderBy(item => item.Number).LastOrDefault();
            if (last == null || last.Status != Pending) return Json(Error(101, "No pending operation"));

            last.Status = Canceled;
            return Json(new { code = 1, CodeError = 0 });
        }

        if (request.Is("POST", "api/s1/operation/return"))
        {
            if (!TryGet(account, (string)request.Json["sale_token"], out var operation)) return Json(Error(101, "Operation not found"));
            if (operation.Status == Returned) return Json(Error(103, "Operation is already returned"));
            if (operation.Status != Paid) return Json(Error(102, "Operation is not paid"));

            operation.Status = Returned;
            return Json(new { code = 1, CodeError = 0 });
        }

        return NotFound();
    }

    private Reply Pay(string saleToken)
    {
        if (!_operations.TryGetValue(saleToken, out var operation)) return Text("Operation not found", 404);
        if (operation.Status != Pending || operation.Expires < DateTime.UtcNow) return Text("Operation can not be paid", 409);

        operation.Status = Paid;
        return Text($"Paid {operation.Cost}");
    }

    private bool TryGet(Account account, string saleToken, out Operation operation)
    {
        var posKey = _operations.TryGetValue(saleToken ?? string.Empty, out operation) ? operation.PosKey : null;
        return posKey != null && account.Pos.Any(item => item.Key == posKey);
    }

    private static object Error(int codeError, string error) => new { code = 0, CodeError = codeError, error };

    private sealed class Account
    {
        public string ApiKey { get; set; }
        public string UserToken { get; set; }
        public int PosLimit { get; set; }
        public List<Pos> Pos { get; set; } = new List<Pos>();
    }

    private sealed class Pos
    {
        public string Name { get; set; }
        public string Key { get; set; }
        public bool Active { get; set; }
    }

    private sealed class Operation
    {
        private static int _counter;

        public int Number { get; } = ++_counter;
        public string SaleToken { get; set; }
        public string PosKey { get; set; }
        public decimal Cost { get; set; }
        public JToken Items { get; set; }
        public DateTime Expires { get; set; }
        public int Status { get; set; }
    }
}
