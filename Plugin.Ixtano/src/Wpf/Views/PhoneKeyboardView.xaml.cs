/*
 * Phone entry window. Generator hands the title, description and the apply and back callbacks to a
 * new PhoneKeyboardModel, then joins it with a view model and this view through
 * MvvmFactory.CreateWindow.
 */
using System;
using System.Windows;
using Plugin.Ixtano.App.Wpf.Base;
using Plugin.Ixtano.App.Wpf.Models;
using Plugin.Ixtano.App.Wpf.ViewModels;

namespace Plugin.Ixtano.App.Wpf.Views
{
    public partial class PhoneKeyboardView
    {
        public PhoneKeyboardView()
        {
            InitializeComponent();
        }

        public static Window Generator(string title, string description, Action<string> onApply, Action onGoToBack)
        {
            var view = new PhoneKeyboardView();
            var model = new PhoneKeyboardModel(title, description, onApply, onGoToBack);
            var viewModel = new PhoneKeyboardViewModel();

            return MvvmFactory.CreateWindow(model, viewModel, view);
        }
    }
}
