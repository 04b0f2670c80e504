/*
 * Builds the window for choosing a modifier product. Generator creates the view, a
 * SelectModifierProductModel from the order-editing inputs, and an empty view model.
 * MvvmFactory.CreateWindow then joins the three into one Window.
 */
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Wpf.Base;
using Plugin.SailPlay.App.Wpf.Models;
using Plugin.SailPlay.App.Wpf.ViewModels;
using Resto.Front.Api;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Data.Orders;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;
using System;
using System.Windows;

namespace Plugin.SailPlay.App.Wpf.Views
{
    /// <summary>
    /// Логика взаимодействия для SelectModifierProductView.xaml
    /// </summary>
    public partial class SelectModifierProductView
    {
        public SelectModifierProductView()
        {
            InitializeComponent();
            // Called after InitializeComponent, once the XAML content exists, to attach the
            // localized string resources to this view.
            CultureHelper.SetLanguageDictionary(this);
        }

        /// <summary>
        /// The error callback, edit session and operation service go only to the model; the view
        /// model is created without arguments.
        /// </summary>
        public static Window Generator(IGroupModifier groupModifier, INewOrderProductItemStub product, IOrder order,
            Action<Exception> onError, IEditSession session, IOperationService operationService)
        {
            var view = new SelectModifierProductView();
            var model = new SelectModifierProductModel(groupModifier, product, order, onError, session, operationService);
            var viewModel = new SelectModifierProductViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
