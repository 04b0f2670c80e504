// Stands in for the front terminal's operation service (IOperationService) handed to plug-ins: reads
// give fresh snapshots of the in-memory terminal's records; changes go through the terminal (Terminal.cs),
// which fires the notifications. The licence server behind the terminal always refuses, so
// RegisterPaymentSystem and RegisterChequeTaskProcessor throw LicenseRestrictionException.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Search;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.UI;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    public sealed class OperationService : IOperationService
    {
        private readonly Terminal _terminal;

        /// true for the operation service handed to the order editor's handlers: it may change the order open in the editor
        public bool IsEditor { get; }

        public OperationService(Terminal terminal, bool isEditor)
        {
            _terminal = terminal;
            IsEditor = isEditor;
        }

        private TerminalData Data => _terminal.Data;

        private static void RequireCredentials(ICredentials credentials)
        {
            if (!(credentials is Credentials))
                throw new AuthenticationException("Нет прав на операцию: пользователь не авторизован");
        }

        private Order Change(IOrder order, ICredentials credentials, Action<Order> change)
        {
            RequireCredentials(credentials);
            return _terminal.ChangeOrder(order.Id, IsEditor, change);
        }

        // ---- security ----
        public ICredentials AuthenticateByPin(string pin) => _terminal.TryAuthenticate(pin) ?? throw new AuthenticationException("Неверный PIN-код");

        // ---- registration: the licence server always refuses ----
        public IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool flag) => RefuseLicence("платёжной системы " + paymentSystem?.PaymentSystemKey);
        public IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentSystem, bool flag) => RefuseLicence("платёжной системы " + paymentSystem?.PaymentSystemKey);
        public IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor) => RefuseLicence("обработчика чеков " + processor?.GetType().Name);

        private IDisposable RefuseLicence(string what)
        {
            _terminal.Show($"[licence] регистрация {what}: сервер лицензий отказал");
            throw new LicenseRestrictionException($"Регистрация {what}: сервер лицензий отказал");
        }

        // ---- UI hooks ----
        public IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback)
        {
            var button = (caption, callback);
            lock (_terminal.Sync) _terminal.MenuButtons.Add(button);
            _terminal.Show($"[button] в меню плагинов: {caption}");
            return new Unsubscriber(() => { lock (_terminal.Sync) _terminal.MenuButtons.Remove(button); });
        }

        public IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback)
        {
            var button = (caption, callback);
            lock (_terminal.Sync) _terminal.EditButtons.Add(button);
            _terminal.Show($"[button] на экране заказа: {caption}");
            return new Unsubscriber(() => { lock (_terminal.Sync) _terminal.EditButtons.Remove(button); });
        }

        /// <summary>
        /// These messages are only recorded with their kind and plug-in name, and duration is
        /// ignored. The terminal shows them on its screen to the user.
        /// </summary>
        public void AddNotificationMessage(string notificationMessage, string pluginName, TimeSpan? duration = null) => _terminal.RecordMessage("notification", notificationMessage, pluginName);
        public void AddErrorMessage(string message, string pluginName, TimeSpan? duration = null) => _terminal.RecordMessage("error", message, pluginName);
        public void AddWarningMessage(string message, string pluginName, TimeSpan? duration = null) => _terminal.RecordMessage("warning", message, pluginName);

        // ---- orders ----
        public IOrder GetOrderById(Guid orderId) => _terminal.GetOrder(orderId);

        public IReadOnlyList<IOrder> GetOrders(bool a = false, bool b = false)
        {
            lock (_terminal.Sync) return _terminal.Orders.Select(o => (IOrder)o.Clone()).ToList();
        }

        public IOrder GetPastOrder(Guid orderId, int orderNumber)
        {
            lock (_terminal.Sync)
                return _terminal.Orders.FirstOrDefault(o => o.Id == orderId && o.Number == orderNumber)?.Clone() ?? throw new EntityNotFoundException();
        }

        /// Runs the editor on the order open in the order editor; NotSupportedException when none is open.
        public void TryEditCurrentOrder(Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> editor)
        {
            var orderId = _terminal.CurrentOrderId ?? throw new NotSupportedException("Нет заказа, открытого в редакторе");
            editor((_terminal.GetOrder(orderId), _terminal.EditorOperations, _terminal.ViewManager));
        }

        public IEditSession CreateEditSession() => new EditSession(_terminal);

        public ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession)
        {
            RequireCredentials(credentials);
            return ((EditSession)editSession).Submit(IsEditor);
        }

        public string TryGetOrderExternalDataByKey(IOrder order, string key)
        {
            lock (_terminal.Sync)
                return _terminal.FindOrder(order.Id).ExternalData.TryGetValue(key, out var value) ? value : null;
        }

        public void AddOrderGuest(Guid guestId, string guestName, IOrder order, ICredentials credentials) =>
            Change(order, credentials, o => { Terminal.RequireNew(o); o.GuestItems.Add(new GuestItem { Id = guestId, Name = guestName }); });

        public void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials) =>
            Change(order, credentials, o =>
            {
                Terminal.RequireNew(o);
                if (o.ProductItems.Any(i => !i.Deleted && i.GuestId == guest.Id))
                    throw new ConstraintViolationException();
                if (o.GuestItems.RemoveAll(g => g.Id == guest.Id) == 0)
                    throw new EntityNotFoundException();
            });

        public void AddClientToOrder(ICredentials credentials, IOrder order, IClient client)
        {
            if (client == null) throw new ArgumentNullException(nameof(client));
            Change(order, credentials, o => { if (!o.Customers.Contains(client.Id)) o.Customers.Add(client.Id); });
        }

        public void RemoveOrderClient(ICredentials credentials, IOrder order, IClient client) =>
            Change(order, credentials, o => o.Customers.Remove(client.Id));

        public IPaymentItem AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var item = new PaymentItem { Id = Guid.NewGuid(), Sum = sum, Type = FindPaymentType(paymentType.Id), IsExternal = false, AdditionalData = additionalData };
            Change(order, credentials, o => { Terminal.RequireNew(o); o.PaymentItems.Add(item.Clone()); });
            return item.Clone();
        }

        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object paymentAdditionalData, object itemData, IPaymentType paymentType, IOrder order, ICredentials credentials)
        {
            var item = new PaymentItem { Id = Guid.NewGuid(), Sum = sum, Type = FindPaymentType(paymentType.Id), IsExternal = true, IsProcessed = isProcessed, AdditionalData = paymentAdditionalData };
            Change(order, credentials, o => { Terminal.RequireNew(o); o.PaymentItems.Add(item.Clone()); });
            return item.Clone();
        }

        public void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, object a, object b) =>
            Change(order, credentials, o =>
            {
                Terminal.RequireNew(o);
                var payment = o.PaymentItems.FirstOrDefault(p => p.Id == paymentItem.Id) ?? throw new EntityNotFoundException();
                payment.IsProcessed = true;
                payment.IsPrepay = true;
            });

        public void PayOrder(ICredentials credentials, IOrder order)
        {
            Change(order, credentials, _terminal.CloseCore);
        }

        /// <summary>
        /// The printer selection mode is ignored and no cheque is printed. The bill text is only
        /// recorded, while the terminal prints the bill cheque on a printer.
        /// </summary>
        public void PrintBillCheque(ICredentials credentials, IOrder order, PrinterSelectionMode printerSelectionMode)
        {
            string text = null;
            Change(order, credentials, o =>
            {
                Terminal.RequireNew(o);
                o.BillTime = DateTime.Now;
                text = "Пречек\n" + _terminal.OrderText(o);
            });
            _terminal.RecordPrint("bill", order.Id, text);
        }

        public void PrintOrderItems(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items)
        {
            var ids = items.Select(i => i.Id).ToList();
            Change(order, credentials, o => { Terminal.RequireNew(o); _terminal.PrintToKitchen(o, ids); });
        }

        public void StartProductsCooking(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items)
        {
            var ids = items.Select(i => i.Id).ToList();
            Change(order, credentials, o =>
            {
                foreach (var item in o.ProductItems.Where(i => ids.Contains(i.Id)))
                {
                    item.Status = OrderItemStatus.CookingStarted;
                    item.CookingStartTime = item.CookingStartTime ?? DateTime.Now;
                }
            });
        }

        // ---- kitchen ----
        public IReadOnlyList<IKitchenOrder> GetKitchenOrders()
        {
            lock (_terminal.Sync) return _terminal.KitchenOrders.Select(k => (IKitchenOrder)k.Clone()).ToList();
        }

        public void ChangeKitchenOrderItemsProcessingStatus(IKitchenOrder kitchenOrder, IEnumerable<IKitchenOrderItem> items, IEnumerable<IKitchenOrderModifierItem> modifiers, KitchenOrderItemProcessingStatus status)
        {
            var changes = new List<KitchenStatusChange>();
            lock (_terminal.Sync)
            {
                var stored = _terminal.KitchenOrders.FirstOrDefault(k => k.Id == kitchenOrder.Id) ?? throw new EntityNotFoundException();
                foreach (var id in items.Select(i => i.Id))
                {
                    var item = stored.ProductItems.FirstOrDefault(i => i.Id == id) ?? throw new EntityNotFoundException();
                    item.ProcessingStatus = status;
                    changes.Add(new KitchenStatusChange(stored.BaseOrderId, item.Id, item.ProductName, status));
                }
            }
            changes.ForEach(_terminal.RecordKitchenStatus);
        }

        // ---- payments ----
        public IReadOnlyList<IPaymentType> GetPaymentTypes() => Data.PaymentTypes.ToList();

        public string GetPaymentSystemKey(IPaymentType paymentType) => FindPaymentType(paymentType.Id).PaymentSystemKey;

        private PaymentType FindPaymentType(Guid id) => Data.PaymentTypes.FirstOrDefault(p => p.Id == id) ?? throw new EntityNotFoundException();

        // ---- assortment ----
        public IReadOnlyList<IProduct> GetAllProducts() => Data.Products.ToList();
        public IProduct GetProductById(Guid productId) => Data.FindProduct(productId);
        public IProduct TryGetProductById(Guid productId) => Data.Products.FirstOrDefault(p => p.Id == productId);
        public IProductGroup GetProductGroupById(Guid productGroupId) => Data.Groups.FirstOrDefault(g => g.Id == productGroupId) ?? throw new EntityNotFoundException();
        public IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product) => Data.GroupModifiers.Where(m => m.ProductIds.Contains(product.Id)).ToList();
        public bool IsProductSellingRestricted(IProduct product) => Data.FindProduct(product.Id).IsSellingRestricted;

        // ---- clients ----
        public IClient GetClientById(Guid clientId) => TryGetClientById(clientId) ?? throw new EntityNotFoundException();

        public IClient TryGetClientById(Guid clientId)
        {
            lock (_terminal.Sync) return Data.Clients.FirstOrDefault(c => c.Id == clientId);
        }

        public IClient TryGetClientByPhone(ICredentials credentials, string phone)
        {
            RequireCredentials(credentials);
            lock (_terminal.Sync) return Data.Clients.FirstOrDefault(c => c.Phones.Any(p => SamePhone(p.Value, phone)));
        }

        /// <summary>
        /// The search type and fields are ignored here. A client matches only when the digits of
        /// one of its main phones equal the digits of the value. The terminal instead searches by
        /// the given type and fields.
        /// </summary>
        public IReadOnlyList<IClient> SearchClients(ICredentials credentials, string value, SearchType searchType, ClientFields fields)
        {
            RequireCredentials(credentials);
            lock (_terminal.Sync) return Data.Clients.Where(c => c.Phones.Any(p => p.IsMain && SamePhone(p.Value, value))).ToList();
        }

        private static bool SamePhone(string a, string b) =>
            a != null && b != null && new string(a.Where(char.IsDigit).ToArray()) == new string(b.Where(char.IsDigit).ToArray());

        // ---- organisation ----
        public ITerminal GetHostTerminal() => Data.HostTerminal;
        public IRestaurant GetHostRestaurant() => Data.Restaurant;
        public ITerminalsGroup GetHostTerminalsGroup() => Data.TerminalsGroup;
        public ITerminalSettings GetHostTerminalSettings() => Data.Settings;
        public IReadOnlyList<ITable> GetTables() => Data.Tables.ToList();
        public IReadOnlyList<IRestaurantSection> GetRestaurantSections() => Data.Sections.ToList();
        public IReadOnlyList<IUser> GetUsers() => Data.Users.ToList();

        // ---- printing ----
        public IDocumentPrinter TryGetDocumentPrinter(string printerName, bool b) => new DocumentPrinter { Name = printerName ?? "Принтер чеков" };

        /// <summary>
        /// The printer argument is ignored and nothing reaches a device. The document's text is
        /// only recorded as a "document" print, whereas the terminal prints the document on the
        /// given printer.
        /// </summary>
        public void Print(IDocumentPrinter printer, Document document, bool flag) =>
            _terminal.RecordPrint("document", null, DocumentText(document?.Markup));

        /// The markup's text, one line per element holding text; "line" as a rule, "np" as an empty line, "qrcode" as [QR …].
        private static string DocumentText(XElement markup)
        {
            if (markup == null) return "";
            var lines = markup.DescendantsAndSelf()
                .Select(e =>
                {
                    var text = string.Concat(e.Nodes().OfType<XText>().Select(t => t.Value)).Trim();
                    switch (e.Name.LocalName)
                    {
                        case "line": return new string('-', 32);
                        case "np": return "";
                        case "qrcode": return $"[QR {text}]";
                        default: return text.Length > 0 ? text : null;
                    }
                })
                .Where(line => line != null);
            return string.Join("\n", lines);
        }
    }
}
