/*
 * Runs the marketing calculation for an order. When a view manager is present, a failed result
 * asks the cashier whether to try again. Without one, the calculation runs once and its outcome is
 * not checked. Any exception is logged and swallowed here.
 */
using System;
using Clients.SailPlay.Enums;
using Clients.SailPlay.ResponceContent;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Polly;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.SailPlay.App.Extensions
{
    public static class ViewManagerExtensions
    {
        public static void ShowRetryCalcIfError(this IViewManager viewManager, IOperationService operationService, IOrder order)
        {
            try
            {
                if (viewManager != null)
                {
                    // The handle predicate itself shows the popup whenever the result is not Ok.
                    // Answering yes marks the result as handled and triggers another attempt;
                    // answering no ends the loop. With 20 retries there are at most 21
                    // calculations.
                    Policy
                        .HandleResult<CalcResponceContent>(item =>
                        {
                            if (item?.Status != ResponceStatus.Ok)
                            {
                                return viewManager.ShowYesNoPopup(CultureHelper.GetCultureString("string_share_calculation_error"), CultureHelper.GetCultureString("string_failed_to_calculate_shares_for_this_order"));
                            }

                            return false;
                        })
                        .Retry(20, (restResponse, retryNumber, context) =>
                        {
                            Log.Information("The request for the calculation of shares was unsuccessful, the user was prompted to repeat.");
                        })
                        .Execute(() =>
                        {
                            // Each attempt recalculates, then reads the stored result back from
                            // the order for the check.
                            return order.MarketingActionCalc(operationService).GetMarketingActionCalcData();
                        });
                }
                else
                {
                    Log.Information("To re-request the calc, _viewManager was needed, it was empty, the re-request was skipped.");
                    order.MarketingActionCalc(operationService);
                }
            }
            catch (Exception ex)
            {
                // Errors rethrown by MarketingActionCalc stop here and do not reach the caller.
                Log.Error(ex, ex.Message);
            }
        }
    }
}
