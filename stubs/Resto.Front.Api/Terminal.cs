// Stands in for the front terminal itself (the host program behind Resto.Front.Api): a plain in-memory
// terminal that holds the catalogue, users, payment types, orders and delivery orders, fires the
// notifications, and records what it shows. Used by stubs/FrontHost and by the tests.
//
// Resto.Front.Api.Stand.Terminal — members:
//   static Terminal Start(string workingDirectory = null, string dataFile = null)
//       builds a fresh terminal from the data file (null = the embedded TerminalData.xml), creates
//       <workingDirectory>/Configs and <workingDirectory>/Data (null = a new folder under the temp
//       folder), sets Resto.Front.Api.PluginContext.{Operations,Notifications,Log,Services,Licensing,Integration}
//       and Terminal.Current.
//   static Terminal Current                        the last started terminal
//   string WorkingDirectory, ConfigsDirectory, DataStorageDirectory
//   OperationService Operations                    (= PluginContext.Operations)
//   OperationService EditorOperations              the operation service handed to handlers of the order editor
//                                                  (TryEditCurrentOrder, order-edit buttons, barcode, payment screen):
//                                                  it may change the order open in the editor
//   NotificationService Notifications              (= PluginContext.Notifications)
//   ViewManager ViewManager; ReceiptPrinter ReceiptPrinter; PointOfSale PointOfSale   (to hand to payment processors called directly)
//   ILog LogService; IPluginIntegrationService Integration; ILicensingService Licensing; IServiceProvider Services   (= PluginContext.*)
//   IUser Cashier; ICredentials Credentials        the cashier working at the terminal (first user of the data file)
//   Guid? CurrentOrderId                           the order open in the order editor (null = none)
//   bool IsCafeSessionOpen
//   IReadOnlyList<string> PluginMenuButtons, OrderEditButtons   captions of the plug-ins' buttons
//   -- cashier actions (all fire the notifications synchronously; a handler's exception reaches the caller) --
//   IOrder CreateOrder(int? tableNumber = null)                         new order with one guest (on a table by its number)
//   IOrder AddProduct(Guid orderId, string productNumber, decimal amount = 1, params string[] modifierNumbers)
//   IOrder AddPayment(Guid orderId, string paymentTypeName, decimal? sum = null)   type by name or key; sum null = what is left to pay
//   bool OpenPaymentScreen(Guid orderId)      opens the order in the editor, fires NavigatingToPaymentScreen (a handler
//                                              cancels by throwing OperationCanceledException → false), then PaymentScreenUpdated;
//                                              AddPayment fires PaymentScreenUpdated again while the payment screen is open
//   IOrder CloseOrder(Guid orderId)           pays the order (what is left to pay in cash), prints the items not yet
//                                              printed to the kitchen, status Closed, leaves the editor
//   IOrder StornoOrder(Guid orderId)          storno of a closed order: status Deleted, fires OrderStorned
//   bool DeleteOrder(Guid orderId)            fires BeforeDeleteOrder (cancel by throwing → false), status Deleted
//   void OpenOrder(Guid orderId)              opens the order in the editor (ScreenChanged with IOrderEditScreen)
//   void CloseOrderEditor()                   leaves the editor (ScreenChanged with a non-order screen)
//   void PressButton(string caption, int occurrence = 1)   a plug-ins menu button, or an order-edit button (needs an open
//                                              order); occurrence picks among buttons of one caption (menu ones first)
//   bool ScanBarcode(string barcode)          barcode scanned in the order editor (needs an open order); true = a plug-in handled it
//   void OpenCafeSession() / CloseCafeSession()   fire CafeSessionOpening / CafeSessionClosing
//   IDeliveryOrder AddDeliveryOrder(string phone, params string[] productNumbers)   fires DeliveryOrderChanged and OrderChanged
//   IDeliveryOrder AddDeliveryOrder(string phone, string[] productNumbers, string originName, Guid? deliveryId = null)
//                                              the same with its origin (null = "Call-центр") and delivery id (null = a new one)
//   void ChangeCulture(string cultureName)    fires CurrentCultureChanged
//   IOrder GetOrder(Guid orderId); IOrder LastOrder   snapshots (LastOrder = the order created last, null = none)
//   string ShowOrder(Guid orderId)            the order as text
//   void EnqueueAnswer(string answer) (+ int / bool overloads)   answer for the next view-manager dialog:
//        chooser = index (or item text), yes/no = "yes"/"no", keyboard = text, number input = number,
//        permission = PIN; "cancel" (or an empty queue) cancels the dialog
//   int PendingAnswers
//   -- recorded output --
//   event Action<string> Shown                every line the terminal shows, as it happens
//   IReadOnlyList<ShownMessage> Messages      notification/warning/error messages (Kind, Text, PluginName)
//   IReadOnlyList<string> Popups              view-manager dialogs and popups, as text
//   IReadOnlyList<PrintedDocument> Printed    printed documents (Kind: "document", "bill", "kitchen"; OrderId; Text)
//   IReadOnlyList<LogLine> LogLines           the plug-ins' log through PluginContext.Log (Level, Message, Exception)
//   IReadOnlyList<KitchenStatusChange> KitchenStatusChanges   kitchen-screen item status changes
//   PaymentDataContext (public class)         a payment's data bag, for calling payment processors directly
// The records behind the API interfaces (Order, DeliveryOrder, ProductItem, PaymentItem, PaymentType, Product, User
// with its Pin, Client, ...) are in namespace Resto.Front.Api.Stand.Entities (Entities.cs); the data file is
// TerminalData.xml (users and PINs, products with numbers, payment types with their payment-system keys, clients).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    public sealed partial class Terminal
    {
        public static Terminal Current { get; private set; }

        public string WorkingDirectory { get; private set; }
        public string ConfigsDirectory { get; private set; }
        public string DataStorageDirectory { get; private set; }

        public OperationService Operations { get; private set; }
        public OperationService EditorOperations { get; private set; }
        public NotificationService Notifications { get; } = new NotificationService();
        public ViewManager ViewManager { get; private set; }
        public ReceiptPrinter ReceiptPrinter { get; } = new ReceiptPrinter();
        public PointOfSale PointOfSale { get; } = new PointOfSale();
        public ILog LogService { get; private set; }
        public IPluginIntegrationService Integration { get; private set; }
        public ILicensingService Licensing { get; } = new LicensingService();
        public IServiceProvider Services { get; private set; }

        public IUser Cashier { get; private set; }
        public ICredentials Credentials { get; private set; }

        public event Action<string> Shown;

        internal readonly object Sync = new object();
        internal TerminalData Data;
        internal readonly List<Order> Orders = new List<Order>();
        internal readonly List<KitchenOrder> KitchenOrders = new List<KitchenOrder>();
        private readonly Queue<string> _answers = new Queue<string>();
        private readonly List<ShownMessage> _messages = new List<ShownMessage>();
        private readonly List<string> _popups = new List<string>();
        private readonly List<PrintedDocument> _printed = new List<PrintedDocument>();
        private readonly List<LogLine> _logLines = new List<LogLine>();
        private readonly List<KitchenStatusChange> _kitchenStatusChanges = new List<KitchenStatusChange>();
        internal readonly List<(string Caption, Action<(UI.IViewManager vm, IReceiptPrinter printer)> Callback)> MenuButtons = new List<(string, Action<(UI.IViewManager, IReceiptPrinter)>)>();
        internal readonly List<(string Caption, Action<(IOrder order, IOperationService os, UI.IViewManager vm)> Callback)> EditButtons = new List<(string, Action<(IOrder, IOperationService, UI.IViewManager)>)>();
        private int _lastOrderNumber;
        private Guid? _paymentScreenOrderId;

        public Guid? CurrentOrderId { get; private set; }
        public bool IsCafeSessionOpen { get; private set; }

        public static Terminal Start(string workingDirectory = null, string dataFile = null)
        {
            var terminal = new Terminal();
            terminal.Data = TerminalData.Load(dataFile);
            terminal.WorkingDirectory = Directory.CreateDirectory(workingDirectory ?? Path.Combine(Path.GetTempPath(), "front-terminal", DateTime.Now.ToString("yyyyMMdd-HHmmss") + "-" + Guid.NewGuid().ToString("N").Substring(0, 8))).FullName;
            terminal.ConfigsDirectory = Directory.CreateDirectory(Path.Combine(terminal.WorkingDirectory, "Configs")).FullName;
            terminal.DataStorageDirectory = Directory.CreateDirectory(Path.Combine(terminal.WorkingDirectory, "Data")).FullName;
            terminal.Operations = new OperationService(terminal, false);
            terminal.EditorOperations = new OperationService(terminal, true);
            terminal.ViewManager = new ViewManager(terminal);
            terminal.LogService = new PluginLog(terminal);
            terminal.Integration = new PluginIntegrationService(terminal);
            terminal.Services = new ServiceProvider(terminal);
            terminal.Cashier = terminal.Data.Users.First();
            terminal.Credentials = new Credentials(terminal.Cashier);

            PluginContext.Operations = terminal.Operations;
            PluginContext.Notifications = terminal.Notifications;
            PluginContext.Log = terminal.LogService;
            PluginContext.Services = terminal.Services;
            PluginContext.Licensing = terminal.Licensing;
            PluginContext.Integration = terminal.Integration;
            Current = terminal;
            return terminal;
        }

        // ---------------- recorded output ----------------

        public IReadOnlyList<ShownMessage> Messages { get { lock (Sync) return _messages.ToList(); } }
        public IReadOnlyList<string> Popups { get { lock (Sync) return _popups.ToList(); } }
        public IReadOnlyList<PrintedDocument> Printed { get { lock (Sync) return _printed.ToList(); } }
        public IReadOnlyList<LogLine> LogLines { get { lock (Sync) return _logLines.ToList(); } }
        public IReadOnlyList<KitchenStatusChange> KitchenStatusChanges { get { lock (Sync) return _kitchenStatusChanges.ToList(); } }
        public IReadOnlyList<string> PluginMenuButtons { get { lock (Sync) return MenuButtons.Select(b => b.Caption).ToList(); } }
        public IReadOnlyList<string> OrderEditButtons { get { lock (Sync) return EditButtons.Select(b => b.Caption).ToList(); } }

        internal void Show(string line) => Shown?.Invoke(line);

        internal void RecordMessage(string kind, string text, string pluginName)
        {
            var message = new ShownMessage(kind, text, pluginName);
            lock (Sync) _messages.Add(message);
            Show(message.ToString());
        }

        internal void RecordPopup(string text)
        {
            lock (Sync) _popups.Add(text);
            Show("[popup] " + text);
        }

        internal void RecordPrint(string kind, Guid? orderId, string text)
        {
            var document = new PrintedDocument(kind, orderId, text);
            lock (Sync) _printed.Add(document);
            Show(document.ToString());
        }

        internal void RecordLog(string level, string message, Exception exception)
        {
            var line = new LogLine(level, message, exception);
            lock (Sync) _logLines.Add(line);
            Show(line.ToString());
        }

        internal void RecordKitchenStatus(KitchenStatusChange change)
        {
            lock (Sync) _kitchenStatusChanges.Add(change);
            Show(change.ToString());
        }

        // ---------------- dialog answers ----------------

        public void EnqueueAnswer(string answer) { lock (Sync) _answers.Enqueue(answer); }
        public void EnqueueAnswer(int answer) => EnqueueAnswer(answer.ToString(CultureInfo.InvariantCulture));
        public void EnqueueAnswer(bool answer) => EnqueueAnswer(answer ? "yes" : "no");
        public int PendingAnswers { get { lock (Sync) return _answers.Count; } }

        internal string DequeueAnswer() { lock (Sync) return _answers.Count == 0 ? null : _answers.Dequeue(); }

        internal ICredentials TryAuthenticate(string pin)
        {
            var user = Data.Users.FirstOrDefault(u => u.Pin == pin);
            return user == null ? null : new Credentials(user);
        }

        // ---------------- order store ----------------

        internal Order FindOrder(Guid orderId) => Orders.FirstOrDefault(o => o.Id == orderId) ?? throw new EntityNotFoundException();

        public IOrder GetOrder(Guid orderId) { lock (Sync) return FindOrder(orderId).Clone(); }

        public IOrder LastOrder { get { lock (Sync) return Orders.LastOrDefault()?.Clone(); } }

        internal int NextOrderNumber() => ++_lastOrderNumber;

        /// Changes one order under the lock (on a copy, stored when the change succeeds), then fires the order's notifications.
        /// Only the cashier and the editor's operation service may change the order open in the editor.
        internal Order ChangeOrder(Guid orderId, bool mayEditCurrent, Action<Order> change)
        {
            Order changed;
            lock (Sync)
            {
                var stored = FindOrder(orderId);
                if (!mayEditCurrent && CurrentOrderId == orderId)
                    throw new EntityAlreadyInUseException();
                changed = stored.Clone();
                change(changed);
                Orders[Orders.IndexOf(stored)] = changed;
            }
            FlushPrints();
            FireOrderChanged(changed);
            return changed;
        }

        internal void FireOrderChanged(Order order)
        {
            if (order is DeliveryOrder delivery)
                Notifications.DeliveryOrderChangedSubject.Fire(new EntityChangedEventArgs<IDeliveryOrder> { Entity = (DeliveryOrder)delivery.Clone(), EventType = EntityEventType.Updated });
            Notifications.OrderChangedSubject.Fire(new EntityChangedEventArgs<IOrder> { Entity = order.Clone(), EventType = EntityEventType.Updated });
        }

        internal static void RequireNew(Order order)
        {
            if (order.Status != OrderStatus.New)
                throw new ConstraintViolationException();
        }

        internal Order NewOrder(Order order, Table table)
        {
            order.Number = NextOrderNumber();
            order.Status = OrderStatus.New;
            order.OpenTime = DateTime.Now;
            order.Cashier = Cashier;
            order.Waiter = Cashier;
            order.Table = table;
            return order;
        }

        internal void AddProductItem(Order order, Guid itemId, Data.Assortment.IProduct product, decimal amount, Guid? guestId, decimal? price)
        {
            RequireNew(order);
            var catalogueProduct = Data.FindProduct(product.Id);
            order.ProductItems.Add(new ProductItem
            {
                Id = itemId,
                Product = catalogueProduct,
                Amount = amount,
                Price = price ?? catalogueProduct.Price,
                GuestId = guestId ?? order.GuestItems.FirstOrDefault()?.Id ?? Guid.Empty,
                Status = OrderItemStatus.Added,
            });
        }

        /// Items not yet printed go to the kitchen: printed, cooking started, and put on the order's kitchen order.
        internal void PrintToKitchen(Order order, IEnumerable<Guid> itemIds)
        {
            var items = order.ProductItems.Where(i => !i.Deleted && itemIds.Contains(i.Id) && i.PrintTime == null).ToList();
            if (items.Count == 0) return;
            var now = DateTime.Now;
            foreach (var item in items)
            {
                item.PrintTime = now;
                item.Status = OrderItemStatus.CookingStarted;
            }
            var kitchenOrder = KitchenOrders.FirstOrDefault(k => k.BaseOrderId == order.Id);
            if (kitchenOrder == null)
                KitchenOrders.Add(kitchenOrder = new KitchenOrder { Id = Guid.NewGuid(), BaseOrderId = order.Id });
            kitchenOrder.ProductItems.AddRange(items.Select(i => new KitchenProductItem
            {
                Id = i.Id,
                ProductName = i.Product.Name,
                Modifiers = i.Modifiers.Select(m => (Data.Kitchen.IKitchenOrderModifierItem)new KitchenModifierItem { Id = m.Id, Deleted = m.Deleted }).ToList(),
            }));
            _pendingPrints.Add(("kitchen", order.Id, $"Кухня — заказ №{order.Number}\n" + string.Join("\n", items.Select(i => $"  {i.Product.Name} x {i.Amount:0.###}" + string.Concat(i.Modifiers.Select(m => $"\n    + {m.Product.Name} x {m.Amount:0.###}"))))));
        }

        private readonly List<(string Kind, Guid OrderId, string Text)> _pendingPrints = new List<(string, Guid, string)>();

        /// Records the documents printed while the lock was held.
        internal void FlushPrints()
        {
            List<(string Kind, Guid OrderId, string Text)> prints;
            lock (Sync)
            {
                prints = _pendingPrints.ToList();
                _pendingPrints.Clear();
            }
            foreach (var print in prints)
                RecordPrint(print.Kind, print.OrderId, print.Text);
        }

        /// Pays the order with its payments (all processed; what they leave to pay is paid in cash, as the
        /// test plug-in's example expects of PayOrder after part prepayments), prints the items not yet printed, status Closed.
        internal void CloseCore(Order order)
        {
            RequireNew(order);
            var left = order.ResultSum - order.PaymentsSum;
            if (left > 0)
                order.PaymentItems.Add(new PaymentItem { Id = Guid.NewGuid(), Sum = left, Type = Data.PaymentTypes.First(p => p.Kind == PaymentTypeKind.Cash) });
            PrintToKitchen(order, order.ProductItems.Select(i => i.Id).ToList());
            foreach (var payment in order.PaymentItems)
                payment.IsProcessed = true;
            order.Status = OrderStatus.Closed;
            order.CloseTime = DateTime.Now;
        }

        internal string OrderText(Order order)
        {
            var text = new StringBuilder();
            text.Append(order is DeliveryOrder ? "Доставка" : "Заказ").Append($" №{order.Number} [{order.Status}]");
            if (order.Table != null) text.Append($", стол {order.Table.Number}");
            if (order is DeliveryOrder d) text.Append($", тел. {d.Phone}");
            text.Append($", id {order.Id}");
            foreach (var guest in order.GuestItems)
                text.Append($"\n  Гость: {guest.Name}");
            foreach (var item in order.ProductItems.Where(i => !i.Deleted))
            {
                text.Append($"\n  {item.Product.Number} {item.Product.Name} x {item.Amount:0.###} = {item.ResultSum:0.00} [{item.Status}]");
                foreach (var modifier in item.Modifiers.Where(m => !m.Deleted))
                    text.Append($"\n    + {modifier.Product.Name} x {modifier.Amount:0.###}");
            }
            text.Append($"\n  Итого: {order.ResultSum:0.00}");
            foreach (var payment in order.PaymentItems)
                text.Append($"\n  Оплата: {payment.Type.Name} {payment.Sum:0.00}" + (payment.IsProcessed ? " (проведена)" : ""));
            foreach (var customer in order.Customers)
                text.Append($"\n  Клиент: {Data.Clients.FirstOrDefault(c => c.Id == customer)?.Name ?? customer.ToString()}");
            foreach (var data in order.ExternalData)
                text.Append($"\n  Данные {data.Key} = {data.Value}");
            return text.ToString();
        }
    }
}
