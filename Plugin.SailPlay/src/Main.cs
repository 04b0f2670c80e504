/*
 * Starts the plugin. It records the project name, release type and version, and stops with an
 * authentication error when no credentials resolve. It then registers both payment processors, six
 * event handlers and, if the config enables it, the cheque task processor, pushing each returned
 * disposable onto the caller's stack. Finally it hands that stack to the queue workers.
 * PluginContext supplies the credentials and config, and Stop only logs.
 */
using Plugin.SailPlay.App.DependencyInjection.Controllers;
using Plugin.SailPlay.App.Workers;
using Plugin.SailPlay.App.Processors.SailPlay;
using System;
using System.Collections.Generic;
using Resto.Front.Api.Exceptions;
using Plugin.SailPlay.App.Handlers;
using Plugin.SailPlay.App.Processors;

namespace Plugin.SailPlay
{
    public static class Main
    {
        public static string ProjectName { get; private set; }

        public static string ReleaseType { get; private set; }

        public static string ReleaseVersion { get; private set; }

        public static void Run(Stack<IDisposable> subscriptions, string projectName, string releaseType, string releaseVersion)
        {
            Serilog.Log.Information("Starting...");

            // These are assigned before the credentials check, so they hold the passed values even
            // when Run then throws.
            ProjectName = projectName;
            ReleaseType = releaseType;
            ReleaseVersion = releaseVersion;

            // Checked before any registration, so a failure here leaves nothing pushed onto the
            // stack.
            if (PluginContext.Credentials == null)
            {
                throw new AuthenticationException(
                    "User with pin code <PLUGIN_PIN> not found");
            }

            //подключение процессоров оплаты SailPlay
            subscriptions.Push(SailPlayPaymentProcessor.Register());
            subscriptions.Push(SailPlayDiscountPaymentProcessor.Register());

            //подключение обработчиков событий
            subscriptions.Push(new OrderEventsHandler());
            subscriptions.Push(new DeliveryOrderHandler());
            subscriptions.Push(new CafeSessionEventsHandler());
            subscriptions.Push(new NavigatingScreenEventsHandler());
            subscriptions.Push(new PluginButtonsEventsHandler());
            subscriptions.Push(new IikoBarcodeScannedHandler());

            // When this flag is off, no cheque processor entry is pushed.
            if(PluginContext.Config.EnabledChequeProcessor)
                //подключение обработчика чеков
                subscriptions.Push(SailPlayChequeTaskProcessor.Register());

            //воркер - обработчик очереди
            Workers.Initialize(subscriptions);

        }

        public static void Stop()
        {
            Serilog.Log.Information("Stoping...");
        }
    }
}
