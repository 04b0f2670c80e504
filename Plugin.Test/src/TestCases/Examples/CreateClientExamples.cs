/*
 * Adds a plugins-menu button that asks for a name and then a phone number on the on-screen
 * keyboard and registers a new client with them. The dialogs run on the callback's own thread,
 * while the edit session is built and submitted inside Task.Run. The async void callback awaits
 * that task, so a failed submit comes back to its catch. The button's disposable is pushed onto
 * the caller's stack, and disposing it removes the button.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Plugin.Extension;
using Resto.Front.Api.Data.Brd;

namespace Plugin.Test.TestCases.Examples
{
    public static class CreateClientExamples
    {
        public static void CreateClientButton(Stack<IDisposable> subscriptions)
        {
            // The callback receives the view manager and receipt printer as a pair; only the view
            // manager is used.
            subscriptions.Push(PluginContext.Operations.AddButtonToPluginsMenu("Создать клиента", CreateClient));
        }

        /// <summary>
        /// Menu callback. The async overload is awaited, so this catch also sees a failed submit on
        /// the pool thread; the failure is logged and shown to the user.
        /// </summary>
        private static async void CreateClient((Resto.Front.Api.UI.IViewManager, Resto.Front.Api.IReceiptPrinter) arg)
        {
            try
            {
                await CreateClient(arg.Item1);
            }
            catch (Exception e)
            {
                Serilog.Log.Error(e, "Неудалось добавить гостя к заказу: {ErrorMessage}", e.Message);
                PluginContext.Operations.AddErrorMessage($"Неудалось создать клиента: {e.Message}");
            }
        }

        private static async Task CreateClient(Resto.Front.Api.UI.IViewManager viewManager)
        {
            var name = viewManager.ShowKeyboard("Введите имя");
            var phone = viewManager.ShowKeyboard("Введите номер телефона");
            await Task.Run(() =>
            {
                var session = PluginContext.Operations.CreateEditSession();
                // A fresh Guid becomes the new client's id, the single phone is flagged as main,
                // and the current local time is passed as the last argument.
                session.CreateClient(Guid.NewGuid(), name, new List<PhoneDto> {new PhoneDto {IsMain = true, PhoneValue = phone}}, null, DateTime.Now);
                PluginContext.Operations.SubmitChanges(PluginContext.Credentials, session);
            });
        }
    }
}
