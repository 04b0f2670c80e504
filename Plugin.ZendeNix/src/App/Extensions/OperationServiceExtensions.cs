using System;
using System.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Payments;

namespace Plugin.ZendeNix.App.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// The payment type bound to the ZendeNix payment system: by name first, then by the
        /// processor's key. Null if there is none.
        /// </summary>
        public static IPaymentType GetZendeNixPaymentType(this IOperationService operationService)
        {
            var paymentType = operationService
                .GetPaymentTypes()
                .FirstOrDefault(item => item.Name.Equals("ZendeNix", StringComparison.OrdinalIgnoreCase));

            return paymentType ?? operationService
                .GetPaymentTypes()
                .FirstOrDefault(item => operationService.GetPaymentSystemKey(item) == "zendenix_key");
        }
    }
}
