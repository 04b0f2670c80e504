using System;
using System.Collections.Generic;
using Resto.Front.Api.Data.Payments;
using Plugin.ZendeNix.App.Handlers.IikoIntegration;
using Plugin.ZendeNix.App.Handlers.IikoNotifications;
using Plugin.ZendeNix.App.Processors;
using Plugin.ZendeNix.App.Workers;
using Newtonsoft.Json;
using Plugin.ZendeNix.App.Extensions;
using Serilog;

namespace Plugin.ZendeNix
{
    /// <inheritdoc />
    /// <summary>
    /// Входная точка в плагин
    /// </summary>
    public static class Main
    {
        /// <summary>
        /// Метод, который вызывается при старте плагина
        /// происходит иницилизация всех классов, регистрация обработчиков событий и запуск фоновых задач
        /// </summary>
        public static void Run(Stack<IDisposable> subscriptions)
        {
            // Any exception from the startup steps is logged and rethrown, so a failed start is
            // not silently swallowed.
            try
            {
                //Регистрация внешней платежной системы 
                subscriptions.Push(ZendeNixPaymentProcessor.Register());
                //Регистрация обработчика внешних кнопок
                subscriptions.Push(new NavigatingScreenEventsHandler());
                
                // Subscriptions are pushed onto a stack, so they are disposed in reverse order of
                // registration.
                subscriptions.Push(new ButtonPosSettingHandler());
                
                Workers.Initialize(subscriptions);

                // Runs after the handlers are registered, so a failure here still leaves them on
                // the stack for disposal.
                LogStartupStats();

                // Reading the config here forces it to load before the first payment.
                Log.Warning("Started. MachineToken:{MachineToken}", PluginContext.ZendeNixConfig.MachineToken);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                throw;
            }
        }

        /// <summary>
        /// Метод, который вызывается при завершении работы плагина
        /// </summary>
        public static void Stop()
        {
        }

        /// <summary>
        /// Набор статистических данных, нужных на старте плагина
        /// </summary>
        private static void LogStartupStats()
        {
            // Resolving credentials here only forces the kernel to create them at startup; the
            // value is discarded.
            var _ = PluginContext.Credentials;

            Log.Information("HostRestaurant:{HostRestaurant}", PluginContext.Operations.GetHostRestaurant().ToJson(Formatting.Indented));

            try
            { 
                // A missing payment type is logged with the full list of payment types, because
                // payments cannot be made without it.
                var paymentType = PluginContext.Operations.GetZendeNixPaymentType();
                if (paymentType is null) 
                    Log.Error("Тип оплаты ZendeNix не найден: {PaymentTypes}", PluginContext.Operations.GetPaymentTypes().ToJson(Formatting.Indented));
                else
                    Log.Information("Тип оплаты ZendeNix найден: {@Payment}", PluginContext.Operations.GetPaymentTypes());
            }
            catch (Exception e)
            {
                // If the lookup itself throws, the payment type list is logged again for
                // diagnosis.
                Log.Error(e, "Тип оплаты ZendeNix не найден: {PaymentTypes}", PluginContext.Operations.GetPaymentTypes().ToJson(Formatting.Indented));
            }
        }
    }
}
