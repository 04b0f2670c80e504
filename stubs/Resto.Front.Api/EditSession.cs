// Stands in for the front terminal's edit sessions: changes are queued and applied together by
// SubmitChanges (on copies of the orders, stored only when every change succeeded); an order open in
// the order editor may only be changed through the editor's operation service, otherwise
// EntityAlreadyInUseException. New entities are placeholders (stubs) resolved from the result of the submit that created them.
using System;
using System.Collections.Generic;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.Exceptions;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    public sealed class EditSession : IEditSession
    {
        private readonly Terminal _terminal;
        private readonly List<Action<Changes>> _changes = new List<Action<Changes>>();
        private bool _submitted;

        public EditSession(Terminal terminal) { _terminal = terminal; }

        private sealed class Changes
        {
            public Terminal Terminal;
            public bool MayEditCurrent;
            public Dictionary<Guid, Order> Orders = new Dictionary<Guid, Order>();
            public List<Order> Created = new List<Order>();
            public List<Client> Clients = new List<Client>();

            public Order Get(IOrderStub stub)
            {
                var id = StubId(stub);
                if (Orders.TryGetValue(id, out var order)) return order;
                var stored = Terminal.FindOrder(id);
                if (!MayEditCurrent && Terminal.CurrentOrderId == id)
                    throw new EntityAlreadyInUseException();
                return Orders[id] = stored.Clone();
            }
        }

        private static Guid StubId(IOrderStub stub) => stub is IOrder order ? order.Id : stub is NewOrderStub newOrder ? newOrder.Id : throw new ArgumentException("Неизвестный заказ", nameof(stub));

        private static Guid? GuestId(IOrderGuestItemStub stub) => stub == null ? (Guid?)null : stub is IOrderGuestItem guest ? guest.Id : ((NewGuestStub)stub).Id;

        private void Add(Action<Changes> change)
        {
            if (_submitted) throw new InvalidOperationException("Сессия редактирования уже применена");
            _changes.Add(change);
        }

        public INewOrderStub CreateOrder(ITable table)
        {
            var stub = new NewOrderStub { Id = Guid.NewGuid(), Table = table == null ? null : _terminal.Data.Tables.FirstOrDefault(t => t.Id == table.Id) };
            Add(c =>
            {
                var order = c.Terminal.NewOrder(new Order { Id = stub.Id }, stub.Table);
                c.Orders[order.Id] = order;
                c.Created.Add(order);
            });
            return stub;
        }

        public IOrderGuestItemStub AddOrderGuest(string name, IOrderStub order)
        {
            var stub = new NewGuestStub { Id = Guid.NewGuid() };
            Add(c => { var o = c.Get(order); Terminal.RequireNew(o); o.GuestItems.Add(new GuestItem { Id = stub.Id, Name = name }); });
            return stub;
        }

        public INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest) =>
            AddOrderProductItem(Guid.NewGuid(), amount, product, order, guest, null, OrderItemCourse.NotAssigned, null);

        /// <summary>
        /// The course argument and the object argument are ignored, so the item never gets a
        /// course. The terminal puts the new item on the course it is given.
        /// </summary>
        public INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, object a, OrderItemCourse course, decimal? price)
        {
            var stub = new NewProductItemStub { Id = id };
            Add(c => c.Terminal.AddProductItem(c.Get(order), stub.Id, product, amount, GuestId(guest), price));
            return stub;
        }

        public void AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, INewOrderProductItemStub productItem)
        {
            Add(c =>
            {
                var o = c.Get(order);
                Terminal.RequireNew(o);
                var item = o.ProductItems.FirstOrDefault(i => i.Id == ((NewProductItemStub)productItem).Id) ?? throw new EntityNotFoundException();
                var modifier = c.Terminal.Data.FindProduct(product.Id);
                var group = productGroup == null ? null : c.Terminal.Data.Groups.FirstOrDefault(g => g.Id == productGroup.Id);
                var allowed = c.Terminal.Data.GroupModifiers.Any(m => m.ProductIds.Contains(item.Product.Id) && m.Items.Any(x => x.Product.Id == modifier.Id));
                if (!allowed)
                    throw new ConstraintViolationException();
                item.Modifiers.Add(new ModifierItem { Id = Guid.NewGuid(), Product = modifier, ProductGroup = group, Amount = amount, Price = modifier.Price });
            });
        }

        public void AddOrderExternalData(string key, string value, bool isPublic, IOrderStub order)
        {
            Add(c =>
            {
                var o = c.Get(order);
                o.ExternalData[key] = value;
                if (isPublic) o.PublicExternalDataKeys.Add(key); else o.PublicExternalDataKeys.Remove(key);
            });
        }

        public IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object paymentAdditionalData, object itemData, IPaymentType paymentType, IOrderStub order)
        {
            var type = _terminal.Data.PaymentTypes.FirstOrDefault(p => p.Id == paymentType.Id) ?? throw new EntityNotFoundException();
            var item = new PaymentItem { Id = Guid.NewGuid(), Sum = sum, Type = type, IsExternal = true, IsProcessed = isProcessed, AdditionalData = paymentAdditionalData };
            Add(c => { var o = c.Get(order); Terminal.RequireNew(o); o.PaymentItems.Add(item.Clone()); });
            return item.Clone();
        }

        public void DeleteExternalPaymentItem(IPaymentItem item, IOrderStub order) => DeletePaymentItem(item, order);

        public void DeletePaymentItem(IPaymentItem item, IOrderStub order)
        {
            Add(c =>
            {
                var o = c.Get(order);
                Terminal.RequireNew(o);
                if (o.PaymentItems.RemoveAll(p => p.Id == item.Id) == 0)
                    throw new EntityNotFoundException();
            });
        }

        public void ChangeDeliveryProblemComment(string comment, IDeliveryOrderStub order)
        {
            Add(c => { if (c.Get(order) is DeliveryOrder d) d.ProblemComment = comment; else throw new ArgumentException("Не доставка", nameof(order)); });
        }

        public void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub order)
        {
            Add(c => { if (c.Get(order) is DeliveryOrder d) d.HasProblem = hasProblem; else throw new ArgumentException("Не доставка", nameof(order)); });
        }

        public void CreateClient(Guid id, string name, IEnumerable<PhoneDto> phones, string cardNumber, DateTime date)
        {
            var phoneList = (phones ?? Enumerable.Empty<PhoneDto>()).Select(p => (IPhone)new Phone { IsMain = p.IsMain, Value = p.PhoneValue }).ToList();
            Add(c => c.Clients.Add(new Client { Id = id, Name = name, CardNumber = cardNumber, Birthday = date, Phones = phoneList }));
        }

        /// Applies every queued change, stores the changed orders and new clients, then fires OrderChanged for each changed order.
        internal ISubmittedEntities Submit(bool mayEditCurrent)
        {
            var changes = new Changes { Terminal = _terminal, MayEditCurrent = mayEditCurrent };
            lock (_terminal.Sync)
            {
                if (_submitted) throw new InvalidOperationException("Сессия редактирования уже применена");
                foreach (var change in _changes)
                    change(changes);
                foreach (var order in changes.Orders.Values)
                {
                    var index = _terminal.Orders.FindIndex(o => o.Id == order.Id);
                    if (index >= 0) _terminal.Orders[index] = order; else _terminal.Orders.Add(order);
                }
                _terminal.Data.Clients.AddRange(changes.Clients);
                _submitted = true;
            }
            foreach (var order in changes.Orders.Values)
                _terminal.FireOrderChanged(order);
            return new SubmittedEntities(_terminal, changes.Created);
        }

        private sealed class SubmittedEntities : ISubmittedEntities
        {
            private readonly Terminal _terminal;
            private readonly List<Order> _created;
            public SubmittedEntities(Terminal terminal, List<Order> created) { _terminal = terminal; _created = created; }
            public IOrder Get(INewOrderStub stub) => _created.Any(o => o.Id == ((NewOrderStub)stub).Id) ? _terminal.GetOrder(((NewOrderStub)stub).Id) : throw new EntityNotFoundException();
        }
    }
}
