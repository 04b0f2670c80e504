/*
 * Payment wait window. Generator gives the paid, cancel and pay-check callbacks to a new
 * WaitPayModel and builds the window through MvvmFactory.CreateWindow.
 */
using System;
using System.Windows;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models;
using Plugin.Ixtano.App.Wpf.ViewModels;

namespace Plugin.Ixtano.App.Wpf.Views
{
    public partial class WaitPayView
    {
        public WaitPayView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// onShown вызывается один раз, когда окно показано, в потоке окна.
        /// </summary>
        public static Window Generator(string title, string description, Action<WaitPayView> onShown, Action onPaid, Action onCancel, Func<bool> checkPay)
        {
            var view = new WaitPayView();
            // ContentRendered fires after the first render, so onShown gets a visible window. A
            // null onShown is skipped.
            view.ContentRendered += (sender, args) => onShown?.Invoke(view);

            var model = new WaitPayModel(title, description, onPaid, onCancel, checkPay);
            var viewModel = new WaitPayViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
