/*
 * Shows two plugin basics: writing Serilog entries in plain, templated, destructured and
 * exception-bearing forms, and putting a pop-up notification on the iiko.Front screen each time an
 * order changes. Run calls the logging samples once, then leaves one Rx subscription on the
 * caller's stack; that subscription stays active until it is disposed.
 */
using System;
using System.Collections.Generic;
using System.Reactive.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Serilog;

namespace Plugin.Test.TestCases.Examples
{
    public static class Demo
    {
        /// <summary>
        /// Format template for the on-screen text; {0} receives the order number via String.Format.
        /// </summary>
        private const string TemplateMessage = "Сообщение для пользователя об изменении заказа номер {0}!";

        /// <summary>
        /// Shown as the plugin name in every notification this class raises.
        /// </summary>
        private const string PluginNameForUiMessages = "Наименование плагина";

        /// <summary>
        /// The logging examples run first and finish right away; only the notification example
        /// pushes anything onto the stack, one subscription.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            LoggerExample();
            NotificationExample(subscriptions);
        }

        #region Примеры работы с логгером

        private static void LoggerExample()
        {
            // Запись простого текста
            Log.Information("Some text");
            Log.Warning("Some text");
            Log.Error("Some text");

            // Списочное форматирование сообщения. Наиболее часто используемые типы
            // положений, внутри /логгируемого/ шаблонного сообщения:
            // {Text} - простой текст
            // {@Object} - сериализованный объект
            // {$Object} - текстовое представление объекта, в том числе и встроенное
            //             переопределение метода /ToString/
            // Попытка сериализации объекта, содержащего ссылку на себя же может
            // привести к StackOverflowException
            Log.Information("{FirstText}: {SecondText}",
                "This text will be placed in the template as FirstText",
                "This text will be placed in the template as SecondText");

            // Сериализация объекта
            var logObject = new LogObject<string, LogNestedObject<string>>("Some text", new LogNestedObject<string>("Some text in nested object"));
            // The @ prefix tells Serilog to destructure the object into its properties, nested
            // object included, rather than calling ToString.
            Log.Information("Logging an object: {@LogObject}", logObject);

            // Выведение ошибки с полным стэк трэйсом ошибки
            try
            {
                // Thrown on purpose so the catch below has a real exception carrying a stack
                // trace.
                throw new FormatException("Exception whose stacktrace and parameters should be logged");
            }
            catch (Exception ex)
            {
                // Passing ex as the first argument attaches the whole exception, stack trace
                // included, to the entry; the message is also placed into the template.
                Log.Error(ex, "Additional explanation on the received error in the execution context: {Message}", ex.Message);
            }
        }

        #endregion

        #region Примеры отображения оповещения в iiko.Front

        /// <summary>
        /// Each OrderChanged event is projected to its order entity, logged, and turned into a
        /// ten-second notification.
        /// </summary>
        private static void NotificationExample(Stack<IDisposable> subscriptions)
        {
            // Пример как выводить сообщения при вызове события изменения заказа.
            subscriptions.Push(PluginContext.Notifications.OrderChanged
                                .Select(arg => arg.Entity)
                                .Subscribe(order =>
                                {
                                    // An exception is logged here instead of escaping into the Rx
                                    // pipeline, where it would end the subscription and stop all
                                    // later notifications.
                                    try
                                    {
                                        // Логгируем событие
                                        Log.Information("Order with number {OrderNumber} has been changed!", order.Number);
                                        // Создаем сообщения для пользователя
                                        String text = String.Format(TemplateMessage, order.Number);
                                        // Выводим сообщение.
                                        PluginContext.Operations
                                            .AddNotificationMessage(
                                                notificationMessage: text,
                                                pluginName: PluginNameForUiMessages,
                                                duration: TimeSpan.FromSeconds(10));
                                    }
                                    catch (Exception ex)
                                    {
                                        // The order number is read again in the catch, so the
                                        // error entry still names the order whose handling failed.
                                        Log.Error(ex, "Failed to process order change with number {OrderNumber}", order.Number);
                                    }
                                }));
        }

        #endregion
    }
}
