// Stands in for the SailPlay loyalty service (client Clients.SailPlay): login of a store department, guests with
// their points, history, tags, attributes and custom vars, marketing actions, promocodes, purchases that earn and
// spend points, the light calc of a cart, and SMS codes. POSTs are url-encoded forms that must carry the token from
// login and the department id; the promocode GETs carry none.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Services;

public sealed class SailPlayService : Service
{
    private readonly List<Department> _departments;
    private readonly decimal _pointsRate;
    private readonly decimal _maxWriteoffPercent;
    private readonly List<User> _users;
    private readonly List<JObject> _actions;
    private readonly List<JObject> _promocodes;
    private readonly List<JObject> _calcs;
    private readonly Dictionary<string, string> _tokens = new Dictionary<string, string>();
    private readonly Dictionary<string, Purchase> _purchases = new Dictionary<string, Purchase>();
    private readonly Dictionary<string, string> _smsCodes = new Dictionary<string, string>();
    private readonly Random _random = new Random();
    private int _lastId = 1000;

    public SailPlayService(JToken data)
    {
        _departments = data["departments"].ToObject<List<Department>>();
        _pointsRate = (decimal)data["pointsRate"];
        _maxWriteoffPercent = (decimal)data["maxWriteoffPercent"];
        _users = data["users"].ToObject<List<User>>();
        _actions = data["marketingActions"].Cast<JObject>().ToList();
        _promocodes = data["promocodes"].Cast<JObject>().ToList();
        _calcs = data["calcs"].Cast<JObject>().ToList();
        foreach (var tag in _users.SelectMany(item => item.Tags))
        {
            tag.CreateDate = DateTimeOffset.Now.AddDays(-tag.DaysAgo);
        }
    }

    public override string Prefix => "sailplay";

    public override Reply Handle(Request request)
    {
        var form = request.Form;

        if (request.Is("POST", "api/v2/login"))
        {
            var department = _departments.FirstOrDefault(item => item.Id == form["store_department_id"] && item.Key == form["store_department_key"] && item.Pin == form["pin_code"]);
            if (department == null) return Error("Invalid store department id, key or pin code");

            var token = Guid.NewGuid().ToString("N");
            _tokens[token] = department.Id;
            return Ok(new { token, enabled = true });
        }

        if (request.Method == "GET")
        {
            return Promocodes(request);
        }

        if (request.Method != "POST") return NotFound();

        if (!_tokens.TryGetValue(form["token"] ?? string.Empty, out var departmentId) || departmentId != form["store_department_id"])
        {
            return Error("Invalid token");
        }

        var user = FindUser(form["user_phone"], form["card"]);

        switch (request.Path.ToLowerInvariant())
        {
            case "api/v2/users/add":
                return AddUser(form);
            case "api/v2/users/info":
                return user == null ? Error("User not found") : Ok(UserJson(user, form["history"] == "1"));
            case "api/v2/users/update":
                if (user == null) return Error("User not found");
                if (form["birth_date"] != null) user.BirthDate = form["birth_date"];
                if (form["first_name"] != null) user.FirstName = form["first_name"];
                if (form["middle_name"] != null) user.MiddleName = form["middle_name"];
                if (form["last_name"] != null) user.LastName = form["last_name"];
                if (form["sex"] != null) user.Sex = int.Parse(form["sex"]);
                return Ok(UserJson(user, false));
            case "api/v2/users/merge":
                return Merge(FindUser(null, form["from_card"]), FindUser(form["to_user_phone"], null));
            case "api/v2/users/tags/list":
                return user == null ? Error("User not found") : Ok(new
                {
                    events = user.Tags.Select(item => new { name = item.Name, kind = item.Kind, is_chains_event = true, is_campaigns_event = true, create_date = item.CreateDate })
                });
            case "api/v2/marketing-actions/balance":
                return user == null ? Error("User not found") : Ok(new
                {
                    marketing_actions_info = user.Actions.Select(item => new JObject(item.Value.Properties()) { ["name"] = item.Key })
                });
            case "api/v2/users/attributes/get-values-by-user":
                return user == null ? Error("User not found") : Ok(new
                {
                    result = user.Attributes.ToDictionary(item => item.Key, item => new[] { new { value = new { ref_type = "product", ref_id = item.Value } } })
                });
            case "api/v2/users/custom-vars/add":
                if (user == null) return Error("User not found");
                foreach (var pair in JObject.Parse(form["vars"] ?? "{}").Properties())
                {
                    user.CustomVars[pair.Name] = (string)pair.Value;
                }
                return Ok(new { });
            case "api/v2/marketing-actions/list":
                return user == null ? Error("User not found") : Ok(new
                {
                    marketing_actions = _actions.Where(item => item["tag"].Type == JTokenType.Null || user.Tags.Any(tag => tag.Name == (string)item["tag"]))
                });
            case "api/v2/marketing-actions/calc/light":
                return Calc(form, user);
            case "api/v2/purchases/new":
                return NewPurchase(form, user, departmentId);
            case "api/v1/purchases/delete":
                return DeletePurchase(form["order_num"]);
            case "api/v2/sender/messages/send/sms-code":
                var phone = form["phone"];
                if (string.IsNullOrWhiteSpace(phone) || !phone.All(char.IsDigit)) return Error("Invalid phone");
                if (form["text"]?.Contains("$[sms_code]") != true) return Error("Text must contain $[sms_code]");

                // This stub sends no SMS and gives the code back in the reply. The real SailPlay
                // service sends the text to the phone, with the code in place of $[sms_code].
                var code = _random.Next(0, 10000).ToString("0000");
                _smsCodes[phone] = code;
                return Ok(new { sms_code = code });
            default:
                return NotFound();
        }
    }

    private Reply AddUser(System.Collections.Specialized.NameValueCollection form)
    {
        var phone = form["user_phone"];
        var card = form["card"];
        if (phone == null && card == null) return Error("Phone or card is required");
        if (phone != null && FindUser(phone, null) != null) return Error("User with this phone already exists");
        if (card != null && FindUser(null, card) != null) return Error("User with this card already exists");

        var user = new User { Id = (++_lastId).ToString(), Phone = phone, Card = card };
        _users.Add(user);
        return Ok(UserJson(user, false));
    }

    /// <summary>The card's guest joins the phone's guest: the card and the points move to the phone's guest.</summary>
    private Reply Merge(User from, User to)
    {
        if (from == null || to == null) return Error("User not found");
        if (from == to) return Ok(UserJson(to, false));

        to.Card = from.Card;
        to.Points += from.Points;
        to.History.AddRange(from.History);
        _users.Remove(from);
        return Ok(UserJson(to, false));
    }

    private Reply Promocodes(Request request)
    {
        var number = request.Query["number"];
        var user = FindUser(request.Query["user_phone"], request.Query["card"]);
        IEnumerable<JObject> found;
        switch (request.Path.ToLowerInvariant())
        {
            case "api/v2/promocodes/info":
                found = _promocodes.Where(item => string.Equals((string)item["number"], number, StringComparison.OrdinalIgnoreCase));
                if (!found.Any()) return Error("Promocode not found");
                break;
            case "api/v2/promocodes/search":
                found = _promocodes.Where(item => number != null && ((string)item["number"]).IndexOf(number, StringComparison.OrdinalIgnoreCase) >= 0);
                break;
            case "api/v2/promocodes/list-for-user":
                if (user == null) return Error("User not found");
                found = _promocodes.Where(item => (bool)item["can_be_applied"] && (number == null || string.Equals((string)item["number"], number, StringComparison.OrdinalIgnoreCase)));
                break;
            default:
                return NotFound();
        }

        return Ok(new { promocodes = found.Select(item => new { number = item["number"], can_be_applied = item["can_be_applied"] }) });
    }

    /// <summary>
    /// New prices after the promocodes' discount, the points the purchase would earn, and how many points the guest
    /// may spend on it (a share of the cart, no more than the balance).
    /// </summary>
    private Reply Calc(System.Collections.Specialized.NameValueCollection form, User user)
    {
        if (form["user_phone"] != null && user == null) return Error("User not found");
        if (!TryReadCart(form["cart"], out var cart)) return Error("Invalid cart");

        var codes = ReadPromocodes(form["promocodes"], out var discount, out var badCode);
        if (badCode != null) return Error($"Promocode {badCode} can not be applied");

        var positions = cart.Select(item =>
        {
            var price = (decimal)item.Value["price"];
            var newPrice = Math.Round(price * (100 - discount) / 100, 2);
            return new
            {
                num = int.Parse(item.Key),
                product = new { sku = (string)item.Value["sku"] },
                quantity = (decimal?)item.Value["quantity"] ?? 1,
                price,
                new_price = newPrice,
                discount_points = 0,
                discount_points_max = Math.Floor(newPrice * _maxWriteoffPercent / 100),
                points_rate = _pointsRate,
                points = Math.Floor(newPrice * _pointsRate)
            };
        }).ToList();

        var totalPrice = positions.Sum(item => item.new_price);
        var maxPoints = (int)positions.Sum(item => item.discount_points_max);
        var textBlocks = new List<object>();
        if (user != null) textBlocks.Add(new { value = $"Баланс гостя: {user.Points} баллов" });
        textBlocks.AddRange(codes.Select(item => new { value = $"Промокод {item}: скидка {discount}%" }));

        return Ok(new
        {
            cart = new
            {
                positions,
                positions_count = positions.Count,
                total_price = totalPrice,
                total_points = (int)positions.Sum(item => item.points),
                total_discount_points_max = maxPoints,
                total_discount_points_max_for_user = user == null ? 0 : Math.Min(maxPoints, user.Points),
                text_blocks = textBlocks
            },
            possible_marketing_actions = user == null
                ? Enumerable.Empty<JObject>()
                : _actions.Where(item => user.Actions.TryGetValue((string)item["name"], out var balance) && ((int?)balance["remaining_count"] ?? 0) > 0),
            marketing_actions_applied = Enumerable.Empty<object>()
        });
    }

    /// <summary>
    /// A paid purchase: the points param (or the calc's) is spent from the guest's balance, and the guest earns
    /// points on what is left to pay.
    /// </summary>
    private Reply NewPurchase(System.Collections.Specialized.NameValueCollection form, User user, string departmentId)
    {
        var orderNum = form["order_num"];
        if (string.IsNullOrWhiteSpace(orderNum)) return Error("order_num is required");
        if (_purchases.ContainsKey(orderNum)) return Error("Purchase with this order_num already exists");
        if ((form["user_phone"] != null || form["card"] != null) && user == null) return Error("User not found");

        decimal price;
        int spent;
        if (form["calc_id"] != null)
        {
            var calc = _calcs.FirstOrDefault(item => (string)item["id"] == form["calc_id"]);
            if (calc == null) return Error("Calc not found");

            price = (decimal)calc["price"];
            spent = (int)calc["points"];
            user ??= FindUser((string)calc["user_phone"], null);
        }
        else
        {
            if (!TryReadCart(form["cart"], out var cart)) return Error("Invalid cart");

            ReadPromocodes(form["promocodes"], out var discount, out var badCode);
            if (badCode != null) return Error($"Promocode {badCode} can not be applied");

            price = cart.Sum(item => Math.Round((decimal)item.Value["price"] * (100 - discount) / 100, 2));
            spent = int.TryParse(form["points"], out var points) ? points : 0;
        }

        if (spent < 0 || spent > price || (spent > 0 && (user == null || spent > user.Points))) return Error("Not enough points");

        var earned = user == null ? 0 : (int)Math.Floor((price - spent) * _pointsRate);
        var purchase = new Purchase { Id = (++_lastId).ToString(), OrderNum = orderNum, User = user, Price = price, Earned = earned, Spent = spent, Date = DateTimeOffset.Now };
        _purchases[orderNum] = purchase;
        if (user != null)
        {
            user.Points += earned - spent;
            user.TotalSpent += spent;
            user.History.Add(new JObject
            {
                ["action"] = "purchase",
                ["action_date"] = purchase.Date,
                ["is_completed"] = form["paid"] == "1",
                ["order_num"] = orderNum,
                ["name"] = "Покупка",
                ["points_delta"] = earned,
                ["debited_points_delta"] = -spent,
                ["price"] = price,
                ["store_department_id"] = int.Parse(departmentId)
            });
        }

        return Ok(new
        {
            purchase = new
            {
                id = purchase.Id,
                order_num = orderNum,
                user_id = user?.Id,
                price,
                points_delta = earned - spent,
                is_completed = form["paid"] == "1",
                purchase_date = purchase.Date,
                store_department_id = departmentId
            }
        });
    }

    /// <summary>The purchase is removed and its points go back: earned points are taken, spent ones returned.</summary>
    private Reply DeletePurchase(string orderNum)
    {
        if (orderNum == null || !_purchases.TryGetValue(orderNum, out var purchase)) return Error("Purchase not found");

        _purchases.Remove(orderNum);
        if (purchase.User != null)
        {
            purchase.User.Points += purchase.Spent - purchase.Earned;
            purchase.User.TotalSpent -= purchase.Spent;
            purchase.User.History.RemoveAll(item => (string)item["order_num"] == orderNum);
        }

        return Ok(new { id = purchase.Id, order_num = orderNum });
    }

    private static bool TryReadCart(string json, out List<KeyValuePair<string, JToken>> cart)
    {
        cart = null;
        try
        {
            cart = JObject.Parse(json ?? string.Empty).Properties().Select(item => new KeyValuePair<string, JToken>(item.Name, item.Value)).ToList();
            return cart.All(item => int.TryParse(item.Key, out _) && item.Value["price"] != null);
        }
        catch (JsonException)
        {
            return false;
        }
    }

    /// <summary>The known, applicable codes of a JSON array (blanks skipped), with their summed discount.</summary>
    private List<string> ReadPromocodes(string json, out decimal discount, out string badCode)
    {
        var codes = string.IsNullOrWhiteSpace(json) ? new List<string>() : JArray.Parse(json).Values<string>().Where(item => !string.IsNullOrWhiteSpace(item)).ToList();
        var found = codes.Select(code => _promocodes.FirstOrDefault(item => string.Equals((string)item["number"], code, StringComparison.OrdinalIgnoreCase))).ToList();
        badCode = codes.Where((code, index) => found[index] == null || !(bool)found[index]["can_be_applied"]).FirstOrDefault();
        discount = Math.Min(100, found.Where(item => item != null).Sum(item => (decimal)item["discount_percent"]));
        return codes;
    }

    private User FindUser(string phone, string card) =>
        phone != null ? _users.FirstOrDefault(item => item.Phone == phone)
        : card != null ? _users.FirstOrDefault(item => item.Card == card)
        : null;

    private static object UserJson(User user, bool history) => new
    {
        id = user.Id,
        phone = user.Phone,
        origin_user_id = user.OriginUserId,
        first_name = user.FirstName,
        middle_name = user.MiddleName,
        last_name = user.LastName,
        sex = user.Sex,
        birth_date = user.BirthDate,
        points = new { confirmed = user.Points, unconfirmed = 0, spent = user.TotalSpent, spent_extra = 0, total = user.Points + user.TotalSpent },
        history = history ? user.History : null
    };

    private static Reply Ok(object content)
    {
        var json = JObject.FromObject(content);
        json["status"] = "ok";
        return Json(json);
    }

    private static Reply Error(string message) => Json(new { status = "error", message });

    private sealed class Department
    {
        public string Id { get; set; }
        public string Key { get; set; }
        public string Pin { get; set; }
    }

    private sealed class Tag
    {
        public string Name { get; set; }
        public string Kind { get; set; }
        [JsonProperty("days_ago")] public int DaysAgo { get; set; }
        [JsonIgnore] public DateTimeOffset CreateDate { get; set; }
    }

    private sealed class User
    {
        public string Id { get; set; }
        public string Phone { get; set; }
        public string Card { get; set; }
        [JsonProperty("origin_user_id")] public string OriginUserId { get; set; }
        [JsonProperty("first_name")] public string FirstName { get; set; }
        [JsonProperty("middle_name")] public string MiddleName { get; set; }
        [JsonProperty("last_name")] public string LastName { get; set; }
        public int Sex { get; set; }
        [JsonProperty("birth_date")] public string BirthDate { get; set; }
        public int Points { get; set; }
        public int TotalSpent { get; set; }
        public List<Tag> Tags { get; set; } = new List<Tag>();
        public Dictionary<string, string> Attributes { get; set; } = new Dictionary<string, string>();
        public Dictionary<string, JObject> Actions { get; set; } = new Dictionary<string, JObject>();
        public Dictionary<string, string> CustomVars { get; set; } = new Dictionary<string, string>();
        public List<JObject> History { get; set; } = new List<JObject>();
    }

    private sealed class Purchase
    {
        public string Id { get; set; }
        public string OrderNum { get; set; }
        public User User { get; set; }
        public decimal Price { get; set; }
        public int Earned { get; set; }
        public int Spent { get; set; }
        public DateTimeOffset Date { get; set; }
    }
}
