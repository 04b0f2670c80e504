// Stands in for the Click merchant service (client Clients.Click): invoices, payment status, reversal and
// fiscalization behind HTTP basic authorization (merchant user id : secret key), and the pay page behind the pay
// link, where the guest pays. Errors come as HTTP 200 with error_code < 0 (the client's SafeExecute retries any
// HTTP error).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class ClickService : Service
{
    // payment_status
    private const int Waiting = 0, Confirmed = 1, Reversed = 2;

    private readonly List<Merchant> _merchants;
    private readonly Dictionary<string, Payment> _payments = new Dictionary<string, Payment>();
    private long _lastPaymentId = 1000;

    public ClickService(JToken data)
    {
        _merchants = data["merchants"].ToObject<List<Merchant>>();
    }

    public override string Prefix => "click";

    public override Reply Handle(Request request)
    {
        if (request.Is("GET", "pay"))
        {
            return Pay(request);
        }

        var basic = request.Basic;
        var merchant = basic == null ? null : _merchants.FirstOrDefault(item => item.MerchantUserId.ToString() == basic.Item1 && item.SecretKey == basic.Item2);
        if (merchant == null)
        {
            return Json(Error(-1, "Authorization failed"));
        }

        var serviceId = request.Method == "GET" ? request.Query["service_id"] : (string)request.Json["service_id"];
        if (serviceId != merchant.ServiceId.ToString())
        {
            return Json(Error(-2, "Unknown service"));
        }

        if (request.Is("POST", "invoice/create"))
        {
            var transId = (string)request.Json["merchant_trans_id"];
            var amount = (decimal?)request.Json["amount"] ?? 0;
            var phone = (string)request.Json["phone_number"];
            if (string.IsNullOrWhiteSpace(transId) || string.IsNullOrWhiteSpace(phone) || amount <= 0)
            {
                return Json(Error(-8, "Invalid invoice"));
            }

            if (_payments.TryGetValue(transId, out var existing) && existing.Status != Waiting)
            {
                return Json(Error(-4, "Already paid"));
            }

            _payments[transId] = new Payment { MerchantTransId = transId, ServiceId = merchant.ServiceId, Amount = amount, Phone = phone };
            return Json(new { error_code = 0, error_note = "Success", invoice_id = transId });
        }

        if (request.Is("GET", "payment/status"))
        {
            return _payments.TryGetValue(request.Query["merchant_trans_id"] ?? string.Empty, out var payment) && payment.ServiceId == merchant.ServiceId
                ? Json(new { error_code = 0, error_note = "Success", payment_id = payment.PaymentId, payment_status = payment.Status })
                : Json(Error(-5, "Payment not found"));
        }

        var byId = _payments.Values.FirstOrDefault(item => item.PaymentId != null && item.PaymentId == (string)request.Json["payment_id"] && item.ServiceId == merchant.ServiceId);

        if (request.Is("POST", "payment/reversal"))
        {
            if (byId == null) return Json(Error(-5, "Payment not found"));
            if (byId.Status != Confirmed) return Json(Error(-9, "Payment can not be reversed"));

            byId.Status = Reversed;
            return Json(new { error_code = 0, error_note = "Success" });
        }

        if (request.Is("POST", "payment/fiscalization"))
        {
            if (byId == null) return Json(Error(-5, "Payment not found"));
            if (byId.Status != Confirmed) return Json(Error(-9, "Payment is not confirmed"));
            if (!(request.Json["items"] is JArray items) || items.Count == 0) return Json(Error(-8, "No items"));

            byId.FiscalItems = items;
            byId.FiscalCash = (long?)request.Json["cash"] ?? 0;
            return Json(new { error_code = 0, error_note = "Success" });
        }

        return NotFound();
    }

    /// <summary>
    /// The guest pays the amount of the pay link; this confirms the invoice with that merchant transaction id (or a
    /// new payment when none was invoiced).
    /// </summary>
    private Reply Pay(Request request)
    {
        var merchant = _merchants.FirstOrDefault(item => item.ServiceId.ToString() == request.Query["service_id"] && item.MerchantId.ToString() == request.Query["merchant_id"]);
        var transId = request.Query["transaction_param"];
        if (merchant == null || string.IsNullOrWhiteSpace(transId)) return Text("Unknown merchant or transaction", 404);
        if (!decimal.TryParse(request.Query["amount"], NumberStyles.Number, CultureInfo.InvariantCulture, out var amount) || amount <= 0) return Text("Invalid amount", 400);

        if (!_payments.TryGetValue(transId, out var payment))
        {
            payment = _payments[transId] = new Payment { MerchantTransId = transId, ServiceId = merchant.ServiceId, Amount = amount };
        }

        if (payment.Status != Waiting) return Text("Already paid", 409);
        if (payment.Amount != amount) return Text("Amount differs from the invoice", 409);

        // Confirmation happens on this GET alone, with no card or Click app step, unlike the real
        // Click pay page, where the guest must still pay before anything is confirmed.
        payment.Status = Confirmed;
        payment.PaymentId = (++_lastPaymentId).ToString(CultureInfo.InvariantCulture);
        return Text($"Paid {amount.ToString(CultureInfo.InvariantCulture)}, payment {payment.PaymentId}");
    }

    private static object Error(int code, string note) => new { error_code = code, error_note = note };

    private sealed class Merchant
    {
        public int ServiceId { get; set; }
        public int MerchantId { get; set; }
        public int MerchantUserId { get; set; }
        public string SecretKey { get; set; }
    }

    private sealed class Payment
    {
        public string MerchantTransId { get; set; }
        public int ServiceId { get; set; }
        public decimal Amount { get; set; }
        public string Phone { get; set; }
        public int Status { get; set; } = Waiting;
        public string PaymentId { get; set; }
        public JArray FiscalItems { get; set; }
        public long FiscalCash { get; set; }
    }
}
