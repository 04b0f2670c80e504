namespace Plugin.SailPlay.App.Helpers
{
    using Plugin.SailPlay.App.Extensions;
    using System;
    using System.Collections.Generic;
    using System.Linq;

    /// <summary>
    /// Представляет функционал для работы с промо-кодами
    /// </summary>
    public static class PromocodeHelper
    {
        /// <summary>
        /// Проверить промо-код
        /// </summary>
        /// <param name="promocodeString">Номер промо-кода</param>
        /// <param name="phone">Номер телефона гостя</param>
        public static PromocodeStatus CheckPromocode(this string promocodeString, string phone = null)
        {
            var promocodesResult = PluginContext.PromocodeClient.SearchPromocode(promocodeString, new KeyValuePair<Clients.SailPlay.Params.UserIdParam, object>(Clients.SailPlay.Params.UserIdParam.Phone, phone));
            if (promocodesResult == null || promocodesResult.StatusCode == 0)
            {
                return PromocodeStatus.NotFound;
            }

            var promocodesResponceContent = promocodesResult.Data;
            if (promocodesResponceContent == null || promocodesResponceContent.Status != Clients.SailPlay.Enums.ResponceStatus.Ok)
            {
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_promo_code_was_not_found"));
                return PromocodeStatus.NotFound;
            }

            var successfulPromocode = promocodesResponceContent.Promocodes.FirstOrDefault(item => item.Number.Equals(promocodeString, StringComparison.OrdinalIgnoreCase));
            if (successfulPromocode is null)
            {
                return PromocodeStatus.NotFound;
            }

            if (!successfulPromocode.CanBeApplied)
            {
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_promo_code_not_available_for_use"));
                return PromocodeStatus.NotAvailable;
            }

            PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_promo_code_has_been_successfully_applied"));
            return PromocodeStatus.Applied;
        }

        /// <summary>
        /// Результат выполнения метода <see cref="CheckPromocode"/> 
        /// </summary>
        public enum PromocodeStatus
        {
            /// <summary>
            /// Промокод успешно применён
            /// </summary>
            Applied,

            /// <summary>
            /// Промокод не был найден
            /// </summary>
            NotFound,

            /// <summary>
            /// Промокод найден, но уже присутствует в другом чеке
            /// </summary>
            NotAvailable,

            /// <summary>
            /// Статус по умолчанию
            /// </summary>
            Default
        }
    }
}
