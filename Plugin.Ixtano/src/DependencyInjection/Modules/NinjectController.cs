using System;
using Ninject;
using Ninject.Modules;

namespace Plugin.Ixtano.App.DependencyInjection.Modules
{
    /// <summary>
    /// Holds one Ninject kernel built from a module; ResetModule rebuilds it from the module given
    /// to the constructor.
    /// </summary>
    public class NinjectController : IDisposable
    {
        public IKernel Kernel { get; private set; }
        private readonly NinjectModule Module;

        public NinjectController(NinjectModule module)
        {
            Module = module;
            ResetModule();
        }

        public void ResetModule()
        {
            // The old kernel, with its singletons, is disposed before the new one replaces it.
            Kernel?.Dispose();
            Kernel = new StandardKernel(Module);
        }

        public void SetModule(NinjectModule ninjectModule)
        {
            // The module given here is not kept, so a later ResetModule goes back to the
            // constructor's module. The old kernel is disposed first.
            Kernel?.Dispose();
            Kernel = new StandardKernel(ninjectModule);
        }

        #region IDisposable Members

        // Реализация интерфейса IDisposable.
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // The kernel, with its singletons, and the module are disposed.
            if (disposing)
            {
                Kernel?.Dispose();
                Module?.Dispose();
            }
        }

        ~NinjectController()
        {
            Dispose(false);
        }

        #endregion
    }
}
