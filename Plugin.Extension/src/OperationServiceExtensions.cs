using System;
using Resto.Front.Api;

namespace Plugin.Extension
{
    public static class OperationServiceExtensions
    {
        /// <summary>
        /// The notice is titled with the project's name (Consts.ProjectName);
        /// every notice defaults to a five-second timeout when none is given.
        /// </summary>
        public static void AddNotificationMessage(this IOperationService operationService, string message,
            TimeSpan? timeout = null) =>
            operationService.AddNotificationMessage(message, Consts.ProjectName, timeout ?? TimeSpan.FromSeconds(5));

        /// <summary>
        /// Same title and five-second default as the notification overload; only the severity shown
        /// to the cashier differs.
        /// </summary>
        public static void AddErrorMessage(this IOperationService operationService, string message,
            TimeSpan? timeout = null) =>
            operationService.AddErrorMessage(message, Consts.ProjectName, timeout ?? TimeSpan.FromSeconds(5));

        /// <summary>
        /// Warning variant with the same title and default timeout.
        /// </summary>
        public static void AddWarningMessage(this IOperationService operationService, string message,
            TimeSpan? timeout = null) =>
            operationService.AddWarningMessage(message, Consts.ProjectName, timeout ?? TimeSpan.FromSeconds(5));
    }
}
