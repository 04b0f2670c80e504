/*
 * Wraps the terminal's operation service for on-screen messages, receipt printing and delivery
 * problem flags. The three message helpers share one pattern: a default display time, a silent
 * return on a null service or blank text, and a log entry. None of them lets an exception escape.
 * Print with text builds markup and delegates to Print with an element, which reports its own
 * failures through AddErrorMessage.
 */
using System;
using System.Xml.Linq;
using Resto.Front.Api;
using Resto.Front.Api.Data.Print;
using Serilog;

namespace Plugin.Ixtano.App.Extensions
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// Errors stay on screen longest: 8 s by default, against 4 s for warnings and 2 s for
        /// notifications.
        /// </summary>
        public static void AddErrorMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                // The default is applied before the guard, so the logged timeout is never null.
                timeout ??= TimeSpan.FromSeconds(8);
                if (operationService == null || string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                // Every message is posted under the sender name "Ixtano".
                operationService.AddErrorMessage(message, "Ixtano", timeout);
                Log.Information("Notification [ERROR] {Sender} {Timeout}: {Message}", "Ixtano", timeout, message);
            }
            catch (Exception ex)
            {
                // Display failures are only logged, so callers can post messages from error paths
                // without risking a second exception.
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        public static void AddNotificationMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                timeout ??= TimeSpan.FromSeconds(2);
                if (operationService == null || string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddNotificationMessage(message, "Ixtano", timeout);
                Log.Information("Notification [INFO] {Sender} {Timeout}: {Message}", "Ixtano", timeout, message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        public static void AddWarningMessage(this IOperationService operationService, string message, TimeSpan? timeout = null)
        {
            try
            {
                timeout ??= TimeSpan.FromSeconds(4);
                if (operationService == null || string.IsNullOrWhiteSpace(message))
                {
                    return;
                }

                operationService.AddWarningMessage(message, "Ixtano", timeout);
                Log.Information("Notification [WARN] {Sender} {Timeout}: {Message}", "Ixtano", timeout, message);
            }
            catch (Exception ex)
            {
                Log.Error(ex, "Failed to display message {Message} on screen due to error: {ErrorMessage}", message, ex.Message);
            }
        }

        public static void Print(this IOperationService operationService, XElement element)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // The printer lookup is outside the try, so an exception from it reaches the caller
            // instead of being turned into an on-screen error.
            var printer = operationService.TryGetDocumentPrinter(null, false);
            try
            {
                var document = new Document
                {
                    Markup = element
                };
                operationService.Print(printer, document, false);
                Log.Information("Document print: {Document}", document.Markup);
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                // A print failure is shown to the operator for 10 s, and the exception is not
                // rethrown.
                operationService.AddErrorMessage("Печать чека не доступна из-за ошибки: " + ex.Message, TimeSpan.FromSeconds(10));
            }
        }

        public static void Print(this IOperationService operationService, string text)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            // The text is nested inside two "left" elements. For example, "Paid" becomes
            // <left><left>Paid</left></left>.
            var document = new XElement("left",
                new XElement("left",
                    text));

            operationService.Print(document);
        }

        /// <summary>
        /// Sets the problem comment and the problem flag in one edit session, so both are submitted
        /// together.
        /// </summary>
        public static void SetDeliveryProblem(this IOperationService operationService, string comment, Resto.Front.Api.Data.Orders.IOrder order)
        {
            if (operationService == null)
            {
                throw new ArgumentNullException(nameof(operationService));
            }

            var editSession = operationService.CreateEditSession();
            // The order is passed as a delivery order stub; an order that is not a stub is passed
            // as null.
            editSession.ChangeDeliveryProblemComment(comment, order as Resto.Front.Api.Editors.Stubs.IDeliveryOrderStub);
            editSession.ChangeDeliveryProblemStatus(true, order as Resto.Front.Api.Editors.Stubs.IDeliveryOrderStub);
            operationService.SubmitChanges(PluginContext.Credentials, editSession);
        }
    }
}
