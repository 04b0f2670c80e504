/*
 * Lists the cash registers the client returns, sorted by name, and keeps the user's choice as an
 * index into that list. The selected entry's key is saved to the plugin config, or a new register
 * is created by name. Both SavePosKey and CreatePos call RxWindowStatus.ChangeState(true), then
 * run the real work on a pool thread. That work asks for a PIN, authenticates it and reports the
 * result through plugin messages. After a register is created, the list is reloaded on the
 * dispatcher captured at construction.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Threading;
using Plugin.ZendeNix.App.Wpf.Base;
using Clients.ZendeNix.Enums;
using Clients.ZendeNix.Models;
using Clients.ZendeNix.Pos;
using Plugin.ZendeNix.App.Helpers;
using Resto.Front.Api.Data.View;
using Resto.Front.Api.UI;
using Serilog;

namespace Plugin.ZendeNix.App.Wpf.Models
{
    internal class SettingPosModel : BaseModel
    {
        private readonly ILogger _logger;
        private readonly PosClient _client;
        private readonly IViewManager _viewManager;
        /// <summary>
        /// This is the dispatcher of the thread that constructs the model. CreateNewPos runs on a
        /// pool thread and uses it to post the list reload back to that thread.
        /// </summary>
        private readonly Dispatcher _dispatcher;

        private ObservableCollection<PosResponse> _posList = new ObservableCollection<PosResponse>();
        private int _selectedPos;
        private string _nameNewPos;

        public string NameNewPos
        {
            get => _nameNewPos;
            set => Set(ref _nameNewPos, value);
        }

        public ObservableCollection<PosResponse> PosList
        {
            get => _posList;
            set => Set(ref _posList, value);
        }

        public int SelectedPos
        {
            get => _selectedPos;
            // Negative indexes are clamped to 0. For example, IndexOf returns -1 when the saved
            // key matches no register, and selection falls back to the first entry.
            set
            {
                if (value < 0)
                    value = 0;

                Set(ref _selectedPos, value);
            }
        }

        public SettingPosModel(IViewManager viewManager,ILogger logger, PosClient client)
        {
            _dispatcher = Dispatcher.CurrentDispatcher;
            _logger = logger;
            _client = client;
            _viewManager = viewManager;
        }

        internal override void Run()
        {
            // The whole collection is replaced rather than edited, and the setter raises the
            // change through Set.
            PosList = new ObservableCollection<PosResponse>(_client.GetPosList().OrderBy(pos => pos.PosName));

            // With a saved key of B and sorted registers A, B, C, the match gives index 1. With no
            // saved key, the first register is chosen.
            SelectedPos = PluginContext.ZendeNixConfig.PosKey != null
                ? PosList.IndexOf(PosList.FirstOrDefault(pos => pos.PosKey == PluginContext.ZendeNixConfig.PosKey))
                : PosList.IndexOf(PosList.FirstOrDefault());
        }

        public void CreatePos()
        {
            // At 10 or more registers, only an error message shown for 15 seconds is produced; no
            // background work starts.
            if (PosList.Count() >= 10)
            {
                PluginContext.Operations.AddErrorMessage("Не возможно добавить более 10 касс", nameof(CreatePos),
                    TimeSpan.FromSeconds(15));
            }
            else
            {
                RxWindowStatus.ChangeState(true);
                System.Threading.Tasks.Task.Run(CreateNewPos);
            }
        }

        public void SavePosKey()
        {
            RxWindowStatus.ChangeState(true);
            System.Threading.Tasks.Task.Run(SaveNewPosKey);
        }

        private void SaveNewPosKey()
        {
            try
            {
                // Any dialog result that is not a NumberInputDialogResult, such as a cancelled
                // dialog, throws here and ends in the catch below.
                if (!(_viewManager.ShowInputDialog("Для сохранения введите пин-код:", InputDialogTypes.Integer) is
                   NumberInputDialogResult pin))
                    throw new ArgumentNullException(nameof(pin), "Не был введен пин-код");

                // Authentication comes before any write, so a failing PIN check skips saving and
                // goes to the catch.
                PluginContext.Operations.AuthenticateByPin(pin.Number.ToString());

                // The config field is updated only after the save reports success, so memory and
                // the stored setting stay the same on failure; a failed save is reported below.
                if (ConfigManager.PosKeySave(PosList[SelectedPos].PosKey))
                {
                    PluginContext.ZendeNixConfig.PosKey = PosList[SelectedPos].PosKey;
                    PluginContext.Operations.AddNotificationMessage("Настройки кассы сохранены", nameof(FpsPlugin),
                        TimeSpan.FromSeconds(5));
                    RxWindowStatus.ChangeState(false);
                }
                else
                    throw new Exception("Не удалось сохранить ключ кассы");
            }
            catch (Exception e)
            {
                // Every failure gets the same generic message, here a missing PIN, a failed
                // authentication or a failed save.
                PluginContext.Operations.AddErrorMessage("При сохранении настроек кассы произошел сбой", nameof(FpsPlugin),
                    TimeSpan.FromSeconds(30));
                _logger.Warning(e, "При сохранении настроек кассы произошел сбой: {ExMessage}", e.Message);
                // The second true toggles the window, minimized by SavePosKey, back to normal.
                RxWindowStatus.ChangeState(true);
            }
        }

        private void CreateNewPos()
        {
            try
            {
                if (!(_viewManager.ShowInputDialog("Для сохранения введите пин-код:", InputDialogTypes.Integer) is
                   NumberInputDialogResult pin))
                    throw new ArgumentNullException(nameof(pin), "Не был введен пин-код");

                PluginContext.Operations.AuthenticateByPin(pin.Number.ToString());

                // Names are compared after ToLower on both sides, so "Bar" and "bar" count as
                // duplicates.
                if (PosList.FirstOrDefault(pos => pos.PosName.ToLower().Equals(NameNewPos.ToLower())) != null)
                    throw new Exception("Касса с таким именем уже существует");

                var result = _client.CreatePos(NameNewPos);
                if(result == null)
                    throw new Exception("Некорректный ответ");

                // Only ResponseCodeError.None counts as success. Any other code becomes a warning
                // showing the numeric code and the server's error text, without throwing.
                if (result?.CodeError == ResponseCodeError.None)
                {
                    // The name is copied first because the posted action clears NameNewPos,
                    // possibly before the notification below is built.
                    var createdName = NameNewPos;

                    // BeginInvoke queues the reload and does not wait for it, so the notification
                    // can appear before the list refreshes.
                    _dispatcher.BeginInvoke(new Action(() =>
                    {
                        Run();
                        NameNewPos = string.Empty;
                    }));

                   PluginContext.Operations.AddNotificationMessage($"Касса {createdName} успешно добавлена",
                        nameof(FpsPlugin), TimeSpan.FromSeconds(10));
                }
                else
                {
                    PluginContext.Operations.AddWarningMessage($"Ошибка ZendeNix: [{(int)result?.CodeError}] {result.Error}", nameof(FpsPlugin));
                }
            }
            catch (Exception e)
            {
                PluginContext.Operations.AddErrorMessage("Касса не добавлена. Произошла ошибка на сервере",
                    nameof(FpsPlugin),
                    TimeSpan.FromSeconds(30));
                // Creation failures are logged at Error level, while failed key saves are logged
                // as Warning.
                _logger.Error(e, "При добавлении новой кассы произошел сбой: {ExMessage}", e.Message);
            }
            finally
            {
                // The second true toggles the window, minimized by CreatePos, back to normal on
                // every path, a cancelled PIN dialog included.
                RxWindowStatus.ChangeState(true);
            }
        }
    }
}
