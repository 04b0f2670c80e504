/*
 * OnBarcodeScanned strips line breaks from a scanned code and tries four validators in a fixed
 * order: bonus link, phone, card number, then promocode. The first validator that accepts the code
 * sends it to its handler, and the handler's result becomes the method's result; false means no
 * handler claimed the code. The handlers store what they found on the order through extension
 * setters and the given operation service. When a plugin view is currently shown, they then
 * replace it with the guest-info or promocode view. The promocode check reads the phone from
 * check-in data saved by an earlier phone or card scan.
 */
namespace Plugin.SailPlay.App.Helpers
{
    using Clients.MtsPremium.Helpers;
    using Plugin.SailPlay.App.Extensions;
    using Plugin.SailPlay.App.Extensions.Order.Mts;
    using Plugin.SailPlay.App.Extensions.Order.SailPlay;
    using Plugin.SailPlay.App.Models;
    using Plugin.SailPlay.App.Validators;
    using Plugin.SailPlay.App.Wpf.Views;
    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.UI;
    using System;

    /// <summary>
    /// Обработка чтения штрих-кода в МТС Premium
    /// </summary>
    public static class BarcodeScannedHelper
    {
        /// <summary>
        /// Обработка события чтения штрих-кода
        /// </summary>
        /// <param name="barcode">Штрих-код</param>
        /// <param name="order">Заказ, к которому привязывается ссылка или номер телефона</param>
        /// <param name="operationService">Экземпляр <see cref="IOperationService"/></param>
        /// <param name="viewManager"><see cref="IViewManager"/></param>
        public static bool OnBarcodeScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // Validators and lookups get the bare code, so "79001234567\r\n" becomes
            // "79001234567".
            barcode = barcode.Replace("\r", "").Replace("\n", "");

            // Because the checks run in order, a code accepted by several validators goes only to
            // the first handler that matches it.
            if (new BonusLinkValidator().Validate(barcode).IsValid)
            {
                return OnBonusLinkScanned(barcode, order, operationService, viewManager);
            }

            if (new PhoneValidator().Validate(barcode).IsValid)
            {
                return OnPhoneCheckInScanned(barcode, order, operationService, viewManager);
            }

            if (new CardNumberValidator().Validate(barcode).IsValid)
            {
                return OnCardCheckInScanned(barcode, order, operationService, viewManager);
            }

            // With no check-in data on the order, a null phone is passed to the validator.
            if (new PromocodeValidator(order.GetCheckinData()?.UserPhone).Validate(barcode).IsValid)
            {
                return OnPromocodeScanned(barcode, order, operationService, viewManager);
            }

            // False tells the caller that no handler claimed the barcode.
            return false;
        }

        /// <summary>
        /// Обработка чтения из QR-кода ссылки МТС Premium
        /// </summary>
        /// <param name="link">QR-код МТС Premium</param>
        /// <param name="order">Заказ, которому присваивается статус WithMtsPremiumBonus в случае успеха</param>
        /// <param name="operationService">Экземпляр <see cref="IOperationService"/></param>
        /// <param name="viewManager"><see cref="IViewManager"/></param>
        public static bool OnBonusLinkScanned(string link, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // With the integration switched off, the method returns false without calling the
            // service or showing any message.
            if (!PluginContext.Config.EnabledMtsPremium)
            {
                return false;
            }

            // The link is turned into a Guid and sent to the premium service; a failed request
            // returns false with no status stored and no message shown.
            var premiumStatusResult = PluginContext.PremiumClient.GetPremiumStatus(BonusLinkHelper.GetGuidFromLink(link));

            if (!premiumStatusResult.IsSuccessful)
            {
                return false;
            }

            // A missing response body becomes status 0. Whatever status results is saved on the
            // order before the success check, so unsuccessful statuses are recorded too.
            var status = premiumStatusResult.Data?.Status ?? 0;
            order.SetPremiumStatus(status, operationService);

            if (status == Clients.MtsPremium.Enum.PremiumStatus.Success)
            {
                // The link's id is the premium card that SendToMts reports the closed order for.
                order.SetPremiumClientId(BonusLinkHelper.GetGuidFromLink(link), operationService);

                // Without a view manager, the result is shown as a terminal-wide message for 6
                // seconds; otherwise it appears as a closable popup.
                if (viewManager == null)
                {
                    PluginContext.Operations.AddWarningMessage(CultureHelper.GetCultureString("string_mts_bonus_applied"), TimeSpan.FromSeconds(6));
                }
                else
                {
                    viewManager.ShowClosePopup(string.Empty, CultureHelper.GetCultureString("string_mts_bonus_applied"));
                }
                return true;
            }
            else
            {
                if (viewManager == null)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_mts_bonus_not_applied"), TimeSpan.FromSeconds(6));
                }
                else
                {
                    viewManager.ShowClosePopup(string.Empty, CultureHelper.GetCultureString("string_mts_bonus_not_applied"));
                }
                // This returns false even though the unsuccessful status has already been written
                // to the order.
                return false;
            }
        }

        /// <summary>
        /// Обработка чтения карт лояльности
        /// </summary>
        /// <param name="barcode">Номер карты лояльности</param>
        /// <param name="order">Заказ, к которому привязывается индентификация карты лояльности</param>
        /// <param name="operationService">Экземпляр <see cref="IOperationService"/></param>
        /// <param name="viewManager"><see cref="IViewManager"/></param>
        public static bool OnCardCheckInScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // The customer is looked up by card number; a missing body or a non-Ok status counts
            // as failure below.
            var userInfo = PluginContext.UserClient.GetUserInfo(new System.Collections.Generic.KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.CardNumber, barcode), 0).Data;

            if (userInfo == null || userInfo.Status != Clients.SailPlay.Enums.ResponceStatus.Ok)
            {
                // The scanned number is put into the localized error text so the cashier sees
                // which card failed.
                operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_card_number_info"), barcode));
                return false;
            }

            // Check-in data saved here is what a later promocode scan reads its UserPhone from.
            order.SetCheckinData(CheckinData.Parse(userInfo), operationService);

            // Views are refreshed only when a plugin view is open; otherwise the data is saved
            // silently.
            if (PluginContext.ViewSession.CurrentView != null)
            {
                PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(order.Id, viewManager, null, operationService));
            }

            return true;
        }

        /// <summary>
        /// Обработка чтения из QR-кода номера телефона
        /// </summary>
        /// <param name="barcode">Номер телефона в закодированном QR-коде</param>
        /// <param name="order">Заказ, к которому привязывается данные о номере телефона</param>
        /// <param name="operationService">Экземпляр <see cref="IOperationService"/></param>
        /// <param name="viewManager"><see cref="IViewManager"/></param>
        public static bool OnPhoneCheckInScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // The leading "+" is dropped, so "+79001234567" is looked up and reported as
            // "79001234567".
            barcode = barcode.Replace("+", "");
            var userInfo = PluginContext.UserClient.GetUserInfo(new System.Collections.Generic.KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, barcode), 0).Data;

            if (userInfo == null || userInfo.Status != Clients.SailPlay.Enums.ResponceStatus.Ok)
            {
                operationService.AddErrorMessage(string.Format(CultureHelper.GetCultureString("string_failed_get_user_phone_number_info"), barcode));
                return false;
            }

            order.SetCheckinData(CheckinData.Parse(userInfo), operationService);

            if (PluginContext.ViewSession.CurrentView != null)
            {
                PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(order.Id, viewManager, null, operationService));
            }

            return true;
        }

        /// <summary>
        /// Обработка чтения промокода
        /// </summary>
        /// <param name="barcode">Промокод</param>
        /// <param name="order">Заказ, к которому привязывается данные о промокоде</param>
        /// <param name="operationService">Экземпляр <see cref="IOperationService"/></param>
        /// <param name="viewManager"><see cref="IViewManager"/></param>
        public static bool OnPromocodeScanned(string barcode, IOrder order, IOperationService operationService, IViewManager viewManager)
        {
            // The promocode is saved without any server check, and the method always returns true.
            order.SetPromocodeData(barcode, operationService);
            if (PluginContext.ViewSession.CurrentView != null)
            {
                // An order with no identified guest shows the promocode view; an order that has
                // check-in data shows the guest-info view, which includes it.
                if (order.GetCheckinData() == null)
                {
                    PluginContext.ViewSession.ShowView(() => OrderPromocodeView.Generator(order.Id, viewManager, null, operationService));
                }
                else
                {
                    PluginContext.ViewSession.ShowView(() => OrderGuestInfoView.Generator(order.Id, viewManager, null, operationService));
                }
            }

            return true;
        }
    }
}
