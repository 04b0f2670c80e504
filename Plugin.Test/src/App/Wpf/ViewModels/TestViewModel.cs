/*
 * View model for the test window. It keeps the injected model but exposes no members from it.
 */
using Awesome.Iiko.ViewSession.Base;
using Plugin.Test.App.Wpf.Models;

namespace Plugin.Test.App.Wpf.ViewModels
{
    public class TestViewModel : BaseViewModel
    {
        private readonly TestModel _model;
        
        public TestViewModel(TestModel model)
        {
            _model = model;
        }
    }
}
