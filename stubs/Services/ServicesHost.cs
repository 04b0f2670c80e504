// Stands in for the outside HTTP services that the client libraries call (Ixtano, BraveNia, ZendeNix, PayMe,
// SailPlay, Click, MTS Premium and the test plug-in's POS service): one small program on 127.0.0.1, also
// startable in-process (ServicesHost.Start). Each service keeps real in-memory state seeded from data.json
// (embedded) and checks the credentials its client sends. A client's base URL is BaseUrl + prefix.
//
// Start: `mono stubs/Services/bin/Debug/net48/Services.exe [port]` (port 5080 by default; runs until standard input
// ends or Ctrl+C), or in-process: `using var host = ServicesHost.Start();` (a free port) and `host.BaseUrl`.
// Paths below are relative to BaseUrl + prefix + "/" — the base URL to put in each client's settings.
//
// ixtano/    (001 Ixtano; settings MenuUrl = OrganizationUrl = {BaseUrl}ixtano/)
//   GET  api/v1/products        "Authorization: Bearer ixtano-menu-token"         → {success, products[{productId, classCode, name, barcode, units}]}
//   GET  api/v1/organizations   "Authorization: Bearer ixtano-organization-token" → {success, organizations[{id, inn, name}]}; bad token → 401 {success:false}
//   seeded: products d0000000-0000-0000-0000-00000000000{1,2,3} (the terminal's products 1001–1003); organisation 5e2f6c20-0000-4000-8000-000000000001 (inn 301234567)
// bravenia/  (002 BraveNia; connect URL {BaseUrl}bravenia/connect, ApiUrl {BaseUrl}bravenia/)
//   POST connect                {registration_token:"bravenia-registration-token", terminal_id} → {access_token (new), api_url}; else 422 {registration_token|terminal:{type,key,message}}
//   GET  orders/{iiko id}       "Authorization: Bearer bravenia-access-token" (or one from connect) → the order; unknown id → 404; bad token → 401
//   seeded: order 9c1e8b30-0000-4000-8000-000000000001 with checkin_id 700001 (a SailPlay calc id)
// zendenix/  (003 ZendeNix; Server {BaseUrl}zendenix/) headers "api-key: zendenix-api-key", "user-token: zendenix-user-token" (else CodeError 401);
//            errors come as HTTP 200 {code:0, CodeError} (the client retries a return 25×25 s on an HTTP error)
//   GET  api/s1/accounts         → [{name, key, active}] (seeded POS key "zendenix-pos-key", limit 3 POS)
//   POST api/s1/account/create   {name} → {code:1, name, key, active}; over the limit → {code:0, CodeError:412}
//   POST api/s1/operation/create {cost, expire_in, items, pos_key} → {code:1, qrKey (the guest's pay URL), sale_token,
//        data_socket {socket_server, web_socket_server, access_token}}; unknown POS → CodeError 411
//   websocket web_socket_server (ws://127.0.0.1:{own port}/): send {sale_token} → {sale_token, result, data_pay} once that operation is paid (at once if it is)
//   GET  operation/result?sale_token= → {code:1, status 0 pending|1 paid|2 canceled|3 returned, result null|true|false, data_pay}; unknown → 101; expired → 102
//   POST api/s1/operation/cancel {pos_key} → cancels that POS's last operation if pending, else CodeError 101
//   POST api/s1/operation/return {sale_token} → paid → returned; returned already → 103; unknown → 101; not paid → 102
//   GET  pay/{sale_token}        the guest pays (no credentials); the qrKey URL
// payme/     (004 PayMe; Server {BaseUrl}payme) "X-Auth: payme-cash-register:payme-password"; errors as HTTP 200 {error:{code, message}}
//   POST api                     {method: receipts.create {amount, account, detail} → {result:{receipt:{id, state:0,…}}} | receipts.send {id, phone} → {result:{success:true}}
//                                | receipts.check {id} → {result:{state}} | receipts.cancel {id} → state 50 | receipts.get {id}}; errors {error:{code, message}}
//   GET  checkout/{receipt id}   the guest pays (state 0 → 4); the client's pay link
// sailplay/  (005 SailPlay; Server {BaseUrl}sailplay/) store_department_id 1001, store_department_key sailplay-department-key, pin_code 1234
//   POST api/v2/login/ → {status:"ok", token}; every other POST needs form token + store_department_id (else status "error", "Invalid token")
//   POST api/v2/users/{add,info,update,merge,tags/list,attributes/get-values-by-user,custom-vars/add}, api/v2/marketing-actions/{list,balance,calc/light},
//        api/v2/purchases/new, api/v1/purchases/delete ("Purchase not found"), api/v2/sender/messages/send/sms-code → {status, sms_code}
//   GET  api/v2/promocodes/{info,search,list-for-user}?number=&user_phone= (no token)
//   seeded departments: 1001 / sailplay-department-key, 1002 / 10021002 (the plug-in's numeric key)
//   seeded: guest 79000000001 / card 1000000001 (500 points, tag and subscription, favourite dishes), card-only guest 1000000002 (100 points),
//        promocodes PROMO10 (10 %) and OLDCODE (can not be applied), calc 700001; earn 5 % of the price paid, spend up to 50 % of a cart
// click/     (012 Click; Server {BaseUrl}click/) HTTP basic "301:click-secret-key" (merchant user id : secret key), service_id 101, merchant_id 201
//   POST invoice/create {service_id, amount, phone_number, merchant_trans_id} → {error_code:0, invoice_id}
//   GET  payment/status?service_id=&merchant_trans_id= → {error_code:0, payment_id, payment_status 0 waiting|1 confirmed|2 reversed}; unknown → error_code -5
//   (all errors, bad credentials too, come as HTTP 200 with error_code < 0)
//   POST payment/reversal {service_id, payment_id}; POST payment/fiscalization {service_id, payment_id, cash, items} (payment must be confirmed)
//   GET  pay?service_id=&merchant_id=&amount=&transaction_param= the guest pays (confirms the invoice, amount must match; or a new payment)
// mts/       (013 MTS Premium; Server {BaseUrl}mts/) "Authorization: Bearer mts-token", LocationId mts-location-1
//   GET  premium/{link id} → {status 1 Success|2 AttributeAdded}: seeded links 3f2a1b40-0000-4000-8000-00000000000{1,2}; unknown → 404
//   GET  locations/{id} → {id, address}; POST history {premium_card_id (a link id), location_id, order_id, close_time, preferences} → 200,
//   one per order; GET history/{order id} → the recorded item
// pos/       (test plug-in's POS service, client Awesome.Iiko.Pos) HTTP basic "<login>:<password>"
//   GET  payment-limit?orderId={guid}&walletId={guid} → {minSum, maxSum}: maxSum = the wallet's balance (wallet a47e8e20-c0fd-11ea-aa5c-0025906bfe47:
//   balance 150, minimum 10); unknown wallet → 404; bad GUIDs → 400; bad login → 401
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class ServicesHost : IDisposable
{
    private readonly HttpListener _listener = new HttpListener();
    private readonly Dictionary<string, Service> _services;
    private readonly object _gate = new object();

    private ServicesHost(int port)
    {
        BaseUrl = $"http://127.0.0.1:{port}/";
        var data = LoadData();
        _services = new Service[]
            {
                new IxtanoService(data["ixtano"]),
                new BraveNiaService(data["bravenia"]),
                new ZendeNixService(data["zendenix"]),
                new PayMeService(data["payme"]),
                new SailPlayService(data["sailplay"]),
                new ClickService(data["click"]),
                new MtsService(data["mts"]),
                new PosService(data["pos"])
            }
            .ToDictionary(item => item.Prefix, StringComparer.OrdinalIgnoreCase);

        foreach (var service in _services.Values)
        {
            service.BaseUrl = BaseUrl;
        }

        _listener.Prefixes.Add(BaseUrl);
        _listener.Start();
        _listener.BeginGetContext(OnContext, null);
    }

    /// <summary>"http://127.0.0.1:{port}/"</summary>
    public string BaseUrl { get; }

    /// <summary>Starts the services on 127.0.0.1; port 0 takes a free port.</summary>
    public static ServicesHost Start(int port = 0)
    {
        if (port == 0)
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
        }

        return new ServicesHost(port);
    }

    public static int Main(string[] args)
    {
        var port = args.Length > 0 ? int.Parse(args[0]) : 5080;
        using (var host = Start(port))
        using (var stop = new ManualResetEventSlim())
        {
            Console.CancelKeyPress += (sender, e) =>
            {
                e.Cancel = true;
                stop.Set();
            };
            new Thread(() =>
            {
                while (Console.In.ReadLine() != null) { }
                stop.Set();
            }) { IsBackground = true }.Start();

            Console.WriteLine($"Services on {host.BaseUrl}: {string.Join(", ", host._services.Keys.Select(item => item + "/"))}");
            stop.Wait();
        }

        return 0;
    }

    public void Dispose()
    {
        try
        {
            _listener.Stop();
            _listener.Close();
        }
        catch (ObjectDisposedException)
        {
        }

        foreach (var service in _services.Values.OfType<IDisposable>())
        {
            service.Dispose();
        }
    }

    private static JObject LoadData()
    {
        using (var stream = typeof(ServicesHost).Assembly.GetManifestResourceStream("Services.data.json"))
        using (var reader = new StreamReader(stream, Encoding.UTF8))
        {
            return JObject.Parse(reader.ReadToEnd());
        }
    }

    private void OnContext(IAsyncResult result)
    {
        HttpListenerContext context;
        try
        {
            context = _listener.EndGetContext(result);
            _listener.BeginGetContext(OnContext, null);
        }
        catch (Exception e) when (e is ObjectDisposedException || e is HttpListenerException || e is InvalidOperationException)
        {
            return;
        }

        Reply reply;
        try
        {
            var path = context.Request.Url.AbsolutePath.Trim('/');
            var slash = path.IndexOf('/');
            var prefix = Uri.UnescapeDataString(slash < 0 ? path : path.Substring(0, slash));
            var rest = slash < 0 ? string.Empty : string.Join("/", path.Substring(slash + 1).Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).Select(Uri.UnescapeDataString));

            if (_services.TryGetValue(prefix, out var service))
            {
                var request = new Request(context.Request, rest);
                // One request at a time: the services' state needs no other locking.
                lock (_gate)
                {
                    reply = service.Handle(request);
                }
            }
            else
            {
                reply = new Reply(404, "text/plain", "Unknown service");
            }
        }
        catch (Exception e)
        {
            reply = new Reply(500, "text/plain", e.ToString());
        }

        try
        {
            var bytes = Encoding.UTF8.GetBytes(reply.Body ?? string.Empty);
            context.Response.StatusCode = reply.Status;
            context.Response.ContentType = reply.ContentType;
            context.Response.ContentLength64 = bytes.Length;
            context.Response.OutputStream.Write(bytes, 0, bytes.Length);
            context.Response.Close();
        }
        catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is IOException)
        {
        }
    }
}
