using Ninject;
using Ninject.Modules;
using System;

namespace Plugin.SailPlay.App.DependencyInjection.Controllers
{
    /// <summary>
    /// Контроллер для работы с IoC контейнером Ninject
    /// </summary>
    public class NinjectController : IDisposable
    {
        private readonly NinjectModule _module;

        /// <summary>
        /// Ядро Ninject
        /// </summary>
        public IKernel Kernel { get; private set; }


        /// <summary>
        /// Создаёт экземпляр класса <see cref="NinjectController"/>.
        /// </summary>
        public NinjectController(NinjectModule module)
        {
            // The first module is kept so ResetModule can rebuild a kernel from it later.
            _module = module;
            ResetModule();
        }


        /// <summary>
        /// Сбраывает модуль контейнера к настройкам по умолчанию
        /// </summary>
        public void ResetModule()
        {
            // A new kernel is created each time, so singletons from the old kernel are not carried
            // over; the old kernel is disposed first.
            Kernel?.Dispose();
            Kernel = new StandardKernel(new INinjectModule[] { _module });
        }


        /// <summary>
        /// Задает новый устанавливаемый модуль
        /// </summary>
        /// <param name="ninjectModule">новый устанавливаемый модуль</param>
        public void SetModule(NinjectModule ninjectModule)
        {
            // The new module is not stored, so a later ResetModule goes back to the module from
            // the constructor. The old kernel is disposed first.
            Kernel?.Dispose();
            Kernel = new StandardKernel(new INinjectModule[] { ninjectModule });
        }


        #region IDisposable
        /// <summary>
        /// Освобождает все ресурсы, используемые <see cref="NinjectController"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Освобождает управляемые и неуправляемые ресурсы, используемые <see cref="NinjectController"/>.
        /// </summary>
        /// <param name="disposing">true чтобы освободить только управляемые ресурсы, false чтобы освободить только неуправляемые ресурсы.</param>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                Kernel?.Dispose();
                _module?.Dispose();
            }
        }
        #endregion


        /// <summary>
        /// Освобождает неуправляемые ресурсы, используемые <see cref="NinjectController"/> и при необходимости освобождает управляемые ресурсы.
        /// </summary>
        ~NinjectController()
        {
            Dispose(false);
        }
    }
}
