/*
 * Hosts a WPF POS settings window that reacts to a static window-status stream: false closes it,
 * true toggles between normal and minimized. Generator builds the window with its model and view
 * model and passes all three to MvvmFactory.CreateWindow. Dispose ends the subscription taken in
 * the constructor.
 */
using System;
using System.Reactive.Disposables;
using Clients.ZendeNix.Pos;
using Plugin.ZendeNix.App.Helpers;
using Plugin.ZendeNix.App.Wpf.Base;
using Plugin.ZendeNix.App.Wpf.Models;
using Plugin.ZendeNix.App.Wpf.ViewModels;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.ZendeNix.App.Wpf.Views
{
    /// <summary>
    /// Interaction logic for SettingPosView.xaml
    /// </summary>
    public partial class SettingPosView : IDisposable
    {
        private readonly CompositeDisposable _disposable = new CompositeDisposable();

        public SettingPosView()
        {
            InitializeComponent();

            // The subscription is kept in _disposable so Dispose can detach this window from the
            // static subject.
            _disposable.Add(RxWindowStatus.ChangeStateSubject.Subscribe(WindowStatusChange));
        }

        public static System.Windows.Window Generator(IViewManager viewManager,
            ILogger logger, PosClient client)
        {
            var window = new SettingPosView();

            var model = new SettingPosModel(viewManager, logger, client);

            var viewModel = new SettingPosViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, window);
        }

        private void WindowStatusChange(bool status)
        {
            // The callback runs on whichever thread emits, so window changes are queued onto the
            // window's dispatcher.
            Dispatcher.BeginInvoke(new Action(() =>
            {
                if (status == false)
                {
                    Close();
                }
                else
                {
                    // Both Maximized and Minimized return to Normal, and Normal goes to Minimized.
                    WindowState = WindowState != System.Windows.WindowState.Normal
                        ? System.Windows.WindowState.Normal
                        : System.Windows.WindowState.Minimized;
                }
            }));
        }
        
        public void Dispose()
        {
            _disposable.Dispose();
        }
    }
}
