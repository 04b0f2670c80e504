/*
 * Connects the action selector's order data to WPF bindings and turns button presses into calls on
 * ActionSelectorModel. The display properties read the model's promocode and check-in data, and
 * show "???" when a value or the model is missing. The check-in, promocode and to-order commands
 * also store which button was pressed in the shared app cache, keyed by the order id. That value
 * outlives this view model and can be read back through LastPressedButton for up to twenty
 * minutes.
 */
using LazyCache;
using Microsoft.Extensions.Caching.Memory;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using System;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class ActionSelectorViewModel : BaseViewModel
    {
        #region Models

        /// <summary>
        /// Null when no model is set or the base model is not an ActionSelectorModel. The display
        /// properties below check for null, but the commands call Model directly.
        /// </summary>
        public ActionSelectorModel Model => base.Model as ActionSelectorModel;

        #endregion

        #region Parameters

        /// <summary>
        /// The key is the order id as a string, so every view model for the same order shares one
        /// value. Each write replaces the entry and sets a fresh twenty-minute absolute expiry. A
        /// missing or expired entry reads back as null.
        /// </summary>
        public ActionSelectorButton? LastPressedButton
        {
            get => PluginContext.AppCache.Get<ActionSelectorButton?>(Model?.OrderId.ToString());
            set => PluginContext.AppCache.Add(Model?.OrderId.ToString(), value, new MemoryCacheEntryOptions()
            {
                AbsoluteExpiration = DateTimeOffset.Now.AddMinutes(20)
            });
        }

        /// <summary>
        /// The phone wins over OriginId. For example, a blank phone with OriginId "A1" gives "A1",
        /// and both blank gives "???".
        /// </summary>
        public string GuestId
        {
            get
            {
                if (Model == null)
                {
                    return "???";
                }

                if (Model.OrderCheckinData == null)
                {
                    return "???";
                }

                if (string.IsNullOrWhiteSpace(Model.OrderCheckinData.UserPhone))
                {
                    if (string.IsNullOrWhiteSpace(Model.OrderCheckinData.OriginId))
                    {
                        return "???";
                    }
                    else
                    {
                        return Model.OrderCheckinData.OriginId;
                    }
                }
                else
                {
                    return Model.OrderCheckinData.UserPhone;
                }
            }
        }

        /// <summary>
        /// True when any of promocode, phone or OriginId is non-blank. These are the same values
        /// that GuestId and Promocode show instead of "???".
        /// </summary>
        public bool Closable => !string.IsNullOrWhiteSpace(Model?.OrderPromocode)
                                || !string.IsNullOrWhiteSpace(Model?.OrderCheckinData?.UserPhone)
                                || !string.IsNullOrWhiteSpace(Model?.OrderCheckinData?.OriginId);
        public string Promocode
        {
            get
            {
                if (Model == null)
                {
                    return "???";
                }

                if (string.IsNullOrWhiteSpace(Model.OrderPromocode))
                {
                    return "???";
                }
                else
                {
                    return Model.OrderPromocode;
                }
            }
        }
        public bool IsEmptyViewManager => Model?.ViewManager == null;

        public bool EnabledMtsPremium => PluginContext.Config.EnabledMtsPremium;

        #endregion

        #region Commands

        /// <summary>
        /// Each command property builds a new RelayCommand every time it is read.
        /// </summary>
        public RelayCommand GuestRegistrationCommand => new RelayCommand(o => Model.GoToRegistrationPopUp(), null);

        public RelayCommand NewCardCommand => new RelayCommand(o => Model.GoToNewCardPopUp(), null);

        public RelayCommand CheckinCommand => new RelayCommand(o =>
        {
            // Navigation runs first, so the button is recorded only if GoToCheckInPopUp returns
            // without throwing.
            Model.GoToCheckInPopUp();

            SetLastPressedButton(ActionSelectorButton.Checkin);
        }, null);

        public RelayCommand PromocodeCommand => new RelayCommand(o =>
        {
            Model.GoToPromocodePopUp();

            SetLastPressedButton(ActionSelectorButton.Promocode);
        }, null);

        public RelayCommand MtsBonusCommand => new RelayCommand(o => Model.GoToMtsBonusPopUp(), null);

        public RelayCommand ToOrderCommand => new RelayCommand(o =>
        {
            Model.ToOrder();

            SetLastPressedButton(ActionSelectorButton.ToOrder);
        }, null);

        public RelayCommand CloseCommand => new RelayCommand(o => Model.Close(), null);

        #endregion

        #region Methods

        private void SetLastPressedButton(ActionSelectorButton button)
        {
            LastPressedButton = button;
        }

        #endregion

        #region Support classes and ENUM's

        /// <summary>
        /// Only the check-in, promocode and to-order commands record a button. Registration, new
        /// card, MTS bonus and close leave the cached value unchanged.
        /// </summary>
        public enum ActionSelectorButton
        {
            Checkin,
            Promocode,
            ToOrder
        }

        #endregion
    }
}
