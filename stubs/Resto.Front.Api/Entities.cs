// Stands in for the front terminal's entities (orders, items, payments, catalogue, users, clients,
// organisation, kitchen orders) as plain records. The terminal keeps one copy and hands out fresh
// deep copies (snapshots), so a plug-in's IOrder never changes under it.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.OperationContexts;

namespace Resto.Front.Api.Stand.Entities
{
    // ---- organisation ----
    public sealed class Restaurant : IRestaurant
    {
        public string Name { get; set; }
        public string CompanyName { get; set; }
        public string DepartmentCode { get; set; }
    }

    public sealed class TerminalsGroup : ITerminalsGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class HostTerminal : ITerminal
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class TerminalSettings : ITerminalSettings
    {
        public CultureInfo UICulture { get; set; }
    }

    public sealed class RestaurantSection : IRestaurantSection
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public ITerminalsGroup TerminalsGroup { get; set; }
    }

    public sealed class Table : ITable
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public string Name { get; set; }
        public IRestaurantSection RestaurantSection { get; set; }
    }

    public sealed class PointOfSale : IPointOfSale { }

    public sealed class ReceiptPrinter : IReceiptPrinter { }

    public sealed class DocumentPrinter : IDocumentPrinter
    {
        public string Name { get; set; }
    }

    // ---- security ----
    public sealed class User : IUser
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        [Newtonsoft.Json.JsonIgnore]
        public string Pin { get; set; }
        public UserType Type { get; set; }
    }

    public sealed class Credentials : ICredentials
    {
        public Credentials(IUser user) { User = user; }
        public IUser User { get; }
    }

    // ---- assortment ----
    public sealed class ProductSize : IProductSize { public string Name { get; set; } }

    public sealed class ProductScale : IProductScale { public IProductSize DefaultSize { get; set; } }

    public sealed class Product : IProduct
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string Number { get; set; }
        public decimal Price { get; set; }
        public decimal? TaxPercent { get; set; }
        public bool IsActive { get; set; } = true;
        public IProductScale Scale { get; set; }
        /// the group the product belongs to (modifiers are picked from their group)
        public Guid? GroupId { get; set; }
        public bool IsSellingRestricted { get; set; }
    }

    public sealed class ProductGroup : IProductGroup
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
    }

    public sealed class ChildModifier : IChildModifier
    {
        public IProduct Product { get; set; }
        public int MaximumAmount { get; set; }
        public int DefaultAmount { get; set; }
    }

    public sealed class GroupModifier : IGroupModifier
    {
        public IProductGroup ProductGroup { get; set; }
        public int MinimumAmount { get; set; }
        public int MaximumAmount { get; set; }
        public IReadOnlyList<IChildModifier> Items { get; set; } = new List<IChildModifier>();
        /// the products this group modifier belongs to
        public List<Guid> ProductIds { get; set; } = new List<Guid>();
    }

    // ---- clients ----
    public sealed class Email : IEmail { public bool IsMain { get; set; } public string Value { get; set; } }

    public sealed class Phone : IPhone { public bool IsMain { get; set; } public string Value { get; set; } }

    public sealed class Client : IClient
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public string CardNumber { get; set; }
        public DateTime? Birthday { get; set; }
        public IReadOnlyList<IEmail> Emails { get; set; } = new List<IEmail>();
        public IReadOnlyList<IPhone> Phones { get; set; } = new List<IPhone>();
    }

    // ---- payments ----
    public sealed class PaymentType : IPaymentType
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public PaymentTypeKind Kind { get; set; }
        public bool IsCombinable { get; set; } = true;
        public bool IsEnabled { get; set; } = true;
        public bool IsHidden { get; set; }
        /// the key of the payment system the type is bound to (null = none)
        public string PaymentSystemKey { get; set; }
    }

    public sealed class PaymentItem : IPaymentItem
    {
        public Guid Id { get; set; }
        public decimal Sum { get; set; }
        public IPaymentType Type { get; set; }
        public bool IsExternal { get; set; }
        public bool IsProcessed { get; set; }
        public bool IsPrepay { get; set; }
        public object AdditionalData { get; set; }
        public PaymentItem Clone() => (PaymentItem)MemberwiseClone();
    }

    // ---- orders ----
    public sealed class OrderType : IOrderType { public OrderServiceType OrderServiceType { get; set; } }

    public sealed class GuestItem : IOrderGuestItem
    {
        public Guid Id { get; set; }
        public string Name { get; set; }
        public GuestItem Clone() => (GuestItem)MemberwiseClone();
    }

    public sealed class ModifierItem : IOrderModifierItem
    {
        public Guid Id { get; set; }
        public bool Deleted { get; set; }
        public IProduct Product { get; set; }
        public IProductGroup ProductGroup { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum => Deleted ? 0m : Amount * Price;
        public ModifierItem Clone() => (ModifierItem)MemberwiseClone();
    }

    public sealed class ProductItem : IOrderProductItem
    {
        public Guid Id { get; set; }
        public bool Deleted { get; set; }
        public Guid GuestId { get; set; }
        public OrderItemStatus Status { get; set; }
        public DateTime? PrintTime { get; set; }
        public DateTime? CookingStartTime { get; set; }
        public IProduct Product { get; set; }
        public decimal Amount { get; set; }
        public decimal Price { get; set; }
        public decimal ResultSum => Deleted ? 0m : Amount * Price;
        public List<ModifierItem> Modifiers { get; set; } = new List<ModifierItem>();
        public IReadOnlyList<IOrderModifierItem> AssignedModifiers => Modifiers.Where(m => !m.Deleted).ToList();

        public ProductItem Clone()
        {
            var copy = (ProductItem)MemberwiseClone();
            copy.Modifiers = Modifiers.Select(m => m.Clone()).ToList();
            return copy;
        }
    }

    public class Order : IOrder
    {
        public Guid Id { get; set; }
        public int Number { get; set; }
        public OrderStatus Status { get; set; }
        public DateTime OpenTime { get; set; }
        public DateTime? CloseTime { get; set; }
        public DateTime? BillTime { get; set; }
        public IUser Cashier { get; set; }
        public IUser Waiter { get; set; }
        public Table Table { get; set; }
        public bool Storned { get; set; }
        public List<Guid> Customers { get; set; } = new List<Guid>();
        public List<GuestItem> GuestItems { get; set; } = new List<GuestItem>();
        public List<ProductItem> ProductItems { get; set; } = new List<ProductItem>();
        public List<PaymentItem> PaymentItems { get; set; } = new List<PaymentItem>();
        public Dictionary<string, string> ExternalData { get; set; } = new Dictionary<string, string>();
        /// keys of the external data marked public
        public HashSet<string> PublicExternalDataKeys { get; set; } = new HashSet<string>();

        public IReadOnlyList<Guid> CustomerIds => Customers.ToList();
        public IReadOnlyList<IOrderGuestItem> Guests => GuestItems.ToList();
        public IReadOnlyList<IOrderRootItem> Items => ProductItems.Where(i => !i.Deleted).ToList();
        public IReadOnlyList<IPaymentItem> Payments => PaymentItems.ToList();
        /// <summary>
        /// Sums only the product items that are not deleted, together with their modifiers. Deleted
        /// modifiers count as zero. There are no discounts or surcharges here, unlike the
        /// terminal's order total, which includes them.
        /// </summary>
        public decimal ResultSum => ProductItems.Where(i => !i.Deleted).Sum(i => i.ResultSum + i.Modifiers.Sum(m => m.ResultSum));
        public decimal ProcessedPaymentsSum => PaymentItems.Where(p => p.IsProcessed).Sum(p => p.Sum);
        public decimal PaymentsSum => PaymentItems.Sum(p => p.Sum);

        public virtual Order Clone()
        {
            var copy = (Order)MemberwiseClone();
            CopyLists(copy);
            return copy;
        }

        protected void CopyLists(Order copy)
        {
            copy.Customers = Customers.ToList();
            copy.GuestItems = GuestItems.Select(g => g.Clone()).ToList();
            copy.ProductItems = ProductItems.Select(i => i.Clone()).ToList();
            copy.PaymentItems = PaymentItems.Select(p => p.Clone()).ToList();
            copy.ExternalData = new Dictionary<string, string>(ExternalData);
            copy.PublicExternalDataKeys = new HashSet<string>(PublicExternalDataKeys);
        }
    }

    public sealed class DeliveryOrder : Order, IDeliveryOrder
    {
        public Guid DeliveryId { get; set; }
        public DateTime ExpectedDeliverTime { get; set; }
        public bool HasProblem { get; set; }
        public string ProblemComment { get; set; }
        public string Phone { get; set; }
        public IOrderType OrderType { get; set; }
        public IClient Client { get; set; }
        public string OriginName { get; set; }

        public override Order Clone()
        {
            var copy = (DeliveryOrder)MemberwiseClone();
            CopyLists(copy);
            return copy;
        }
    }

    // ---- edit-session stubs (placeholders for entities made on SubmitChanges) ----
    public sealed class NewOrderStub : INewOrderStub { public Guid Id { get; set; } public Table Table { get; set; } }

    public sealed class NewGuestStub : IOrderGuestItemStub { public Guid Id { get; set; } }

    public sealed class NewProductItemStub : INewOrderProductItemStub { public Guid Id { get; set; } }

    // ---- kitchen ----
    public sealed class KitchenModifierItem : IKitchenOrderModifierItem
    {
        public Guid Id { get; set; }
        public bool Deleted { get; set; }
        public bool IsSeparate { get; set; }
    }

    public sealed class KitchenProductItem : IKitchenOrderProductItem
    {
        public Guid Id { get; set; }
        public bool Deleted { get; set; }
        public string ProductName { get; set; }
        public KitchenOrderItemProcessingStatus ProcessingStatus { get; set; }
        public IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; set; } = new List<IKitchenOrderModifierItem>();
        public KitchenProductItem Clone() => (KitchenProductItem)MemberwiseClone();
    }

    public sealed class KitchenOrder : IKitchenOrder
    {
        public Guid Id { get; set; }
        public Guid BaseOrderId { get; set; }
        public List<KitchenProductItem> ProductItems { get; set; } = new List<KitchenProductItem>();
        public IReadOnlyList<IKitchenOrderItem> Items => ProductItems.ToList();

        public KitchenOrder Clone()
        {
            var copy = (KitchenOrder)MemberwiseClone();
            copy.ProductItems = ProductItems.Select(i => i.Clone()).ToList();
            return copy;
        }
    }

    // ---- screens and operation contexts ----
    public sealed class OrderEditScreen : IOrderEditScreen { public IOrder Order { get; set; } }

    public sealed class OtherScreen : IScreen { public string Name { get; set; } }

    public sealed class NavigatingToPaymentScreenOperationContext : INavigatingToPaymentScreenOperationContext { }
}
