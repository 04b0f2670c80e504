// Stand-in for the Ninject dependency-injection container (not served by any registry here):
// a small real container with the members the plug-ins 007, 009 and 010 call — StandardKernel
// built from modules, NinjectModule.Load/Bind, Bind<T>().To<TImpl>()/ToMethod/ToConstant,
// InSingletonScope, Named, Get<T>() and Get<T>(name), constructor injection for To<TImpl>().
// A method binding that returns null resolves to null.
using System;
using System.Collections.Generic;
using System.Linq;
using Ninject.Activation;
using Ninject.Infrastructure;
using Ninject.Modules;
using Ninject.Planning.Bindings;
using Ninject.Planning.Bindings.Resolvers;
using Ninject.Syntax;

namespace Ninject
{
    /// <summary>Thrown when a service cannot be resolved.</summary>
    public class ActivationException : Exception
    {
        public ActivationException(string message, Exception inner = null) : base(message, inner) { }
    }

    public interface IKernel : IDisposable
    {
        IBindingToSyntax<T> Bind<T>();
        T Get<T>();
        T Get<T>(string name);
        object Get(Type service, string name = null);
    }

    /// <summary>The container: holds the bindings its modules made and resolves services from them.</summary>
    public class StandardKernel : IKernel
    {
        private readonly List<Binding> _bindings = new List<Binding>();
        private readonly IBindingResolver _resolver = new StandardBindingResolver();
        private readonly object _lock = new object();

        public StandardKernel(params INinjectModule[] modules)
        {
            foreach (var module in modules ?? new INinjectModule[0])
            {
                module.OnLoad(this);
            }
        }

        public IBindingToSyntax<T> Bind<T>()
        {
            var binding = new Binding(typeof(T));
            lock (_lock)
            {
                _bindings.Add(binding);
            }
            return new BindingBuilder<T>(binding);
        }

        public T Get<T>() => (T)Get(typeof(T));

        public T Get<T>(string name) => (T)Get(typeof(T), name);

        public object Get(Type service, string name = null)
        {
            Binding binding;
            lock (_lock)
            {
                binding = _resolver.Resolve(_bindings, service, name);
            }
            return binding.Activate(new Context(this, binding));
        }

        public void Dispose()
        {
            lock (_lock)
            {
                foreach (var disposable in _bindings.Select(b => b.SingletonInstance).OfType<IDisposable>().Distinct())
                {
                    disposable.Dispose();
                }
                _bindings.Clear();
            }
        }
    }
}

namespace Ninject.Infrastructure
{
    /// <summary>An object that knows the kernel it belongs to.</summary>
    public interface IHaveKernel
    {
        IKernel Kernel { get; }
    }
}

namespace Ninject.Activation
{
    /// <summary>What a method binding gets when it is asked for its instance.</summary>
    public interface IContext : IHaveKernel
    {
        IBinding Binding { get; }
    }

    public class Context : IContext
    {
        public Context(IKernel kernel, IBinding binding)
        {
            Kernel = kernel;
            Binding = binding;
        }

        public IKernel Kernel { get; }
        public IBinding Binding { get; }
    }
}

namespace Ninject.Planning.Bindings
{
    public interface IBinding
    {
        Type Service { get; }
        string Name { get; }
        bool IsSingleton { get; }
    }

    /// <summary>One registration: the service, how its instance is made, its name and scope.</summary>
    public class Binding : IBinding
    {
        private readonly object _lock = new object();
        private bool _created;

        public Binding(Type service)
        {
            Service = service;
        }

        public Type Service { get; }
        public string Name { get; set; }
        public bool IsSingleton { get; set; }
        public Func<IContext, object> Provider { get; set; }
        public object SingletonInstance { get; private set; }

        public object Activate(IContext context)
        {
            if (Provider == null)
            {
                throw new ActivationException($"Binding of {Service} has no target.");
            }

            if (!IsSingleton)
            {
                return Provider(context);
            }

            lock (_lock)
            {
                if (!_created)
                {
                    SingletonInstance = Provider(context);
                    _created = true;
                }
                return SingletonInstance;
            }
        }
    }
}

namespace Ninject.Planning.Bindings.Resolvers
{
    public interface IBindingResolver
    {
        Binding Resolve(IEnumerable<Binding> bindings, Type service, string name);
    }

    /// <summary>Picks the one binding of the service (with the name, if one is asked for).</summary>
    public class StandardBindingResolver : IBindingResolver
    {
        public Binding Resolve(IEnumerable<Binding> bindings, Type service, string name)
        {
            var matches = bindings
                .Where(b => b.Service == service)
                .Where(b => name == null || b.Name == name)
                .ToList();
            // There is no implicit self-binding here, so Get of a concrete class that was never
            // bound throws. Ninject's StandardKernel would build such a class on its own. The same
            // applies to a constructor parameter of a To<TImplementation>() target.
            if (matches.Count == 0)
            {
                throw new ActivationException($"No matching bindings are available for {service}" + (name == null ? "." : $" named \"{name}\"."));
            }
            if (matches.Count > 1)
            {
                throw new ActivationException($"More than one matching bindings are available for {service}.");
            }
            return matches[0];
        }
    }
}

namespace Ninject.Syntax
{
    public interface IBindingToSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T;
        IBindingWhenInNamedWithOrOnSyntax<T> ToMethod(Func<IContext, T> method);
        IBindingWhenInNamedWithOrOnSyntax<T> ToConstant(T value);
    }

    public interface IBindingWhenInNamedWithOrOnSyntax<T>
    {
        IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope();
        IBindingWhenInNamedWithOrOnSyntax<T> Named(string name);
    }

    internal class BindingBuilder<T> : IBindingToSyntax<T>, IBindingWhenInNamedWithOrOnSyntax<T>
    {
        private readonly Binding _binding;

        public BindingBuilder(Binding binding)
        {
            _binding = binding;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> To<TImplementation>() where TImplementation : T
        {
            _binding.Provider = context => Construct(typeof(TImplementation), context.Kernel);
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToMethod(Func<IContext, T> method)
        {
            _binding.Provider = context => method(context);
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> ToConstant(T value)
        {
            _binding.Provider = context => value;
            _binding.IsSingleton = true;
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> InSingletonScope()
        {
            _binding.IsSingleton = true;
            return this;
        }

        public IBindingWhenInNamedWithOrOnSyntax<T> Named(string name)
        {
            _binding.Name = name;
            return this;
        }

        /// <summary>Calls the public constructor with the most parameters, each resolved from the kernel.</summary>
        private static object Construct(Type type, IKernel kernel)
        {
            // Only the parameter count decides here, and every parameter must resolve from the
            // kernel or the whole Get throws. Ninject honours an [Inject] constructor and scores
            // the constructors by how many of their parameters it can resolve.
            var constructor = type.GetConstructors()
                .OrderByDescending(c => c.GetParameters().Length)
                .FirstOrDefault();
            if (constructor == null)
            {
                throw new ActivationException($"{type} has no public constructor.");
            }
            var arguments = constructor.GetParameters()
                .Select(p => kernel.Get(p.ParameterType))
                .ToArray();
            return constructor.Invoke(arguments);
        }
    }
}

namespace Ninject.Modules
{
    public interface INinjectModule : IHaveKernel
    {
        void OnLoad(IKernel kernel);
    }

    /// <summary>A set of bindings; Load makes them on the kernel the module is loaded into.</summary>
    public abstract class NinjectModule : INinjectModule, IDisposable
    {
        public IKernel Kernel { get; private set; }

        public abstract void Load();

        public void OnLoad(IKernel kernel)
        {
            Kernel = kernel;
            Load();
        }

        public IBindingToSyntax<T> Bind<T>() => Kernel.Bind<T>();

        public void Dispose()
        {
            Kernel = null;
        }
    }
}
