/*
 * Presents a guest's loyalty data for an order to a WPF view through an OrderGuestInfoModel, which
 * the constructor creates when none is present. The guest fields, points and promocode state,
 * panel visibilities, product and action collections and history pages are all read from the
 * model, with fixed fallbacks when it is missing. Four select commands switch between the guest
 * info, orders history, points history and privilege panels, each enabled only while its own panel
 * is not visible. Other commands forward points, promocode, product and navigation actions to the
 * model.
 */
using System;
using System.Collections.ObjectModel;
using System.Windows;
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Helpers;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class OrderGuestInfoViewModel : BaseViewModel
    {
        /// <summary>
        /// The cast yields null if base.Model holds another type, which is why the getters use
        /// null-conditional reads.
        /// </summary>
        public new OrderGuestInfoModel Model =>
            base.Model as OrderGuestInfoModel;
        /// <summary>
        /// Read-only: the order id comes from the model and cannot be set from the view, falling
        /// back to Guid.Empty.
        /// </summary>
        public Guid OrderId =>
            Model?.OrderId ?? Guid.Empty;

        public string Phone
        {
            get => Model?.Phone;
            set => Model.Phone = value;
        }

        public string Name
        {
            get => Model?.Name;
            set => Model.Name = value;
        }

        public string Tags
        {
            get => Model?.Tags;
            set => Model.Tags = value;
        }

        public string Promocode
        {
            get => Model?.Promocode;
            set => Model.Promocode = value;
        }
        /// <summary>
        /// Points and Balance read 0 without a model; their setters write through and need a model.
        /// </summary>
        public int Points
        {
            get => Model?.Points ?? 0;
            set => Model.Points = value;
        }
        public int Balance
        {
            get => Model?.Balance ?? 0;
            set => Model.Balance = value;
        }
        /// <summary>
        /// Both activation flags read false without a model.
        /// </summary>
        public bool IsPointsActivated
        {
            get => Model?.IsPointsActivated ?? false;
            set => Model.IsPointsActivated = value;
        }

        public bool IsPromocodeActivated
        {
            get => Model?.IsPromocodeActivated ?? false;
            set => Model.IsPromocodeActivated = value;
        }

        /// <summary>
        /// All five visibilities fall back to Hidden, not Collapsed, so with no model the panels
        /// keep their layout space while not shown.
        /// </summary>
        public Visibility EnabledBonusWriteOff
        {
            get => Model?.EnabledBonusWriteOff ?? Visibility.Hidden;
            set => Model.EnabledBonusWriteOff = value;
        }
        public Visibility GuestInfoVisibility
        {
            get => Model?.GuestInfoVisibility ?? Visibility.Hidden;
            set => Model.GuestInfoVisibility = value;
        }
        public Visibility OrdersHistoryVisibility
        {
            get => Model?.OrdersHistoryVisibility ?? Visibility.Hidden;
            set => Model.OrdersHistoryVisibility = value;
        }
        public Visibility PointsHistoryVisibility
        {
            get => Model?.PointsHistoryVisibility ?? Visibility.Hidden;
            set => Model.PointsHistoryVisibility = value;
        }
        public Visibility PrivilegeVisibility
        {
            get => Model?.PrivilegeVisibility ?? Visibility.Hidden;
            set => Model.PrivilegeVisibility = value;
        }

        public PromocodeHelper.PromocodeStatus PromocodeStatus
        {
            get => Model?.PromocodeStatus ?? PromocodeHelper.PromocodeStatus.Default;
            set => Model.PromocodeStatus = value;
        }

        /// <summary>
        /// Without a model the title comes from the culture resource string_promocode rather than
        /// being null.
        /// </summary>
        public string PromocodeTitle
        {
            get => Model?.PromocodeTitle ?? CultureHelper.GetCultureString("string_promocode");
            set => Model.PromocodeTitle = value;
        }

        #region Settings favorite/bonus products

        /// <summary>
        /// Each flag is true when its collection is null or has no items; for example a
        /// FavoriteProductCollection with 0 products and a null one both give true. These read the
        /// collection properties below, so they follow whatever the model holds.
        /// </summary>
        public bool IsFavoriteProductCollectionEmpty
        {
            get => FavoriteProductCollection == null || !(FavoriteProductCollection.Count > 0);
        }
        public bool IsBonusProductCollectionEmpty
        {
            get => BonusProductCollection == null || !(BonusProductCollection.Count > 0);
        }
        public bool IsRecommendationProductCollectionEmpty
        {
            get => RecommendationProductCollection == null || !(RecommendationProductCollection.Count > 0);
        }
        public bool IsPersonalActionCollectionEmpty
        {
            get => PersonalActionCollection == null || !(PersonalActionCollection.Count > 0);
        }

        public ObservableCollection<Product> FavoriteProductCollection
        {
            get => Model?.FavoriteProductCollection;
            set => Model.FavoriteProductCollection = value;
        }
        public ObservableCollection<Product> BonusProductCollection
        {
            get => Model?.BonusProductCollection;
            set => Model.BonusProductCollection = value;
        }
        public ObservableCollection<Product> RecommendationProductCollection
        {
            get => Model?.RecommendationProductCollection;
            set => Model.RecommendationProductCollection = value;
        }
        public ObservableCollection<MarketingAction> PersonalActionCollection
        {
            get => Model?.PersonalActionCollection;
            set => Model.PersonalActionCollection = value;
        }

        #endregion
        #region Settings orders/points history & privileges

        /// <summary>
        /// These history and privilege collections are read-only here and come straight from the
        /// model.
        /// </summary>
        public ObservableCollection<OrderHistory> OrdersHistoryView =>
            Model?.OrdersHistoryView;
        public ObservableCollection<PointsHistory> PointsHistoryView =>
            Model?.PointsHistoryView;
        public ObservableCollection<PrivilegeItem> PrivilegeItemCollection =>
            Model?.PrivilegeItemCollection;
        public ObservableCollection<SubscriptionItem> SubscriptionItemCollection =>
            Model?.SubscriptionItemCollection;

        /// <summary>
        /// Page indexes for the two histories, 0 without a model; the Up and Down commands below
        /// ask the model to move them.
        /// </summary>
        public int OrdersHistoryIndexView =>
            Model?.OrdersHistoryIndexView ?? 0;
        public int PointsHistoryIndexView =>
            Model?.PointsHistoryIndexView ?? 0;

        #endregion

        /// <summary>
        /// Unlike the other commands, this passes the model's AddProduct and CanAddProduct methods
        /// directly, so reading it with no model throws instead of doing nothing; the string
        /// parameter from the view reaches both.
        /// </summary>
        public RelayCommand<string> AddProductCommand => new RelayCommand<string>(Model.AddProduct, Model.CanAddProduct);

        public RelayCommand BackCommand => new RelayCommand(delegate (object _)
        {
            Model?.GoToBack();
        });

        public RelayCommand ToOrderCommand => new RelayCommand(delegate (object _)
        {
            Model?.ToOrder();
        });

        public RelayCommand PointsKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowPointsKeyboard();
        });

        public RelayCommand PromocodeKeyboardCommand => new RelayCommand(delegate (object _)
        {
            Model?.ShowPromocodeKeyboard();
        });

        public RelayCommand PointsActivateCommand => new RelayCommand(delegate (object _)
        {
            Model?.PointsActivate();
        });

        /// <summary>
        /// ClearPoints and RemovePromocode are commands even though their names lack the Command
        /// suffix, so bindings must use these exact names.
        /// </summary>
        public RelayCommand ClearPoints => new RelayCommand(delegate (object _)
        {
            Model?.ClearPoints();
        });

        public RelayCommand PromocodeActivateCommand => new RelayCommand(delegate (object _)
        {
            Model?.PromocodeActivate();
        });

        public RelayCommand RemovePromocode => new RelayCommand(delegate (object _)
        {
            Model?.RemovePromocode();
        });

        /// <summary>
        /// Enabled only while the guest info panel is not already visible, so the selected panel's
        /// button is disabled.
        /// </summary>
        public RelayCommand GuestInfoSelectCommand => new RelayCommand(delegate (object _)
        {
            Model?.GuestInfoSelect();
        }, (object _) => GuestInfoVisibility != Visibility.Visible);

        #region Orders & Points history

        /// <summary>
        /// Up is gated by the model's IsLastOrdersHistoryView and Down by IsFirstOrdersHistoryView;
        /// both are disabled without a model. The points history pair below follows the same
        /// pattern.
        /// </summary>
        public RelayCommand UpOrdersHistoryIndexViewCommand => new RelayCommand(delegate (object _)
        {
            Model?.UpOrdersHistoryIndexView();
        }, (object _) => Model?.IsLastOrdersHistoryView ?? false);
        public RelayCommand DownOrdersHistoryIndexViewCommand => new RelayCommand(delegate (object _)
        {
            Model?.DownOrdersHistoryIndexView();
        }, (object _) => Model?.IsFirstOrdersHistoryView ?? false);

        /// <summary>
        /// Same rule as GuestInfoSelectCommand, for the orders history panel.
        /// </summary>
        public RelayCommand OrdersHistorySelectCommand => new RelayCommand(delegate (object _)
        {
            Model?.OrdersHistorySelect();
        }, (object _) => OrdersHistoryVisibility != Visibility.Visible);

        public RelayCommand UpPointsHistoryIndexViewCommand => new RelayCommand(delegate (object _)
        {
            Model?.UpPointsHistoryIndexView();
        }, (object _) => Model?.IsLastPointsHistoryView ?? false);
        public RelayCommand DownPointsHistoryIndexViewCommand => new RelayCommand(delegate (object _)
        {
            Model?.DownPointsHistoryIndexView();
        }, (object _) => Model?.IsFirstPointsHistoryView ?? false);

        public RelayCommand PointsHistorySelectCommand => new RelayCommand(delegate (object _)
        {
            Model?.PointsHistorySelect();
        }, (object _) => PointsHistoryVisibility != Visibility.Visible);

        #endregion

        #region Privileges

        /// <summary>
        /// Enabled while the privilege panel is Hidden or Collapsed, that is, any value other than
        /// Visible.
        /// </summary>
        public RelayCommand PrivilegeSelectCommand => new RelayCommand(delegate (object _)
        {
            Model?.PrivilegeSelect();
        }, (object _) => PrivilegeVisibility != Visibility.Visible);

        #endregion

        /// <summary>
        /// Keeps any model already assigned; otherwise a fresh OrderGuestInfoModel backs every
        /// property.
        /// </summary>
        public OrderGuestInfoViewModel()
        {
            base.Model = (base.Model ?? new OrderGuestInfoModel());
        }
    }
}
