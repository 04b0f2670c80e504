// Stands in for the ZendeNix fast-payment service (client Clients.ZendeNix): accounts with their cash registers
// (POS), payment operations, the page the guest's phone opens from the QR code to pay, and the pay-callback
// websocket on 127.0.0.1 (a raw handshake over a TcpListener: Mono's HttpListener accepts no websockets).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class ZendeNixService : Service, IDisposable
{
    // status of an operation
    private const int Pending = 0, Paid = 1, Canceled = 2, Returned = 3;

    private readonly List<Account> _accounts;
    private readonly ConcurrentDictionary<string, Operation> _operations = new ConcurrentDictionary<string, Operation>();
    private readonly TcpListener _socketListener = new TcpListener(IPAddress.Loopback, 0);
    // sale token → the sockets subscribed to its pay notice; also the lock of every socket write
    private readonly Dictionary<string, List<Stream>> _subscribers = new Dictionary<string, List<Stream>>();
    private readonly List<TcpClient> _connections = new List<TcpClient>();

    public ZendeNixService(JToken data)
    {
        _accounts = data["accounts"].ToObject<List<Account>>();
        _socketListener.Start();
        new Thread(AcceptSockets) { IsBackground = true }.Start();
    }

    private int SocketPort => ((IPEndPoint)_socketListener.LocalEndpoint).Port;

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
            var dataSocket = new { socket_server = $"http://127.0.0.1:{SocketPort}/", web_socket_server = $"ws://127.0.0.1:{SocketPort}/", access_token = Guid.NewGuid().ToString("N") };
            return Json(new { code = 1, CodeError = 0, qrKey = ServiceUrl + "pay/" + operation.SaleToken, sale_token = operation.SaleToken, data_socket = dataSocket });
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
                data_pay = operation.Status == Pending ? null : DataPay(operation)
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
        lock (_subscribers)
        {
            if (_subscribers.TryGetValue(saleToken, out var sockets))
            {
                _subscribers.Remove(saleToken);
                sockets.ForEach(socket => SendNotice(socket, operation));
            }
        }

        return Text($"Paid {operation.Cost}");
    }

    public void Dispose()
    {
        _socketListener.Stop();
        lock (_subscribers)
        {
            _connections.ForEach(connection => connection.Close());
        }
    }

    private static object DataPay(Operation operation) => new
    {
        start_cost = operation.Cost,
        cost = operation.Cost,
        tips = 0,
        cashback_spend = 0,
        cashback_client = 0,
        eqv = operation.Cost,
        total_cost = operation.Cost
    };

    private void AcceptSockets()
    {
        try
        {
            while (true)
            {
                var connection = _socketListener.AcceptTcpClient();
                lock (_subscribers) _connections.Add(connection);
                new Thread(() => Serve(connection)) { IsBackground = true }.Start();
            }
        }
        catch (Exception e) when (e is SocketException || e is ObjectDisposedException || e is InvalidOperationException)
        {
        }
    }

    /// <summary>The websocket handshake, then each {"sale_token"} text message subscribes the socket to that operation's pay notice.</summary>
    private void Serve(TcpClient connection)
    {
        try
        {
            var stream = connection.GetStream();
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
            {
                var next = stream.ReadByte();
                if (next < 0) return;
                head.Append((char)next);
            }

            var key = Regex.Match(head.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
            var accept = Convert.ToBase64String(SHA1.Create().ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            var answer = Encoding.ASCII.GetBytes($"HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: {accept}\r\n\r\n");
            lock (_subscribers) stream.Write(answer, 0, answer.Length);

            while (true)
            {
                // A client frame: FIN/opcode, mask bit and length (7 bits, or 16/64 bits after it), the mask, the masked payload.
                var opcode = ReadExactly(stream, 1)[0] & 0x0F;
                var length = (long)(ReadExactly(stream, 1)[0] & 0x7F);
                if (length >= 126)
                {
                    length = ReadExactly(stream, length == 126 ? 2 : 8).Aggregate(0L, (value, item) => value << 8 | item);
                }

                var mask = ReadExactly(stream, 4);
                var payload = ReadExactly(stream, (int)length).Select((item, index) => (byte)(item ^ mask[index % 4])).ToArray();
                if (opcode == 8) return;
                if (opcode != 1) continue;

                var saleToken = (string)JObject.Parse(Encoding.UTF8.GetString(payload))["sale_token"] ?? string.Empty;
                lock (_subscribers)
                {
                    if (_operations.TryGetValue(saleToken, out var operation) && operation.Status == Paid)
                    {
                        SendNotice(stream, operation);
                    }
                    else
                    {
                        (_subscribers.TryGetValue(saleToken, out var sockets) ? sockets : _subscribers[saleToken] = new List<Stream>()).Add(stream);
                    }
                }
            }
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException || e is JsonException)
        {
        }
        finally
        {
            lock (_subscribers)
            {
                _connections.Remove(connection);
                connection.Close();
            }
        }
    }

    private static byte[] ReadExactly(Stream stream, int count)
    {
        var buffer = new byte[count];
        for (var read = 0; read < count;)
        {
            var got = stream.Read(buffer, read, count - read);
            if (got == 0) throw new IOException("The socket closed");
            read += got;
        }

        return buffer;
    }

    /// <summary>An unmasked text frame with the pay notice; called under the _subscribers lock.</summary>
    private static void SendNotice(Stream stream, Operation operation)
    {
        var text = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new { sale_token = operation.SaleToken, result = operation.Status == Paid, data_pay = DataPay(operation) }));
        var head = text.Length < 126 ? new byte[] { 0x81, (byte)text.Length } : new byte[] { 0x81, 126, (byte)(text.Length >> 8), (byte)text.Length };
        try
        {
            stream.Write(head.Concat(text).ToArray(), 0, head.Length + text.Length);
        }
        catch (Exception e) when (e is IOException || e is ObjectDisposedException)
        {
        }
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
