/*
 * Adds a plugins-menu item that opens TestView through the view session. If showing the window
 * throws, the error appears as a ten-second message instead of propagating.
 */
using System;
using System.Collections.Generic;
using Plugin.Test.App.Extensions;

namespace Plugin.Test.TestCases.Examples
{
    public static class UiExamples
    {
        public static void Show(Stack<IDisposable> subscriptions)
        {
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Вывод окна", param =>
            {
                try
                {
                    PluginContext.ViewSession.ShowView<App.Wpf.Views.TestView>();
                }
                catch (Exception e)
                {
                    // Only the exception message is shown. The exception is not logged.
                    PluginContext.Operations.AddErrorMessage(e.Message, "Sample", TimeSpan.FromSeconds(10));
                }
            }));
        }
    }
}
