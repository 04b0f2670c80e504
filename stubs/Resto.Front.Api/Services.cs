// Stands in for the front terminal's small services handed to plug-ins: the plug-in log, the
// integration service (configs and data folders), the licensing service, the service provider, the
// view manager (dialogs answered from the terminal's queue of answers, shown popups recorded) and a
// payment's data bag.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using Resto.Front.Api.Data.Security;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;
using Resto.Front.Api.Stand.Entities;

namespace Resto.Front.Api.Stand
{
    public sealed class PluginLog : ILog
    {
        private readonly Terminal _terminal;
        public PluginLog(Terminal terminal) { _terminal = terminal; }
        public void Info(string message) => _terminal.RecordLog("Info", message, null);
        public void Warn(string message) => _terminal.RecordLog("Warn", message, null);
        public void Error(string message) => _terminal.RecordLog("Error", message, null);
        public void Error(string message, Exception exception) => _terminal.RecordLog("Error", message, exception);
    }

    public sealed class PluginIntegrationService : IPluginIntegrationService
    {
        private readonly Terminal _terminal;
        public PluginIntegrationService(Terminal terminal) { _terminal = terminal; }
        public string GetConfigsDirectoryPath() => System.IO.Directory.CreateDirectory(_terminal.ConfigsDirectory).FullName;
        public string GetDataStorageDirectoryPath() => System.IO.Directory.CreateDirectory(_terminal.DataStorageDirectory).FullName;
    }

    /// The licence server behind it always refuses; see OperationService.RegisterPaymentSystem.
    public sealed class LicensingService : ILicensingService { }

    public sealed class ServiceProvider : IServiceProvider
    {
        private readonly Terminal _terminal;
        public ServiceProvider(Terminal terminal) { _terminal = terminal; }

        public object GetService(Type serviceType)
        {
            var services = new object[] { _terminal.Operations, _terminal.Notifications, _terminal.ViewManager, _terminal.LogService, _terminal.Integration, _terminal.Licensing };
            return services.FirstOrDefault(serviceType.IsInstanceOfType);
        }
    }

    /// Dialogs take the next queued answer (Terminal.EnqueueAnswer); "cancel" or an empty queue cancels the dialog.
    public sealed class ViewManager : IViewManager
    {
        private readonly Terminal _terminal;
        public ViewManager(Terminal terminal) { _terminal = terminal; }

        private string NextAnswer(string dialog)
        {
            var answer = _terminal.DequeueAnswer();
            _terminal.RecordPopup(answer == null ? $"{dialog} → (no answer: cancelled)" : $"{dialog} → {answer}");
            return answer == null || string.Equals(answer, "cancel", StringComparison.OrdinalIgnoreCase) ? null : answer;
        }

        public int ShowChooserPopup(string title, IReadOnlyList<string> items)
        {
            var list = items ?? new List<string>();
            var answer = NextAnswer($"[chooser] {title}: {string.Join(" | ", list.Select((item, i) => $"{i}) {item}"))}");
            if (answer == null) return -1;
            if (int.TryParse(answer, out var index) && index >= 0 && index < list.Count) return index;
            var byText = list.ToList().FindIndex(item => string.Equals(item, answer, StringComparison.OrdinalIgnoreCase));
            return byText;
        }

        public bool ShowYesNoPopup(string title, string message)
        {
            var answer = NextAnswer($"[yes/no] {title}: {message}");
            return answer != null && new[] { "yes", "y", "да", "true", "1", "ok" }.Contains(answer.Trim().ToLowerInvariant());
        }

        /// <summary>
        /// This popup and the close and ok popups below only record their text and return at once;
        /// nothing is shown and no answer is taken from the queue, unlike the terminal, which
        /// displays them to the user.
        /// </summary>
        public void ShowErrorPopup(string message) => _terminal.RecordPopup($"[error] {message}");

        public void ShowClosePopup(string title, string message) => _terminal.RecordPopup($"[close] {title}: {message}");

        public void ShowOkPopup(string title, string message) => _terminal.RecordPopup($"[ok] {title}: {message}");

        public string ShowKeyboard(string title, string initialText = null, bool a = false, int maxLength = int.MaxValue, bool b = false, bool c = false)
        {
            var answer = NextAnswer($"[keyboard] {title}" + (string.IsNullOrEmpty(initialText) ? "" : $" (\"{initialText}\")"));
            return answer != null && answer.Length > maxLength ? answer.Substring(0, maxLength) : answer;
        }

        public InputDialogResult ShowInputDialog(string title, InputDialogTypes type)
        {
            var answer = NextAnswer($"[input {type}] {title}");
            return answer != null && int.TryParse(answer.Trim(), out var number) ? new NumberInputDialogResult { Number = number } : null;
        }

        /// The answer is a user's PIN; the credentials of that user, or null when the PIN is unknown or the dialog is cancelled.
        public ICredentials ShowCheckPermissionPopup(string permissionCode, bool flag)
        {
            var answer = NextAnswer($"[permission {permissionCode}] PIN");
            return answer == null ? null : _terminal.TryAuthenticate(answer.Trim());
        }

        /// <summary>
        /// The message is only recorded as a popup line; no progress bar is shown or changed,
        /// unlike the terminal.
        /// </summary>
        public void ChangeProgressBarMessage(string message) => _terminal.RecordPopup($"[progress] {message}");
    }

    /// A payment's data bag: custom data, rollback data and report info, kept as strings (typed data as JSON).
    public sealed class PaymentDataContext : IPaymentDataContext
    {
        public string CustomData { get; private set; }
        public string RollbackData { get; private set; }
        public List<(string, string)> InfoForReports { get; } = new List<(string, string)>();

        public string GetCustomData() => CustomData;
        public T GetCustomData<T>() => CustomData == null ? default : JsonConvert.DeserializeObject<T>(CustomData);
        public void SetCustomData(string data) => CustomData = data;
        public void SetCustomData<T>(T data) => CustomData = JsonConvert.SerializeObject(data);
        public void SetRollbackData(string data) => RollbackData = data;
        public void SetInfoForReports(string a, string b) => InfoForReports.Add((a, b));
    }
}
