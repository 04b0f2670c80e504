namespace Plugin.SailPlay.App.Helpers
{
    using Plugin.SailPlay.App.Extensions;
    using Serilog;
    using System;
    using System.ComponentModel;
    using System.Threading;

    /// <summary>
    /// Представляет функционал для работы с смс. Таймер отдачи кода в диалоговое окно (к примеру в <see cref="System.Windows.Window"/>) и его отсчёта для отправки повторного SMS-кода реализован здесь.
    /// </summary>
    internal sealed class SailPlaySmsHelper : IDisposable
    {
        private readonly Action<int> _timerAction;
        private readonly BackgroundWorker _countdownBackgroundWorker;
        private int _secondsBeforeSending;
        private string _code;

        /// <summary>
        /// Создать дополнительный контроллер <see cref="SailPlaySmsHelper"/> для использования в диалоговом окне чеков (к примеру, в <see cref="System.Windows.Window"/>) или возможности получить смс-код с его последующей обработкой.
        /// </summary>
        /// <param name="timerAction">Действие для отсчета от 30 сек. до 0 для диалогового окна, в котором необходимо повторить отправку смс-кода.</param>
        public SailPlaySmsHelper(Action<int> timerAction)
        {
            _timerAction = timerAction;
            _countdownBackgroundWorker = new BackgroundWorker();
            _code = string.Empty;
        }

        private void CountdownAction(object sender, DoWorkEventArgs e)
        {
            try
            {
                _secondsBeforeSending = 30;
                for (; _secondsBeforeSending > 0 || e.Cancel; _secondsBeforeSending--)
                {
                    _timerAction?.Invoke(_secondsBeforeSending);
                    Thread.Sleep((int)TimeSpan.FromSeconds(1).TotalMilliseconds);
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }
            finally
            {
                try
                {
                    _timerAction?.Invoke(0);
                }
                catch (Exception ex)
                {
                    Log.Error(ex, ex.Message);
                }
                if (_countdownBackgroundWorker != null)
                {
                    _countdownBackgroundWorker.DoWork -= CountdownAction;
                }
            }
        }

        /// <summary>
        /// Отправить запрос на отправку SMS-кода с последующей его записью в поле <see cref="_code"/>
        /// </summary>
        /// <param name="phone">Номер телефона</param>
        public void SendAndGetSmsCode(string phone)
        {
            try
            {
                if (_countdownBackgroundWorker?.IsBusy ?? false)
                {
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_is_not_available_for_sending_at_moment"));
                    return;
                }

                var smsCodeResult = PluginContext.SenderClient.SendSmsCode(phone);
                if (smsCodeResult.Data?.Status == Clients.SailPlay.Enums.ResponceStatus.Ok)
                {
                    PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_sms_code_sent"));
                    _code = smsCodeResult.Data.SmsCode;
                    _countdownBackgroundWorker.DoWork += CountdownAction;
                    _countdownBackgroundWorker.RunWorkerAsync();
                }
                else
                    PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_sent"));
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
                PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_sms_code_was_not_sent"));
            }
        }

        /// <summary>
        /// Проверка входящего SMS-кода
        /// </summary>
        /// <param name="code">Входящий в систему SMS-код</param>
        public bool SmsCodeCheck(string code)
        {
            try
            {
                if (string.IsNullOrWhiteSpace(_code))
                {
                    return false;
                }

                if (code?.Length == 4)
                {
                    if (code == _code)
                    {
                        PluginContext.Operations.AddNotificationMessage(CultureHelper.GetCultureString("string_code_confirmed"));
                        return true;
                    }
                    else
                    {
                        PluginContext.Operations.AddErrorMessage(CultureHelper.GetCultureString("string_invalid_sms_code"));
                        return false;
                    }
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

            return false;
        }

        public void Dispose()
        {
            _countdownBackgroundWorker?.Dispose();
        }
    }
}
