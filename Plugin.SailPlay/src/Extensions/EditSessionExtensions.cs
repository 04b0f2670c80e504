/*
 * Helpers for order edit sessions: one submits a session with the plugin's stored credentials, and
 * the other queues removal of SailPlay-type external payments and returns the same session so the
 * call can be chained straight into SubmitChanges.
 */
namespace Plugin.SailPlay.App.Extensions;

using System.Linq;

using Resto.Front.Api;
using PluginContext = Plugin.SailPlay.PluginContext;
using Resto.Front.Api.Data.Orders;

public static class EditSessionExtensions
{
    public static Resto.Front.Api.Editors.ISubmittedEntities SubmitChanges(this Resto.Front.Api.Editors.IEditSession editSession, IOperationService operationService = null)
    {
        // Falls back to PluginContext.Operations when no service is passed; the credentials always
        // come from PluginContext.
        return (operationService ?? PluginContext.Operations)
            .SubmitChanges(PluginContext.Credentials, editSession);
    }

    public static Resto.Front.Api.Editors.IEditSession ClearSailPlayPrefers(this Resto.Front.Api.Editors.IEditSession editSession, IOrder order)
    {
        var discountPaymentTypeId = PluginContext.Operations.GetSailPlayDiscountPaymentType()?.Id;
        var paymentTypeId = PluginContext.Operations.GetSailPlayPaymentType()?.Id;

        // ToList takes a snapshot of the payments before iterating. A type lookup that finds
        // nothing yields a null id, which never equals a payment's type id, so that kind of
        // payment is simply left in place.
        order.Payments.ToList().ForEach(item =>
        {
            if (!item.IsExternal)
            {
                return;
            }

            if (discountPaymentTypeId == item.Type.Id || paymentTypeId == item.Type.Id)
            {
                editSession.DeleteExternalPaymentItem(item, order);
            }
        });

        return editSession;
    }
}
