namespace Plugin.SailPlay.App.Wpf.Models
{
    // Standart.
    using System;

    // Project.
    using Base;
    using Plugin.SailPlay.App.Extensions;
    using Plugin.SailPlay.App.Extensions.Order.SailPlay;
    using Plugin.SailPlay.App.Helpers;
    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.UI;
    using Views;

    /// <summary>
    /// Модель представления для меню, которое выбирает
    /// действие предзаказа.
    /// </summary>
    public class ActionSelectorModel : BaseModel
    {
        /// <summary>Идентификатор заказа</summary>
        private Guid _orderId;

        /// <summary>Выполняемое операция при возникновении ошибки</summary>
        private Action<Exception> _onError;

        /// <summary>Сервис для работы с заказами</summary>
        private readonly IOperationService _operationService;

        /// <summary>Данные о госте, привязанные к заказу</summary>
        public global::Plugin.SailPlay.App.Models.CheckinData OrderCheckinData
            => PluginContext.Operations.GetOrderById(_orderId).GetCheckinData();

        /// <summary>Промокод, привязанный к заказу</summary>
        public string OrderPromocode
            => PluginContext.Operations.GetOrderById(_orderId).GetPromocodeData();

        /// <summary>Идентификатор заказа</summary>
        public Guid OrderId => _orderId;

        /// <summary>Менеджер представлений в iiko</summary>
        public IViewManager ViewManager { get; private set; }

        /// <summary>
        /// Создает пустую модель представления.
        /// </summary>
        public ActionSelectorModel()
        {
        }

        /// <summary>
        /// Создает модель представления.
        /// </summary>
        /// <param name="orderId">Идентификатор заказа</param>
        /// <param name="viewManager">Менеджер представлений в iiko</param>
        /// <param name="onError">Delegate с операциями при возникновении ошибки</param>
        /// <param name="operationService">Сервис для работы с заказами</param>
        public ActionSelectorModel(Guid orderId, IViewManager viewManager, Action<Exception> onError, IOperationService operationService)
        {
            // The view manager, error callback and operation service are kept only to be handed on
            // to every view this menu opens, so each next view works on the same order and reports
            // errors the same way.
            ViewManager = viewManager;
            _operationService = operationService;
            _orderId = orderId;
            _onError = onError;
        }

        /// <summary>
        /// Производит переход в меню регистрации нового гостя.
        /// </summary>
        public void GoToRegistrationPopUp()
            => RunLoadingOperation(() => PluginContext.ViewSession.ShowView(
                    () => GuestRegistrationView.Generator(_orderId, ViewManager, _onError, _operationService)));

        /// <summary>
        /// Производит переход в меню выпуска новой карты гостя.
        /// </summary>
        public void GoToNewCardPopUp()
            => RunLoadingOperation(() => PluginContext.ViewSession.ShowView(
                () => NewCardView.Generator(_orderId, ViewManager, _onError, _operationService)));

        /// <summary>
        /// Производит переход в меню чекина гостя.
        /// </summary>
        public void GoToCheckInPopUp()
            => RunLoadingOperation(() => PluginContext.ViewSession.ShowView(
                () => GuestCheckinView.Generator(_orderId, ViewManager, _onError, _operationService)));

        /// <summary>
        /// Производит открытие меню выпуска и активации промокода.
        /// </summary>
        public void GoToPromocodePopUp()
            => RunLoadingOperation(() => PluginContext.ViewSession.ShowView(
                () => OrderPromocodeView.Generator(_orderId, ViewManager, _onError, _operationService)));

        /// <summary>
        /// Производит переход в меню Mts Bonus.
        /// </summary>
        public void GoToMtsBonusPopUp()
            => RunLoadingOperation(() => PluginContext.ViewSession.ShowView(
                () => OrderMtsBonusView.Generator(_orderId, ViewManager, _onError, _operationService)));

        /// <summary>
        /// Вызывается при получении сканером какого либо значения.
        /// Передает это значение на обработку вместе с заказом.
        /// </summary>
        /// <param name="value">Значение, полученное с баркод-сканера</param>
        public void OnBarcodeScanned(string value)
            => RunLoadingOperation(() => BarcodeScannedHelper.OnBarcodeScanned(
                value, PluginContext.Operations.GetOrderById(_orderId), _operationService, ViewManager));

        /// <summary>
        /// Производит переход назад к заказ.
        /// </summary>
        public void ToOrder()
            => RunLoadingOperation(() =>
            {
                // Clearing runs before the window closes so that the loyalty checkin and promocode
                // are detached from the order when the cashier returns to it; closing first would
                // leave them bound.
                ClearOrderData();
                // The close goes through the window dispatcher because this block runs inside a
                // loading operation and may not be on the window's thread.
                ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());
            });

        /// <summary>
        /// Очищает данные по заказу.
        /// </summary>
        private void ClearOrderData()
        {
            // Отправляем данные о прекращении чекина только, если он есть.
            if (OrderCheckinData != null)
                PluginContext.UserClient.CheckinStop(OrderCheckinData?.UserPhone);

            // Очищает данные по промокоду и чекину.
            PluginContext.Operations.GetOrderById(_orderId)
                .ClearPromocodeData(_operationService)
                .ClearCheckinData(_operationService);
        }

        /// <summary>
        /// Закрывает меню.
        /// </summary>
        public void Close() => ViewModel.Window.Dispatcher.Invoke(() => ViewModel.Window.Close());

        /// <summary>
        /// Высвобождает все ресурсы, используемые <see cref="BaseModel"/>.
        /// </summary>
        /// <param name="disposing">Очищать все или не очищать</param>
        protected override void Dispose(bool disposing)
        {
            // Если нужно очистить все.
            if (disposing)
            {
                // Очищает ссылку на окно.
                ViewManager = null;

                // Очищает ссылку на метод.
                _onError = null;
            }

            // Оставляем на дальнейшую очистку базовому методу.
            base.Dispose(disposing);
        }
    }
}
