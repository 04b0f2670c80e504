// Stands in for the front terminal's plug-in API (assembly Resto.Front.Api): the types and members the plug-ins call,
// written from the callers alone. The in-memory terminal behind it is in Terminal.cs (Resto.Front.Api.Stand).
// Names of types never spelled by callers, parameter names (except notificationMessage/pluginName/duration) and enum values other than those listed are free choices.

using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.Organization;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Brd;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Kitchen;
using Resto.Front.Api.Data.Print;
using Resto.Front.Api.Data.Screens;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.Data.Device;
using Resto.Front.Api.Data.Device.Tasks;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Search;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using Resto.Front.Api.OperationContexts;
using Resto.Front.Api.UI;

namespace Resto.Front.Api
{
    public static class PluginContext
    {
        public static IOperationService Operations { get; set; }
        public static INotificationService Notifications { get; set; }
        public static ILog Log { get; set; }
        public static IServiceProvider Services { get; set; }
        public static ILicensingService Licensing { get; set; }
        public static IPluginIntegrationService Integration { get; set; }
    }

    public interface ILog
    {
        void Info(string message);
        void Warn(string message);
        void Error(string message);
        void Error(string message, Exception exception);
    }

    public interface ILicensingService { }

    public interface IPluginIntegrationService
    {
        string GetConfigsDirectoryPath();
        string GetDataStorageDirectoryPath();
    }

    public interface IReceiptPrinter { }

    public interface IFrontPlugin : IDisposable { }

    public interface IPaymentDataContext
    {
        string GetCustomData();
        T GetCustomData<T>();
        void SetCustomData(string data);
        void SetCustomData<T>(T data);
        void SetRollbackData(string data);
        void SetInfoForReports(string a, string b);
    }

    public interface IPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void PaySilently(decimal sum, IOrder order, IPaymentItem paymentItem, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPaymentWithoutOrder(decimal sum, Guid? orderId, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
    }

    public interface IExternalPaymentProcessor
    {
        string PaymentSystemKey { get; }
        string PaymentSystemName { get; }
        void CollectData(Guid orderId, Guid paymentTypeId, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void OnPaymentAdded(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        bool OnPreliminaryPaymentEditing(IOrder order, IPaymentItem paymentItem, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void Pay(decimal sum, IOrder order, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IOperationService operationService, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void PaySilently(decimal sum, Guid orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        bool CanPaySilently(decimal sum, Guid? orderId, Guid paymentTypeId, IPaymentDataContext context);
        void EmergencyCancelPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void EmergencyCancelPaymentSilently(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IPaymentDataContext context);
        void ReturnPayment(decimal sum, Guid? orderId, Guid paymentTypeId, Guid transactionId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager, IPaymentDataContext context);
        void ReturnPaymentWithoutOrder(decimal sum, Guid paymentTypeId, IPointOfSale pointOfSale, IUser cashier, IReceiptPrinter printer, IViewManager viewManager);
    }

    public interface IChequeTaskProcessor
    {
        bool IsPrimary { get; }
        void BeforePayIn(ICashRegisterInfo device, decimal sumToPayIn, bool isCloseSession, IUser cashier, IViewManager viewManager);
        void BeforePayOut(ICashRegisterInfo device, decimal availableSum, ref decimal sumToPayOut, bool isCloseSession, IUser cashier, IViewManager viewManager);
        void AfterDoCheckAction(ChequeTask chequeTask, PostResult result, ICashRegisterInfo device, IViewManager viewManager);
        void AfterPayIn(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);
        void AfterPayOut(ICashRegisterInfo device, decimal sum, PostResult result, IViewManager viewManager);
        void AfterXReport(ICashRegisterInfo device, PostResult result, IViewManager viewManager);
        void AfterZReport(ICashRegisterInfo device, PostResult result, IUser authUser, IViewManager viewManager);
        void BeforeXReport(ICashRegisterInfo device, IUser authUser, IViewManager viewManager);
        void BeforeZReport(ICashRegisterInfo device, decimal cashRest, IUser authUser, IViewManager viewManager);
        BeforeDoCheckActionResult BeforeDoCheckAction(ChequeTask chequeTask, ICashRegisterInfo device, CashRegisterChequeExtensions chequeExtensions, IViewManager viewManager);
    }

    public interface INotificationService
    {
        IObservable<EntityChangedEventArgs<IOrder>> OrderChanged { get; }
        IObservable<EntityChangedEventArgs<IDeliveryOrder>> DeliveryOrderChanged { get; }
        IObservable<(IOrder order, IPointOfSale pointOfSale, IOperationService operationService, IViewManager viewManager, INavigatingToPaymentScreenOperationContext context)> NavigatingToPaymentScreen { get; }
        IObservable<(PaymentScreenUpdatedContext context, IViewManager vm)> PaymentScreenUpdated { get; }
        IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionOpening { get; }
        IObservable<(IReceiptPrinter receiptPrinter, IViewManager viewManager)> CafeSessionClosing { get; }
        IObservable<(IOrder order, IUser user, IViewManager viewManager)> BeforeDeleteOrder { get; }
        IHandlerChain<(string barcodeValue, IOrder order, IOperationService operationService, IViewManager viewManager), bool> OrderEditBarcodeScanned { get; }
        IObservable<(IOrder order, Guid id, IUser waiter)> OrderStorned { get; }
        IObservable<IScreen> ScreenChanged { get; }
        IObservable<(System.Globalization.CultureInfo before, System.Globalization.CultureInfo after)> CurrentCultureChanged { get; }
    }

    /// stand-in name: subscribable handler list whose handlers return a result to the host
    public interface IHandlerChain<TArg, TResult>
    {
        IDisposable Subscribe(Func<TArg, TResult> handler);
    }

    public interface IOperationService
    {
        // security
        ICredentials AuthenticateByPin(string pin);
        // registration
        IDisposable RegisterPaymentSystem(IPaymentProcessor paymentSystem, bool flag);
        IDisposable RegisterPaymentSystem(IExternalPaymentProcessor paymentSystem, bool flag);
        IDisposable RegisterChequeTaskProcessor(IChequeTaskProcessor processor);
        // UI hooks
        IDisposable AddButtonToPluginsMenu(string caption, Action<(IViewManager vm, IReceiptPrinter printer)> callback);
        IDisposable AddButtonToOrderEditScreen(string caption, Action<(IOrder order, IOperationService os, IViewManager vm)> callback);
        void AddNotificationMessage(string notificationMessage, string pluginName, TimeSpan? duration = null);
        void AddErrorMessage(string message, string pluginName, TimeSpan? duration = null);
        void AddWarningMessage(string message, string pluginName, TimeSpan? duration = null);
        // orders
        IOrder GetOrderById(Guid orderId);
        IReadOnlyList<IOrder> GetOrders(bool a = false, bool b = false);
        IOrder GetPastOrder(Guid orderId, int orderNumber);
        void TryEditCurrentOrder(Action<(IOrder order, IOperationService operationService, IViewManager viewManager)> editor);
        IEditSession CreateEditSession();
        ISubmittedEntities SubmitChanges(ICredentials credentials, IEditSession editSession);
        string TryGetOrderExternalDataByKey(IOrder order, string key);
        void AddOrderGuest(Guid guestId, string guestName, IOrder order, ICredentials credentials);
        void DeleteOrderGuest(IOrder order, IOrderGuestItem guest, ICredentials credentials);
        void AddClientToOrder(ICredentials credentials, IOrder order, IClient client);
        void RemoveOrderClient(ICredentials credentials, IOrder order, IClient client);
        IPaymentItem AddPaymentItem(decimal sum, PaymentItemAdditionalData additionalData, IPaymentType paymentType, IOrder order, ICredentials credentials);
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object paymentAdditionalData, object itemData, IPaymentType paymentType, IOrder order, ICredentials credentials);
        void ProcessPrepay(ICredentials credentials, IOrder order, IPaymentItem paymentItem, object a, object b);
        void PayOrder(ICredentials credentials, IOrder order);
        void PrintBillCheque(ICredentials credentials, IOrder order, PrinterSelectionMode printerSelectionMode);
        void PrintOrderItems(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items);
        void StartProductsCooking(ICredentials credentials, IOrder order, IEnumerable<IOrderCookingItem> items);
        // kitchen
        IReadOnlyList<IKitchenOrder> GetKitchenOrders();
        void ChangeKitchenOrderItemsProcessingStatus(IKitchenOrder kitchenOrder, IEnumerable<IKitchenOrderItem> items, IEnumerable<IKitchenOrderModifierItem> modifiers, KitchenOrderItemProcessingStatus status);
        // payments
        IReadOnlyList<IPaymentType> GetPaymentTypes();
        string GetPaymentSystemKey(IPaymentType paymentType);
        // assortment
        IReadOnlyList<IProduct> GetAllProducts();
        IProduct GetProductById(Guid productId);
        IProduct TryGetProductById(Guid productId);
        IProductGroup GetProductGroupById(Guid productGroupId);
        IReadOnlyList<IGroupModifier> GetGroupModifiers(IProduct product);
        bool IsProductSellingRestricted(IProduct product);
        // clients
        IClient GetClientById(Guid clientId);
        IClient TryGetClientById(Guid clientId);
        IClient TryGetClientByPhone(ICredentials credentials, string phone);
        IReadOnlyList<IClient> SearchClients(ICredentials credentials, string value, SearchType searchType, ClientFields fields);
        // organization
        ITerminal GetHostTerminal();
        IRestaurant GetHostRestaurant();
        ITerminalsGroup GetHostTerminalsGroup();
        ITerminalSettings GetHostTerminalSettings();
        IReadOnlyList<ITable> GetTables();
        IReadOnlyList<IRestaurantSection> GetRestaurantSections();
        IReadOnlyList<IUser> GetUsers();
        // printing
        IDocumentPrinter TryGetDocumentPrinter(string printerName, bool b);
        void Print(IDocumentPrinter printer, Document document, bool flag);
    }

    public interface IDocumentPrinter { }
}
namespace Resto.Front.Api.Attributes
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class PluginLicenseModuleIdAttribute : Attribute { public PluginLicenseModuleIdAttribute(int moduleId) { ModuleId = moduleId; } public int ModuleId { get; } }
}
namespace Resto.Front.Api.Attributes.JetBrains
{
    [AttributeUsage(AttributeTargets.All)]
    public sealed class UsedImplicitlyAttribute : Attribute { }
}
namespace Resto.Front.Api.Data.Security
{
    public interface ICredentials { }
    public interface IUser : IEntity { UserType Type { get; } }
    public enum UserType { Position }
}
namespace Resto.Front.Api.Data.Organization
{
    public interface IPointOfSale { }
    public interface ITerminal : IEntity { string Name { get; } }
    public interface IRestaurant { string Name { get; } string CompanyName { get; } string DepartmentCode { get; } }
    public interface ITerminalsGroup : IEntity { }
    public interface ITerminalSettings { System.Globalization.CultureInfo UICulture { get; } }
    public interface ITable : IEntity { IRestaurantSection RestaurantSection { get; } }
    public interface IRestaurantSection : IEntity { ITerminalsGroup TerminalsGroup { get; } }
}
namespace Resto.Front.Api.Data.Payments
{
    public interface IPaymentItem : IEntity { decimal Sum { get; } IPaymentType Type { get; } bool IsExternal { get; } }
    public interface IPaymentType : IEntity { string Name { get; } PaymentTypeKind Kind { get; } bool IsCombinable { get; } bool IsEnabled { get; } bool IsHidden { get; } }
    public enum PaymentTypeKind { External, Cash, Card, Credit, IikoCard }
    public abstract class PaymentItemAdditionalData { }
    public class ExternalPaymentItemAdditionalData : PaymentItemAdditionalData { public string CustomData { get; set; } }
    public class IikoCard51PaymentItemAdditionalData : PaymentItemAdditionalData { public string Credential { get; set; } public IikoCard51SearchScope SearchScope { get; set; } }
    public enum IikoCard51SearchScope { LastCreditFromMergeGroup }
}
namespace Resto.Front.Api.Data.Orders
{
    public enum OrderStatus { New, Closed, Deleted }
    public enum OrderItemStatus { Added, CookingStarted }
    public enum OrderItemCourse { NotAssigned }
    public interface IOrder : IEntity, IOrderStub
    {
        int Number { get; }
        OrderStatus Status { get; }
        decimal ResultSum { get; }
        DateTime OpenTime { get; }
        DateTime? CloseTime { get; }
        IUser Cashier { get; }
        IUser Waiter { get; }
        IReadOnlyList<Guid> CustomerIds { get; }
        IReadOnlyList<IOrderGuestItem> Guests { get; }
        IReadOnlyList<IOrderRootItem> Items { get; }
        IReadOnlyList<IPaymentItem> Payments { get; }
        DateTime? BillTime { get; }
        decimal ProcessedPaymentsSum { get; }
    }
    public interface IDeliveryOrder : IOrder, IDeliveryOrderStub
    {
        Guid DeliveryId { get; }
        DateTime ExpectedDeliverTime { get; }
        bool HasProblem { get; }
        string Phone { get; }
        IOrderType OrderType { get; }
        IClient Client { get; }
        string OriginName { get; }
    }
    public interface IOrderType { OrderServiceType OrderServiceType { get; } }
    public enum OrderServiceType { Common, DeliveryByCourier, DeliveryByClient }
    public interface IOrderGuestItem : IEntity, IOrderGuestItemStub { string Name { get; } }
    public interface IOrderItem : IEntity { bool Deleted { get; } }
    public interface IOrderRootItem : IOrderItem { }
    public interface IOrderCookingItem : IOrderRootItem { OrderItemStatus Status { get; } DateTime? PrintTime { get; } DateTime? CookingStartTime { get; } }
    public interface IOrderProductItem : IOrderCookingItem { IProduct Product { get; } decimal Amount { get; } decimal Price { get; } decimal ResultSum { get; } IReadOnlyList<IOrderModifierItem> AssignedModifiers { get; } }
    public interface IOrderModifierItem : IOrderItem { IProduct Product { get; } decimal Amount { get; } decimal ResultSum { get; } }
    public interface IOrderCompoundItem : IOrderRootItem
    {
        decimal Amount { get; }
        IOrderCompoundItemComponent PrimaryComponent { get; }
        IOrderCompoundItemComponent SecondaryComponent { get; }
        IReadOnlyList<IOrderModifierItem> CommonModifiers { get; }
        IReadOnlyList<IGroupModifier> AvailableCommonGroupModifiers { get; }
        IReadOnlyList<ISimpleModifier> AvailableCommonSimpleModifiers { get; }
        IReadOnlyList<IGroupModifier> AvailableComponentGroupModifiers { get; }
        IReadOnlyList<ISimpleModifier> AvailableComponentSimpleModifiers { get; }
    }
    public interface IOrderCompoundItemComponent : IEntity { IProduct Product { get; } decimal Price { get; } decimal ResultSum { get; } IReadOnlyList<IOrderModifierItem> Modifiers { get; } }
    public interface IOrderServiceItem : IOrderRootItem { IProduct Service { get; } decimal Price { get; } decimal ResultSum { get; } }
}
namespace Resto.Front.Api.Data.Common
{
    public interface IEntity { Guid Id { get; } }
    public class EntityChangedEventArgs<T> : EventArgs { public T Entity { get; set; } public EntityEventType EventType { get; set; } }
    public enum EntityEventType { Updated /* only value used; add others freely */ }
}
namespace Resto.Front.Api.Data.Kitchen
{
    public interface IKitchenOrder : IEntity { Guid BaseOrderId { get; } IReadOnlyList<IKitchenOrderItem> Items { get; } }
    public interface IKitchenOrderItem : IEntity { bool Deleted { get; } }
    public interface IKitchenOrderProductItem : IKitchenOrderItem { IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; } }
    public interface IKitchenOrderCompoundItem : IKitchenOrderItem { IReadOnlyList<IKitchenOrderModifierItem> CommonModifiers { get; } IKitchenOrderComponent PrimaryComponent { get; } IKitchenOrderComponent SecondaryComponent { get; } }
    public interface IKitchenOrderComponent { IReadOnlyList<IKitchenOrderModifierItem> Modifiers { get; } }
    public interface IKitchenOrderModifierItem : IEntity { bool Deleted { get; } bool IsSeparate { get; } }
    public enum KitchenOrderItemProcessingStatus { Idle, Processing1, Processing2, Processing3, Processing4, Processed, Served }
}
namespace Resto.Front.Api.Data.Brd
{
    public interface IClient : IEntity { string CardNumber { get; } IReadOnlyList<IEmail> Emails { get; } IReadOnlyList<IPhone> Phones { get; } }
    public interface IEmail { bool IsMain { get; } string Value { get; } }
    public interface IPhone { bool IsMain { get; } string Value { get; } }
    public class PhoneDto { public bool IsMain { get; set; } public string PhoneValue { get; set; } }
}
namespace Resto.Front.Api.Data.Search
{
    public enum SearchType { Equals }
    [Flags] public enum ClientFields { MainPhone = 1 }
}
namespace Resto.Front.Api.Data.Assortment
{
    public interface IProduct : IEntity { string Name { get; } string Number { get; } decimal Price { get; } decimal? TaxPercent { get; } bool IsActive { get; } IProductScale Scale { get; } }
    public interface IProductScale { IProductSize DefaultSize { get; } }
    public interface IProductSize { string Name { get; } }
    public interface IProductGroup : IEntity { string Name { get; } }
    public interface IGroupModifier { IProductGroup ProductGroup { get; } int MinimumAmount { get; } int MaximumAmount { get; } IReadOnlyList<IChildModifier> Items { get; } }
    public interface IChildModifier { IProduct Product { get; } int MaximumAmount { get; } int DefaultAmount { get; } }
    public interface ISimpleModifier { IProduct Product { get; } }
}
namespace Resto.Front.Api.Data.Print
{
    public class Document { public System.Xml.Linq.XElement Markup { get; set; } }
    public enum PrinterSelectionMode { }
    public class CashRegisterChequeExtensions { }
}
namespace Resto.Front.Api.Data.View
{
    public abstract class InputDialogResult { }
    public class NumberInputDialogResult : InputDialogResult { public int Number { get; set; } }
    public enum InputDialogTypes { Integer }
}
namespace Resto.Front.Api.Data.Screens
{
    public interface IScreen { }
    public interface IOrderEditScreen : IScreen { IOrder Order { get; } }
}
namespace Resto.Front.Api.Data.Device { public interface ICashRegisterInfo { } }
namespace Resto.Front.Api.Data.Device.Tasks { public class ChequeTask { public Guid OrderId { get; set; } } }
namespace Resto.Front.Api.Data.Device.Results { public class PostResult { } public class BeforeDoCheckActionResult { public List<Document> AfterCheque { get; set; } } }
namespace Resto.Front.Api.Data.Checks { }
namespace Resto.Front.Api.Devices { }
namespace Resto.Front.Api.OperationContexts
{
    public interface INavigatingToPaymentScreenOperationContext { }
    public class PaymentScreenUpdatedContext { public Guid OrderId { get; set; } public IReadOnlyList<IPaymentItem> Payments { get; set; } }
}
namespace Resto.Front.Api.UI
{
    public interface IViewManager
    {
        int ShowChooserPopup(string title, IReadOnlyList<string> items);
        bool ShowYesNoPopup(string title, string message);
        void ShowErrorPopup(string message);
        void ShowClosePopup(string title, string message);
        string ShowKeyboard(string title, string initialText = null, bool a = false, int maxLength = int.MaxValue, bool b = false, bool c = false);
        InputDialogResult ShowInputDialog(string title, InputDialogTypes type);
        ICredentials ShowCheckPermissionPopup(string permissionCode, bool flag);
        void ChangeProgressBarMessage(string message);
        void ShowOkPopup(string title, string message);
    }
}
namespace Resto.Front.Api.Editors
{
    public interface IEditSession
    {
        INewOrderStub CreateOrder(ITable table);
        IOrderGuestItemStub AddOrderGuest(string name, IOrderStub order);
        INewOrderProductItemStub AddOrderProductItem(decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest);
        INewOrderProductItemStub AddOrderProductItem(Guid id, decimal amount, IProduct product, IOrderStub order, IOrderGuestItemStub guest, object a, OrderItemCourse course, decimal? price);
        void AddOrderModifierItem(int amount, IProduct product, IProductGroup productGroup, IOrderStub order, INewOrderProductItemStub productItem);
        void AddOrderExternalData(string key, string value, bool isPublic, IOrderStub order);
        IPaymentItem AddExternalPaymentItem(decimal sum, bool isProcessed, object paymentAdditionalData, object itemData, IPaymentType paymentType, IOrderStub order);
        void DeleteExternalPaymentItem(IPaymentItem item, IOrderStub order);
        void DeletePaymentItem(IPaymentItem item, IOrderStub order);
        void ChangeDeliveryProblemComment(string comment, IDeliveryOrderStub order);
        void ChangeDeliveryProblemStatus(bool hasProblem, IDeliveryOrderStub order);
        void CreateClient(Guid id, string name, IEnumerable<PhoneDto> phones, string cardNumber, DateTime date);
    }
    public interface ISubmittedEntities
    {
        IOrder Get(INewOrderStub stub);
    }
}
namespace Resto.Front.Api.Editors.Stubs
{
    public interface IEntityStub { }
    public interface IOrderStub : IEntityStub { }
    public interface INewOrderStub : IOrderStub { }
    public interface IDeliveryOrderStub : IOrderStub { }
    public interface IOrderGuestItemStub : IEntityStub { }
    public interface INewOrderProductItemStub : IEntityStub { }
}
namespace Resto.Front.Api.Extensions { }
namespace Resto.Front.Api.Exceptions
{
    public class EntityAlreadyInUseException : Exception { }
    public class EntityModifiedException : Exception { }
    public class EntityNotFoundException : Exception { }
    public class ConstraintViolationException : Exception { }
    public class LicenseRestrictionException : Exception { public LicenseRestrictionException() { } public LicenseRestrictionException(string message) : base(message) { } }
    public class PaymentActionCancelledException : Exception { public PaymentActionCancelledException() { } public PaymentActionCancelledException(string message) : base(message) { } }
    public class PaymentActionFailedException : Exception { public PaymentActionFailedException() { } public PaymentActionFailedException(string message) : base(message) { } }
    public class AuthenticationException : Exception { public AuthenticationException(string message) : base(message) { } }
}
