using System;
using System.Text;

namespace Plugin.SailPlay.App.ExceptionsHandling
{
    public static class ExceptionExtensions
    {
        /// <summary>
        /// Подробности исключения: type and message of the exception and of each inner one
        /// </summary>
        public static string GetDetails(this Exception exception)
        {
            var details = new StringBuilder();

            for (var current = exception; current != null; current = current.InnerException)
            {
                details.AppendLine($"{current.GetType().FullName}: {current.Message}");
            }

            return details.ToString();
        }
    }
}
