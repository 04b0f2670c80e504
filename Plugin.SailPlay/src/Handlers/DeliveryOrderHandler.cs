/*
 * Tracks delivery orders by DeliveryId to do three things: attach a calculation id to newly seen
 * deliveries that pass IsBraveNia, send closed deliveries through SendToSailPlay, and delete
 * orders remotely before local deletion. The constructor takes a snapshot of all current delivery
 * ids and of the closed ones, so only later changes get through the filters. Each change handler
 * records the id synchronously and then does its work on a thread-pool task whose errors are only
 * logged. A failed remote deletion surfaces as OperationCanceledException, which is rethrown to
 * the BeforeDeleteOrder notification after an error popup.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reactive.Disposables;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.UI;
using Serilog;
using Clients.SailPlay.ResponceContent;
using RestSharp;
using Plugin.SailPlay.App.Extensions.Order.SailPlay;
using Plugin.SailPlay.App.Extensions;
using Resto.Front.Api.Data.Common;
using static Plugin.SailPlay.App.Helpers.CultureHelper;
using Clients.BraveNia.Models;

namespace Plugin.SailPlay.App.Handlers
{
	public sealed class DeliveryOrderHandler: IDisposable
	{
		/// <summary>
		/// DeliveryIds already seen; a change event for an id in this list is dropped by the first
		/// subscription's filter.
		/// </summary>
		private readonly List<Guid> _createdOrderIds;

		/// <summary>
		/// DeliveryIds already handled as closed, including deliveries that were closed when the
		/// handler was built.
		/// </summary>
		private readonly List<Guid> _closedOrderIds;

		private readonly IDisposable _subscription;

		internal DeliveryOrderHandler()
		{
			// Every delivery existing at construction counts as already created, whatever its
			// status.
			_createdOrderIds = PluginContext
				.Operations
				.GetOrders(false, false)
				.Where(item => (item is IDeliveryOrder))
				.Select(item => ((IDeliveryOrder)item).DeliveryId)
				.ToList();

			_closedOrderIds = PluginContext
				.Operations
				.GetOrders(false, false)
				.Where(item => (item is IDeliveryOrder))
				.Where(item => item.Status == OrderStatus.Closed)
				.Select(item => ((IDeliveryOrder)item).DeliveryId)
				.ToList();

			var compositeDisposable = new CompositeDisposable();

			// The lists hold DeliveryId, so orders present at start-up are not taken for new.
			compositeDisposable.Add(PluginContext.Notifications.DeliveryOrderChanged
				.Where(item => !_createdOrderIds.Contains(item.Entity.DeliveryId))
				.Subscribe(DeliveryOrderChangedHandle));

			// Passes only Closed events for ids not yet recorded. Because the handler records the
			// id, each delivery reaches it once per handler lifetime.
			compositeDisposable.Add(PluginContext.Notifications.DeliveryOrderChanged
				.Where(item => item.Entity.Status == OrderStatus.Closed)
				.Where(item => !_closedOrderIds.Contains(item.Entity.DeliveryId))
				.Subscribe(DeliveryOrderClosedHandle));

			compositeDisposable.Add(PluginContext.Notifications.BeforeDeleteOrder
				.Subscribe(OnBeforeDeleteOrder));

			_subscription = compositeDisposable;
		}

		/// <summary>
		/// OperationCanceledException from OnDeleteOrder is shown to the user and rethrown to the
		/// notification caller. Any other exception is logged and swallowed.
		/// </summary>
		private void OnBeforeDeleteOrder((IOrder order, IUser user, IViewManager viewManager) arg)
		{
			try
			{
				OnDeleteOrder(arg.order);
			}
			catch (OperationCanceledException)
			{
				arg.viewManager.ShowErrorPopup(GetCultureString("string_unable_to_access_sailplay_for_permanent_removal_please_try_again_later"));

				throw;
			}
			catch (Exception e)
			{
				Log.Error(e, "Cancel order operation failed.");
			}
		}

		/// <summary>
		/// Orders that are not deliveries, or that fail IsBraveNia, return at once. Otherwise the
		/// remote delete must return a response with data whose Status is default. A null response,
		/// null data, or a non-default status throws OperationCanceledException, except when the
		/// message contains "Purchase not found", in which case the method returns normally.
		/// </summary>
		private void OnDeleteOrder(IOrder order)
		{
			if (order is IDeliveryOrder deliveryOrder)
			{
				if (!deliveryOrder.IsBraveNia())
				{
					return;
				}

				RestResponse<DeletedPurchaseResponceContent> response = order.DeleteFromSailPlay();

				if (response == null)
				{
					throw new OperationCanceledException();
				}

				if (response.Data == null)
				{
					throw new OperationCanceledException();
				}

				if (response.Data.Status != default)
				{
					if (response.Data.Message.Contains("Purchase not found"))
					{
					
					}
					else
					{
						throw new OperationCanceledException();
					}
				}
			}
		}

		/// <summary>
		/// Records the id before starting the task, so a repeated Closed event for this order is
		/// filtered out even while the task is pending. The order is sent only if GetCalcIdData
		/// yields a value.
		/// </summary>
		private void DeliveryOrderClosedHandle(EntityChangedEventArgs<IDeliveryOrder> arg)
		{
			_closedOrderIds.Add(arg.Entity.DeliveryId);

			Task.Run(() =>
			{
				try
				{
					IDeliveryOrder deliveryOrder = arg.Entity;

					if (deliveryOrder != null)
					{
						ulong? calcIdData = deliveryOrder.GetCalcIdData();

						if (calcIdData.HasValue)
						{
							// The client's main phone with the plus sign removed, e.g. "+123"
							// becomes "123". A missing client, phone list or main phone gives
							// null, and null is passed on as the telephone.
							string telephone = arg.Entity?.Client?.Phones?.FirstOrDefault(item => item.IsMain)?.Value?.Replace("+", "");

							deliveryOrder.SendToSailPlay(calcIdData.Value, telephone);
						}
					}
				}
				catch (Exception e)
				{
					Log.Error(e, e.Message);
				}
			});
		}

		/// <summary>
		/// Records the id so later change events for this delivery are ignored. The task then looks
		/// up the calc id by DeliveryId for deliveries passing IsBraveNia and stores it on the
		/// order.
		/// </summary>
		private void DeliveryOrderChangedHandle(EntityChangedEventArgs<IDeliveryOrder> arg)
		{
			_createdOrderIds.Add(arg.Entity.DeliveryId);

			Task.Run(() =>
			{
				try
				{
					IDeliveryOrder deliveryOrder = arg.Entity;

					if (deliveryOrder != null)
					{
						if (!deliveryOrder.IsBraveNia())
						{
							return;
						}

						ulong? deliveryCalcId = PluginContext.DeliveryClient.GetDeliveryCalcId(deliveryOrder.DeliveryId);

						if (deliveryCalcId.HasValue)
						{
							deliveryOrder.SetCalcIdData(deliveryCalcId.Value);
						}
						
						// A delivery first seen already closed goes straight to the closed handler
						// from here, after the calc id that the closed handler needs to send has
						// been stored.
						if (deliveryOrder.Status == OrderStatus.Closed)
						{
							DeliveryOrderClosedHandle(arg);
						}
					}
				}
				catch (Exception e)
				{
					Log.Error(e, e.Message);
				}
			});
		}

		/// <summary>
		/// Unsubscribes all three notification subscriptions.
		/// </summary>
		public void Dispose()
		{
			_subscription.Dispose();

			GC.SuppressFinalize(this);
		}
	}
}
