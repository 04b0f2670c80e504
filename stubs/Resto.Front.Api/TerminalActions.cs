// Stands in for what a cashier does at the front terminal (the screens of the terminal): the cashier
// actions of Resto.Front.Api.Stand.Terminal, listed at the top of Terminal.cs. Each action changes the
// in-memory records and fires the terminal's notifications synchronously on the caller's thread.
using System;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    public sealed partial class Terminal
    {
        public IOrder CreateOrder(int? tableNumber = null)
        {
            Order order;
            lock (Sync)
            {
                var table = tableNumber == null ? null : Data.Tables.FirstOrDefault(t => t.Number == tableNumber) ?? throw new ArgumentException($"Нет стола {tableNumber}");
                order = NewOrder(new Order { Id = Guid.NewGuid() }, table);
                order.GuestItems.Add(new GuestItem { Id = Guid.NewGuid(), Name = "Гость 1" });
                Orders.Add(order);
            }
            Show($"[order] создан заказ №{order.Number}, id {order.Id}");
            FireOrderChanged(order);
            return GetOrder(order.Id);
        }

        public IOrder AddProduct(Guid orderId, string productNumber, decimal amount = 1, params string[] modifierNumbers)
        {
            var product = Data.FindProductByNumber(productNumber);
            var modifiers = (modifierNumbers ?? new string[0]).Select(Data.FindProductByNumber).ToList();
            ChangeOrder(orderId, true, order =>
            {
                var itemId = Guid.NewGuid();
                AddProductItem(order, itemId, product, amount, null, null);
                var item = order.ProductItems.Last();
                foreach (var modifier in modifiers)
                {
                    var group = Data.GroupModifiers.FirstOrDefault(m => m.ProductIds.Contains(product.Id) && m.Items.Any(x => x.Product.Id == modifier.Id))
                        ?? throw new ArgumentException($"{modifier.Name} не модификатор блюда {product.Name}");
                    item.Modifiers.Add(new ModifierItem { Id = Guid.NewGuid(), Product = modifier, ProductGroup = group.ProductGroup, Amount = 1, Price = modifier.Price });
                }
            });
            return GetOrder(orderId);
        }

        public IOrder AddPayment(Guid orderId, string paymentTypeName, decimal? sum = null)
        {
            var type = Data.PaymentTypes.FirstOrDefault(p => string.Equals(p.Name, paymentTypeName, StringComparison.OrdinalIgnoreCase))
                ?? Data.PaymentTypes.FirstOrDefault(p => p.PaymentSystemKey == paymentTypeName)
                ?? throw new ArgumentException($"Нет типа оплаты {paymentTypeName}");
            var changed = ChangeOrder(orderId, true, order =>
            {
                RequireNew(order);
                var itemSum = sum ?? Math.Max(0m, order.ResultSum - order.PaymentsSum);
                order.PaymentItems.Add(new PaymentItem { Id = Guid.NewGuid(), Sum = itemSum, Type = type, IsExternal = type.Kind == PaymentTypeKind.External });
            });
            if (_paymentScreenOrderId == orderId)
                FirePaymentScreenUpdated(changed);
            return GetOrder(orderId);
        }

        private void FirePaymentScreenUpdated(Order order) =>
            Notifications.PaymentScreenUpdatedSubject.Fire((new PaymentScreenUpdatedContext { OrderId = order.Id, Payments = order.Clone().Payments }, ViewManager));

        public bool OpenPaymentScreen(Guid orderId)
        {
            var order = GetOrder(orderId);
            lock (Sync) CurrentOrderId = orderId;
            Show($"[screen] переход к оплате заказа №{order.Number}");
            try
            {
                Notifications.NavigatingToPaymentScreenSubject.Fire((order, PointOfSale, EditorOperations, ViewManager, new NavigatingToPaymentScreenOperationContext()));
            }
            catch (OperationCanceledException e)
            {
                Show($"[screen] переход к оплате отменён плагином: {e.Message}");
                return false;
            }
            lock (Sync) _paymentScreenOrderId = orderId;
            Show($"[screen] экран оплаты заказа №{order.Number}");
            Order current;
            lock (Sync) current = FindOrder(orderId).Clone();
            FirePaymentScreenUpdated(current);
            return true;
        }

        public IOrder CloseOrder(Guid orderId)
        {
            var closed = ChangeOrder(orderId, true, CloseCore);
            Show($"[order] заказ №{closed.Number} закрыт");
            if (CurrentOrderId == orderId)
                CloseOrderEditor();
            return GetOrder(orderId);
        }

        public IOrder StornoOrder(Guid orderId)
        {
            var storned = ChangeOrder(orderId, true, order =>
            {
                if (order.Status != OrderStatus.Closed)
                    throw new ConstraintViolationException();
                order.Status = OrderStatus.Deleted;
                order.Storned = true;
            });
            Show($"[order] заказ №{storned.Number} сторнирован");
            Notifications.OrderStornedSubject.Fire((storned.Clone(), Guid.NewGuid(), Cashier));
            return GetOrder(orderId);
        }

        public bool DeleteOrder(Guid orderId)
        {
            var order = GetOrder(orderId);
            try
            {
                Notifications.BeforeDeleteOrderSubject.Fire((order, Cashier, ViewManager));
            }
            catch (OperationCanceledException e)
            {
                Show($"[order] удаление заказа №{order.Number} отменено плагином: {e.Message}");
                return false;
            }
            ChangeOrder(orderId, true, o => { RequireNew(o); o.Status = OrderStatus.Deleted; });
            Show($"[order] заказ №{order.Number} удалён");
            if (CurrentOrderId == orderId)
                CloseOrderEditor();
            return true;
        }

        public void OpenOrder(Guid orderId)
        {
            var order = GetOrder(orderId);
            lock (Sync)
            {
                CurrentOrderId = orderId;
                _paymentScreenOrderId = null;
            }
            Show($"[screen] заказ №{order.Number} открыт в редакторе");
            Notifications.ScreenChangedSubject.Fire(new OrderEditScreen { Order = order });
        }

        public void CloseOrderEditor()
        {
            lock (Sync)
            {
                CurrentOrderId = null;
                _paymentScreenOrderId = null;
            }
            Show("[screen] список заказов");
            Notifications.ScreenChangedSubject.Fire(new OtherScreen { Name = "Orders" });
        }

        /// Presses the plug-in button with this caption (the occurrence-th one when several share it; plug-ins menu
        /// buttons first, then order-edit buttons, each in the order they were added).
        public void PressButton(string caption, int occurrence = 1)
        {
            Action<(UI.IViewManager vm, IReceiptPrinter printer)> menuCallback = null;
            Action<(IOrder order, IOperationService os, UI.IViewManager vm)> editCallback = null;
            lock (Sync)
            {
                var menu = MenuButtons.Where(b => b.Caption == caption).Select(b => b.Callback).ToList();
                var edit = EditButtons.Where(b => b.Caption == caption).Select(b => b.Callback).ToList();
                if (occurrence >= 1 && occurrence <= menu.Count) menuCallback = menu[occurrence - 1];
                else if (occurrence > menu.Count && occurrence <= menu.Count + edit.Count) editCallback = edit[occurrence - menu.Count - 1];
            }
            Show($"[button] нажата: {caption}" + (occurrence == 1 ? "" : $" #{occurrence}"));
            if (menuCallback != null)
                menuCallback((ViewManager, ReceiptPrinter));
            else if (editCallback != null)
                editCallback((GetOrder(CurrentOrderId ?? throw new InvalidOperationException("Кнопка экрана заказа: нет открытого заказа")), EditorOperations, ViewManager));
            else
                throw new ArgumentException($"Нет кнопки «{caption}» #{occurrence}. Кнопки: {string.Join("; ", PluginMenuButtons.Concat(OrderEditButtons))}");
        }

        public bool ScanBarcode(string barcode)
        {
            var order = GetOrder(CurrentOrderId ?? throw new InvalidOperationException("Штрихкод: нет открытого заказа"));
            var handled = Notifications.OrderEditBarcodeScannedChain.Fire((barcode, order, EditorOperations, ViewManager), result => result);
            Show($"[barcode] {barcode}: " + (handled ? "обработан плагином" : "не обработан"));
            return handled;
        }

        public void OpenCafeSession()
        {
            if (IsCafeSessionOpen) throw new InvalidOperationException("Кассовая смена уже открыта");
            Notifications.CafeSessionOpeningSubject.Fire((ReceiptPrinter, ViewManager));
            IsCafeSessionOpen = true;
            Show("[session] кассовая смена открыта");
        }

        public void CloseCafeSession()
        {
            if (!IsCafeSessionOpen) throw new InvalidOperationException("Кассовая смена не открыта");
            Notifications.CafeSessionClosingSubject.Fire((ReceiptPrinter, ViewManager));
            IsCafeSessionOpen = false;
            Show("[session] кассовая смена закрыта");
        }

        public IDeliveryOrder AddDeliveryOrder(string phone, params string[] productNumbers) => AddDeliveryOrder(phone, productNumbers, null);

        public IDeliveryOrder AddDeliveryOrder(string phone, string[] productNumbers, string originName, Guid? deliveryId = null)
        {
            var products = (productNumbers ?? new string[0]).Select(Data.FindProductByNumber).ToList();
            DeliveryOrder order;
            lock (Sync)
            {
                order = (DeliveryOrder)NewOrder(new DeliveryOrder
                {
                    Id = Guid.NewGuid(),
                    DeliveryId = deliveryId ?? Guid.NewGuid(),
                    ExpectedDeliverTime = DateTime.Now.AddHours(1),
                    Phone = phone,
                    OrderType = new OrderType { OrderServiceType = OrderServiceType.DeliveryByCourier },
                    Client = Data.Clients.FirstOrDefault(c => c.Phones.Any(p => p.Value == phone)),
                    OriginName = originName ?? "Call-центр",
                }, null);
                order.GuestItems.Add(new GuestItem { Id = Guid.NewGuid(), Name = "Гость 1" });
                if (order.Client != null) order.Customers.Add(order.Client.Id);
                foreach (var product in products)
                    AddProductItem(order, Guid.NewGuid(), product, 1, null, null);
                Orders.Add(order);
            }
            Show($"[delivery] создана доставка №{order.Number}, id {order.Id}");
            FireOrderChanged(order);
            return (IDeliveryOrder)GetOrder(order.Id);
        }

        public void ChangeCulture(string cultureName)
        {
            var before = Data.Settings.UICulture;
            var after = CultureInfo.GetCultureInfo(cultureName);
            Data.Settings.UICulture = after;
            Show($"[culture] {before} → {after}");
            Notifications.CurrentCultureChangedSubject.Fire((before, after));
        }

        public string ShowOrder(Guid orderId)
        {
            lock (Sync) return OrderText(FindOrder(orderId));
        }
    }
}
