/*
 * Model for the test window. Its only work is logging that it was created.
 */
using Awesome.Iiko.ViewSession.Base;
using Serilog;

namespace Plugin.Test.App.Wpf.Models
{
    public class TestModel : BaseModel
    {
        public TestModel(ILogger logger)
        {
            logger.Information("Создана модель тестового окна.");
        }
    }
}
