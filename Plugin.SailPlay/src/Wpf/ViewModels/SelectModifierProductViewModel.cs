/*
 * Lets the user choose modifiers for a product through a SelectModifierProductModel, which the
 * constructor creates if none is set. The view reads the product name, the modifier items and
 * three counts, and the add, clear and accept commands are enabled by comparing the selected count
 * with the minimum and maximum.
 */
using Plugin.SailPlay.App.Models;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using System.Collections.ObjectModel;

namespace Plugin.SailPlay.App.Wpf.ViewModels
{
    public class SelectModifierProductViewModel : BaseViewModel
    {
        public new SelectModifierProductModel Model =>
            base.Model as SelectModifierProductModel;

        public SelectModifierProductViewModel()
        {
            base.Model = (base.Model ?? new SelectModifierProductModel());
        }

        public ObservableCollection<SelectedModifierItem> ModifiersItems
        {
            get => Model?.ModifiersItems;
            set => Model.ModifiersItems = value;
        }

        public string ProductName
        {
            get => Model?.ProductName;
            set => Model.ProductName = value;
        }

        /// <summary>
        /// These count properties read Model without a null check and rely on the constructor
        /// having supplied one.
        /// </summary>
        public int MaxModifiers
        {
            get => Model.MaxModifiers;
            set => Model.MaxModifiers = value;
        }

        public int MinModifiers
        {
            get => Model.MinModifiers;
            set => Model.MinModifiers = value;
        }

        public int SelectedModifiers
        {
            get => Model.SelectedModifiers;
            set => Model.SelectedModifiers = value;
        }

        /// <summary>
        /// Accept needs at least MinModifiers selected; Clear needs at least one selected modifier.
        /// </summary>
        public RelayCommand AcceptModifierToOrderCommand => new RelayCommand(Model.AcceptModifierToOrder, (obj) => Model.SelectedModifiers >= Model.MinModifiers);
        public RelayCommand ClearModifierCommand => new RelayCommand(Model.ClearModifiers, (obj) => Model.SelectedModifiers > 0);
        /// <summary>
        /// Adding stays enabled while below the maximum; for example with MinModifiers 1,
        /// MaxModifiers 3 and 3 selected, add is disabled while accept and clear are enabled.
        /// </summary>
        public RelayCommand AddModificatorCommand => new RelayCommand(Model.AddModifier, obj => Model.SelectedModifiers < Model.MaxModifiers);
        public RelayCommand RemoveModificatorCommand => new RelayCommand(Model.RemoveModifier, null);


    }
}
