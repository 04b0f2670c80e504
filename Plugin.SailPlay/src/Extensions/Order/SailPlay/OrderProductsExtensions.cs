/*
 * Adds products to an order through edit sessions. AddSailPlayPreferenceProduct adds one unit of a
 * product, found by id, to the order's first guest. For each of the product's modifier groups that
 * needs at least one choice, it opens a modal selection dialog on the UI thread, then submits
 * everything together. It tells the user about success or failure through notification and error
 * messages instead of exceptions. AddOrderProductGiftItem adds a product with a given amount and
 * price, submits it, and then marks the new position as a gift in the order's external data.
 */
namespace Plugin.SailPlay.App.Extensions.Order.SailPlay
{
    using System;
    using System.Linq;
    using System.Windows.Threading;
    using Helpers;
    using Resto.Front.Api;
    using PluginContext = Plugin.SailPlay.PluginContext;
    using Resto.Front.Api.Data.Assortment;
    using Resto.Front.Api.Data.Orders;
    using Resto.Front.Api.Editors.Stubs;
    using Resto.Front.Api.Exceptions;
    using Serilog;
    using Wpf.Views;
    using IOrder = Resto.Front.Api.Data.Orders.IOrder;

    /// <summary>
    /// Дополнительные параметры для создания элементов в корзине заказа
    /// </summary>
    public static class OrderProductsExtensions
    {
        /// <summary>
        /// Добавить позицию в корзину заказа, а так же все обязательные модификаторы к этой позиции
        /// </summary>
        public static IOrder AddSailPlayPreferenceProduct(
            this IOrder order,
            Guid productId,
            IOperationService? operationService = null)
        {
            try
            {
                operationService = operationService ?? PluginContext.Operations;

                // The product lookup always goes through the plugin's service, whichever service
                // was passed in.
                var product = PluginContext.Operations.GetProductById(productId);

                // The product goes to the order's first guest, or to null when the order has no
                // guests.
                var orderGuestItem = order.Guests.AsEnumerable().FirstOrDefault();

                var editSession = operationService.CreateEditSession();
                var addProduct = editSession.AddOrderProductItem(1M, product, order, orderGuestItem);
                // Only groups with a minimum amount above zero are prompted below; the others get
                // no selection here.
                var groupModifiers = operationService.GetGroupModifiers(product);

                if (groupModifiers.Count > 0)
                {
                    foreach (var modifier in groupModifiers.Where(q => q.MinimumAmount > 0))
                    {
                        // Invoke on the current view's dispatcher blocks until the dialog closes,
                        // so the groups are prompted one after another. Each dialog gets the same
                        // edit session before the single submit.
                        PluginContext.ViewSession.CurrentView.Dispatcher
                            .Invoke(
                                new Action(
                                    () =>
                                    {
                                        SelectModifierProductView
                                            .Generator(
                                                modifier,
                                                addProduct,
                                                order,
                                                ex => { },
                                                editSession,
                                                operationService)
                                            .ShowDialog();
                                    }));
                    }
                }

                // One submit commits the product together with anything added during the dialogs.
                editSession.SubmitChanges(operationService);

                PluginContext.Operations.AddNotificationMessage(
                    string.Format(CultureHelper.GetCultureString("string_dish_been_added"), product?.Name));
            }
            catch (EntityNotFoundException notFoundException)
            {
                // A product id with no matching product is logged as a warning; every failure path
                // shows the user the same error message.
                Log.Warning(
                    "When adding a gift item, no product was found with {ProductId}. Error: {ErrorMessage}",
                    productId,
                    notFoundException.Message);

                PluginContext.Operations.AddErrorMessage(
                    CultureHelper.GetCultureString("string_failed_to_add_position"));
            }
            catch (ConstraintViolationException e)
            {
                Log.Error(e, e.Message);

                PluginContext.Operations.AddErrorMessage(
                    CultureHelper.GetCultureString("string_failed_to_add_position"));
            }
            catch (Exception e)
            {
                Log.Error(e, e.Message);

                PluginContext.Operations.AddErrorMessage(
                    CultureHelper.GetCultureString("string_failed_to_add_position"));
            }

            // The order is looked up again by id among GetOrders so the caller gets the version
            // after the submit; Single throws unless exactly one order has that id.
            return PluginContext.Operations.GetOrders().Single(x => x.Id == order?.Id);
        }

        /// <summary>
        /// Добавить позицию в корзину заказа
        /// </summary>
        public static IOrder AddOrderProductGiftItem(
            this IOrder order,
            IProduct product,
            decimal amount,
            decimal? price = null,
            IOperationService? operationService = null)
        {
            if (order is null)
            {
                throw new ArgumentNullException(nameof(order));
            }

            if (product is null)
            {
                throw new ArgumentNullException(nameof(product));
            }

            // A null price becomes 0 here, because the default literal takes the non-nullable
            // decimal type.
            price = price ?? default;
            operationService = operationService ?? PluginContext.Operations;

            // The id is chosen here so that the same position can be flagged as a gift after the
            // commit.
            var orderItemId = Guid.NewGuid();

            // The guest comes from the order as passed in, before the order is refreshed on the
            // next line.
            var orderGuestItem = order.Guests.AsEnumerable().FirstOrDefault();
            order = order.GetCurrentVersion();

            var editSession = operationService.CreateEditSession();

            editSession.AddOrderProductItem(
                orderItemId,
                amount,
                product,
                order,
                orderGuestItem,
                null,
                OrderItemCourse.NotAssigned,
                price);

            editSession.SubmitChanges(operationService);

            // The gift flag is set only after the product has been committed, and the order is then
            // read again so the caller gets the version with both.
            order.SetPositionAsGift(orderItemId, operationService);

            return order.GetCurrentVersion();
        }
    }
}
