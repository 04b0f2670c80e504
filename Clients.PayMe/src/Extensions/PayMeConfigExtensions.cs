using System;
using Clients.PayMe.Interfaces;

namespace Clients.PayMe.Extensions
{
    public static class PayMeConfigExtensions
    {
        /// <summary>
        /// Значение заголовка X-Auth: "{CashRegisterId}:{CashRegisterPassword}".
        /// </summary>
        public static string GetXAuthValue(this IPayMeConfig config)
        {
            return $"{config.CashRegisterId}:{config.CashRegisterPassword}";
        }

        /// <summary>
        /// Ссылка на оплату чека гостем (показывается QR-кодом): {Server}/checkout/{receiptId}.
        /// </summary>
        public static string GetPayLink(this IPayMeConfig config, string receiptId)
        {
            return $"{config.Server.TrimEnd('/')}/checkout/{Uri.EscapeDataString(receiptId)}";
        }
    }
}
