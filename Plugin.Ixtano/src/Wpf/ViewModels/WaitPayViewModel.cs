/*
 * Passes the wait model's title, description and pay result through to the view, reporting None
 * when there is no model. Cancel is built from the model's Cancel and CanCancel.
 */
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models;

namespace Plugin.Ixtano.App.Wpf.ViewModels
{
    internal sealed class WaitPayViewModel : BaseViewModel
    {
        public new WaitPayModel Model => base.Model as WaitPayModel;

        public string Title => Model?.Title;

        public string Description => Model?.Description;

        public WaitPayModel.WaitPayResultType PayResult => Model?.PayResult ?? WaitPayModel.WaitPayResultType.None;

        public RelayCommand CancelCommand => new RelayCommand(Model.Cancel, Model.CanCancel);
    }
}
