/*
 * Turns an order's root items into the cart sent to the SailPlay calculation: Product rows keyed
 * by a position id. GetProducts flattens each product, service and combo item into one or more
 * rows. It adds a row for each non-deleted modifier and links it to its parent position through
 * ParentPositionNum. Ids come from ToInt32 of the item ids. Derived ids are sums of two such
 * values passed through Math.Abs; the addition wraps on overflow in the default unchecked context,
 * and Math.Abs throws OverflowException for int.MinValue.
 */
using System.Collections.Generic;
using System.Linq;
using Clients.SailPlay.Extensions;
using Clients.SailPlay.Models;
using Resto.Front.Api.Data.Common;
using Resto.Front.Api.Data.Orders;

namespace Plugin.SailPlay.App.Extensions
{
    public static class RootItemExtensions
    {
        /// <summary>
        /// The row id becomes only the dictionary key; the Product values built here leave Id
        /// unset.
        /// </summary>
        public static Dictionary<int, Product> GetCart(this IEnumerable<IOrderRootItem> orderRootItems)
        {
            // Deleted root items are dropped here, because GetProducts itself does not filter
            // them.
            var items = orderRootItems.Where(item => !item.Deleted);

            // ToDictionary throws ArgumentException if two rows end up with the same id, for
            // example when two different sums coincide.
            return GetProducts(items).ToDictionary(item => item.Id, item => new Product
            {
                Sku = item.Sku,
                Quantity = item.Quantity,
                Price = item.Price,
                IsModifier = item.IsModifier,
                ParentPositionNum = item.ParentPositionNum
            });
        }

        /// <summary>
        /// Items that are not a product, service or combo contribute no rows.
        /// </summary>
        public static IEnumerable<Product> GetProducts(this IEnumerable<IOrderRootItem> orderRootItems)
        {
            // IOrderProductItem - Товар в заказе
            // IOrderServiceItem - Услуги, например - доставка подвала обслуживания, упаковка в подарочную упаковку, можно что-то добавить в любой момент в любую сумму
            // IOrderCompoundItem - Комбо набор
            return orderRootItems.SelectMany(item =>
            {
                var result = new List<Product>();

                // The product row keeps its own id without Math.Abs.
                if (item is IOrderProductItem orderProductItem)
                {
                    result.Add(new Product
                    {
                        Id = orderProductItem.Id.ToInt32(),
                        Sku = orderProductItem.Product?.Id.ToString(),
                        Quantity = orderProductItem.Amount,
                        Price = orderProductItem.ResultSum
                    });

                    // A null modifier list adds no rows; deleted modifiers are left out.
                    orderProductItem.AssignedModifiers?.Where(modifier => !modifier.Deleted).ToList().ForEach(modifier =>
                    {
                        // For example, item id 10 and modifier id 5 give a modifier row with id 15
                        // and ParentPositionNum 10.
                        result.Add(new Product
                        {
                            Id = System.Math.Abs(orderProductItem.Id.ToInt32() + modifier.Id.ToInt32()),
                            Sku = modifier.Product?.Id.ToString(),
                            Quantity = modifier.Amount,
                            Price = modifier.ResultSum,
                            IsModifier = true,
                            ParentPositionNum = orderProductItem.Id.ToInt32()
                        });
                    });
                }
                else if (item is IOrderServiceItem orderServiceItem)
                {
                    // A service always counts as quantity 1 at its result sum and has no modifier
                    // rows.
                    result.Add(new Product
                    {
                        Id = orderServiceItem.Id.ToInt32(),
                        Sku = orderServiceItem.Service?.Id.ToString(),
                        Quantity = 1,
                        Price = orderServiceItem.ResultSum
                    });
                }
                else if (item is IOrderCompoundItem orderCompoundItem)
                {
                    // Component rows take their quantity from the combo's Amount, not from the
                    // component. Their parent is the absolute combo id.
                    if (orderCompoundItem.PrimaryComponent != null)
                    {
                        result.Add(new Product
                        {
                            Id = System.Math.Abs(orderCompoundItem.Id.ToInt32() + orderCompoundItem.PrimaryComponent.Id.ToInt32()),
                            Sku = orderCompoundItem.PrimaryComponent.Product?.Id.ToString(),
                            Quantity = orderCompoundItem.Amount,
                            Price = orderCompoundItem.PrimaryComponent.ResultSum,
                            IsModifier = false,
                            ParentPositionNum = System.Math.Abs(orderCompoundItem.Id.ToInt32())
                        });

                        // Component modifiers point to the component row. For example, combo 100,
                        // primary component 7 and modifier 3 give a component row with id 107 and
                        // parent 100, and a modifier row with id 103 and parent 107.
                        orderCompoundItem.PrimaryComponent.Modifiers?.Where(modifier => !modifier.Deleted).ToList().ForEach(modifier =>
                        {
                            result.Add(new Product
                            {
                                Id = System.Math.Abs(orderCompoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
                                Sku = modifier.Product?.Id.ToString(),
                                Quantity = modifier.Amount,
                                Price = modifier.ResultSum,
                                IsModifier = true,
                                ParentPositionNum = System.Math.Abs(orderCompoundItem.Id.ToInt32() + orderCompoundItem.PrimaryComponent.Id.ToInt32())
                            });
                        });
                    }

                    // This is built the same way as the primary component; if both are null, only
                    // common modifiers can add rows.
                    if (orderCompoundItem.SecondaryComponent != null)
                    {
                        result.Add(new Product
                        {
                            Id = System.Math.Abs(orderCompoundItem.Id.ToInt32() + orderCompoundItem.SecondaryComponent.Id.ToInt32()),
                            Sku = orderCompoundItem.SecondaryComponent.Product?.Id.ToString(),
                            Quantity = orderCompoundItem.Amount,
                            Price = orderCompoundItem.SecondaryComponent.ResultSum,
                            IsModifier = false,
                            ParentPositionNum = System.Math.Abs(orderCompoundItem.Id.ToInt32())
                        });

                        orderCompoundItem.SecondaryComponent.Modifiers?.Where(modifier => !modifier.Deleted).ToList().ForEach(modifier =>
                        {
                            result.Add(new Product
                            {
                                Id = System.Math.Abs(orderCompoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
                                Sku = modifier.Product?.Id.ToString(),
                                Quantity = modifier.Amount,
                                Price = modifier.ResultSum,
                                IsModifier = true,
                                ParentPositionNum = System.Math.Abs(orderCompoundItem.Id.ToInt32() + orderCompoundItem.SecondaryComponent.Id.ToInt32())
                            });

                        });
                    }

                    // Common modifiers attach directly to the combo id rather than to a component.
                    orderCompoundItem.CommonModifiers?.Where(modifier => !modifier.Deleted).ToList().ForEach(modifier =>
                    {
                        result.Add(new Product
                        {
                            Id = System.Math.Abs(orderCompoundItem.Id.ToInt32() + modifier.Id.ToInt32()),
                            Sku = modifier.Product?.Id.ToString(),
                            Quantity = modifier.Amount,
                            Price = modifier.ResultSum,
                            IsModifier = true,
                            ParentPositionNum = System.Math.Abs(orderCompoundItem.Id.ToInt32())
                        });
                    });
                }

                // ToArray runs the per-item lambdas once and returns an array instead of a
                // deferred query.
                return result;
            }).ToArray();
        }
    }
}
