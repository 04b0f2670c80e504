/*
 * Extension methods on the operation service that find the two SailPlay payment types, detach an
 * order's guest, and show on-screen messages captioned "SailPlay". Each type lookup tries two
 * strategies in turn, by name and by payment system key, and the resulting ids are what
 * ClearSailPlayPrefers matches payments against. The message helpers never throw: a null service
 * or a blank message is ignored, and any failure is only logged.
 */
namespace Plugin.SailPlay.App.Extensions;

using System;
using System.Linq;

using Resto.Front.Api;
using PluginContext = Plugin.SailPlay.PluginContext;

using Serilog;

public static class OperationServiceExtensions
{
    public static Resto.Front.Api.Data.Payments.IPaymentType GetSailPlayPaymentType(this IOperationService operationService)
    {
        if (operationService is null)
        {
            throw new ArgumentNullException(nameof(operationService));
        }

        // The name match comes first and ignores case; the system-key match runs only when no type
        // has that name.
        var paymentType = operationService
            .GetPaymentTypes()
            .FirstOrDefault(i => i.Name.Equals("SailPlay", StringComparison.OrdinalIgnoreCase));

        // SingleOrDefault throws InvalidOperationException if more than one payment type carries
        // the key; no match yields null.
        paymentType ??= operationService
            .GetPaymentTypes()
            .SingleOrDefault(item => PluginContext.Operations.GetPaymentSystemKey(item) == Consts.SailPlaySystemKey);

        return paymentType;
    }

    public static Resto.Front.Api.Data.Payments.IPaymentType GetSailPlayDiscountPaymentType(this IOperationService operationService)
    {
        if (operationService is null)
        {
            throw new ArgumentNullException(nameof(operationService));
        }

        // The order here is reversed: the discount system key is tried first, then any of three
        // fixed names, compared without regard to case. Returns null when neither matches.
        var paymentType = operationService
            .GetPaymentTypes()
            .FirstOrDefault(item => PluginContext.Operations.GetPaymentSystemKey(item) == Consts.SailPlayDiscountSystemKey);

        paymentType ??= operationService
            .GetPaymentTypes()
            .FirstOrDefault(i => i.Name.Equals("SailPlayDiscount", StringComparison.OrdinalIgnoreCase) || i.Name.Equals("Скидка Norvimex Club", StringComparison.OrdinalIgnoreCase) || i.Name.Equals("Discount Norvimex Club", StringComparison.OrdinalIgnoreCase));

        return paymentType;
    }

    public static void RemoveOrderClient(this IOperationService operationService, Resto.Front.Api.Data.Orders.IOrder order)
    {
        // Only the first customer id is considered. A null list or an empty list gives a null
        // value, and the method returns without changing anything.
        var customerId = order.CustomerIds?.AsEnumerable()
            .FirstOrDefault();

        if (!customerId.HasValue)
        {
            return;
        }

        if (customerId == Guid.Empty)
        {
            return;
        }

        // An id that is not in the local client base is logged, and nothing is removed.
        var client = operationService.TryGetClientById(customerId.Value);
        if (client == null)
        {
            Log.Information("The guest added to the order was not found in the iiko database.");

            return;
        }

        operationService.RemoveOrderClient(PluginContext.Credentials, order, client);
    }

    public static void AddErrorMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
    {
        try
        {
            // When the caller passes null, timeouts default to 8 s for errors, 4 s for warnings
            // and 2 s for notifications.
            timeout ??= TimeSpan.FromSeconds(8);
            if (operationService is null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            operationService.AddErrorMessage(message, "SailPlay", timeout);
        }
        catch (Exception ex)
        {
            // Exceptions from the display call are caught and logged, so reporting a message never
            // breaks the caller's flow.
            Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
        }
    }

    public static void AddNotificationMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
    {
        try
        {
            timeout ??= TimeSpan.FromSeconds(2);
            if (operationService is null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            operationService.AddNotificationMessage(message, "SailPlay", timeout);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
        }
    }

    public static void AddWarningMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
    {
        try
        {
            timeout ??= TimeSpan.FromSeconds(4);
            if (operationService is null)
            {
                return;
            }

            if (string.IsNullOrWhiteSpace(message))
            {
                return;
            }

            operationService.AddWarningMessage(message, "SailPlay", timeout);
        }
        catch (Exception ex)
        {
            Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
        }
    }
}
