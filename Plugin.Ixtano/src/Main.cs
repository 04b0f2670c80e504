using System;
using System.Collections.Generic;
using Plugin.Extension.Extensions;
using Plugin.Ixtano.App.Handlers;
using Plugin.Ixtano.App.Processors.Click;
using Plugin.Ixtano.App.Processors.PayMe;
using Plugin.Ixtano.App.Workers;
using Resto.Front.Api.Exceptions;
using Serilog;

namespace Plugin.Ixtano
{
    public static class Main
    {
        /// <summary>
        /// Подключает процессоры оплаты, наблюдателей колл-центра, кнопки и воркер; всё кладётся в стек,
        /// который освобождается в обратном порядке.
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            // Логгер настраивается до первого обращения к клиентам: они запоминают Log.Logger при создании.
            Log.Logger = new LoggerConfiguration()
                .MinimumLevel.Debug()
                .WriteTo.IikoSink()
                .CreateLogger();

            Log.Information("Starting...");

            if (PluginContext.Credentials == null)
            {
                throw new AuthenticationException("User with pin code <PIN> not found");
            }

            //подключение процессоров оплаты
            subscriptions.Push(PayMePaymentProcessor.Register());
            subscriptions.Push(ClickPaymentProcessor.Register());

            //подключение наблюдателей оплат колл-центра
            subscriptions.Push(PayMeCallCenterPaymentProcessor.Register());
            subscriptions.Push(ClickCallCenterPaymentProcessor.Register());

            //кнопки конфигураторов
            subscriptions.Push(new PluginButtonsHandler());

            //воркер отправки заказов на готовку
            Workers.Initialize(subscriptions);
        }

        public static void Stop()
        {
            Log.Information("Stoping...");
        }
    }
}
