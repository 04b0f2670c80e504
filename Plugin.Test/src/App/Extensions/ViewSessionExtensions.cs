/*
 * Opens a window of type T through the view session, passing a factory that builds the window with
 * the DI resolver.
 */
using System.Windows;
using Awesome.Iiko.ViewSession;
using Plugin.Extension.MarkupExtensions;

namespace Plugin.Test.App.Extensions
{
    public static class ViewSessionExtensions
    {
        public static void ShowView<T>(this IViewSession viewSession) where T : Window
        {
            viewSession.ShowView(() => (T)DISource.Resolver(typeof(T)));
        }
    }    
}
