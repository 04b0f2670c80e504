// Stand-in for the Awesome.Iiko.ViewSession library (not served by any registry here): the view
// session that shows a plug-in's WPF windows over the front terminal, the MVVM base classes, the
// screen helper, and Awesome.Iiko.Pos.Models.IikoPosAuthenticateData.
using System;
using System.Collections.Generic;
using System.IO.Packaging;
using System.Linq;
using System.Threading;
using System.Windows;
namespace Awesome.Iiko.ViewSession
{
    public interface IViewSession
    {
        Window CurrentView { get; }
        void ShowView(Func<Window> viewFactory);
        void Close();
    }
    /// <summary>
    /// Shows one view at a time as a modal window: ShowView blocks until that window is closed.
    /// A call from a thread that is not already a view's UI thread gets its own STA thread with its
    /// own dispatcher; a call from a view's callback (its UI thread) shows the next view modally
    /// on that thread. Close closes the view on top; CurrentView is that view, or null.
    /// </summary>
    public class ViewSession : IViewSession
    {
        private readonly Awesome.Iiko.ViewSession.Enums.ProcessAttachingType _attachingType;
        private readonly Stack<Window> _views = new Stack<Window>();
        private readonly object _lock = new object();

        public ViewSession(Awesome.Iiko.ViewSession.Enums.ProcessAttachingType type)
        {
            _attachingType = type;
        }

        /// <summary>
        /// Process-wide set-up before any view is built: makes sure the "pack:" URI scheme used by
        /// XAML resources is registered.
        /// </summary>
        public static void Initialize()
        {
            var unused = PackUriHelper.UriSchemePack;
        }

        public Window CurrentView
        {
            get
            {
                lock (_lock)
                {
                    return _views.Count == 0 ? null : _views.Peek();
                }
            }
        }

        public void ShowView(Func<Window> viewFactory)
        {
            var current = CurrentView;
            if (current != null && current.Dispatcher.CheckAccess())
            {
                ShowModal(viewFactory);
                return;
            }

            Exception error = null;
            var thread = new Thread(() =>
            {
                try
                {
                    ShowModal(viewFactory);
                }
                catch (Exception exception)
                {
                    error = exception;
                }
                finally
                {
                    System.Windows.Threading.Dispatcher.CurrentDispatcher.InvokeShutdown();
                }
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.IsBackground = true;
            thread.Start();
            thread.Join();
            if (error != null)
            {
                throw error;
            }
        }

        private void ShowModal(Func<Window> viewFactory)
        {
            var view = viewFactory();
            if (view == null)
            {
                return;
            }
            lock (_lock)
            {
                _views.Push(view);
            }
            try
            {
                view.ShowDialog();
            }
            finally
            {
                lock (_lock)
                {
                    if (_views.Count > 0 && _views.Peek() == view)
                    {
                        _views.Pop();
                    }
                }
            }
        }

        public void Close()
        {
            var view = CurrentView;
            view?.Dispatcher.Invoke(() => view.Close());
        }
    }
}
namespace Awesome.Iiko.ViewSession.Enums { public enum ProcessAttachingType { XWindowMessages, Exe } }
namespace Awesome.Iiko.ViewSession.Base
{
    /// <summary>Base of the models that the plug-ins' containers register and build.</summary>
    public abstract class BaseModel { }
    /// <summary>Base of the view models that the plug-ins' containers register and build.</summary>
    public abstract class BaseViewModel { }
}
namespace Awesome.Iiko.ViewSession.Helpers
{
    public static class ScreenHelper
    {
        /// <summary>The first screen the predicate accepts, or null (e.g. no guest screen).</summary>
        public static System.Windows.Forms.Screen GetScreen(Func<System.Windows.Forms.Screen, bool> predicate) =>
            System.Windows.Forms.Screen.AllScreens.FirstOrDefault(predicate);
    }
}
namespace Awesome.Iiko.ViewSession.Extensions
{
    /// <summary>Extensions for view sessions; none is called yet, the class keeps the namespace that 007 imports.</summary>
    public static class ViewSessionExtensions { }
}
namespace Awesome.Iiko.Pos.Models { public class IikoPosAuthenticateData { public string Login { get; set; } public string Password { get; set; } public int? Port { get; set; } public string Server { get; set; } } }
