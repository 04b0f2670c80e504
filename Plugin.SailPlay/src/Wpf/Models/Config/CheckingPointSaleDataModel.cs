/*
 * Backs a confirmation dialog that shows one address and reports the user's choice through the
 * window's DialogResult. The constructor loads the address inside RunLoadingOperation. Cancel and
 * Apply set the result and close the window on its dispatcher, so either can be called from any
 * thread.
 */
using Plugin.SailPlay.App.Wpf.Base;
using Serilog;

namespace Plugin.SailPlay.App.Wpf.Models.Config
{
    public class CheckingPointSaleDataModel : BaseModel
    {
        private string _address;

        public string Address
        {
            get => _address;
            set
            {
                if (_address != value)
                {
                    _address = value;
                    OnPropertyChanged("Address");
                }
            }
        }

        public CheckingPointSaleDataModel(string address)
        {
            RunLoadingOperation(() =>
                {
                    Address = address;
                }
            );
        }

        internal void Cancel()
        {
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                // The caller tests ShowDialog() == true, so false here sends the configurator back
                // to its default stage without saving.
                ViewModel.Window.DialogResult = false;
                ViewModel.Window.Close();
            });
        }

        internal void Apply()
        {
            ViewModel.Window.Dispatcher.Invoke(() =>
            {
                ViewModel.Window.DialogResult = true;
                ViewModel.Window.Close();
            });
        }

        protected override void Dispose(bool disposing)
        {
            if(disposing)
            {
                
            }
            base.Dispose(disposing);
        }
    }
}
