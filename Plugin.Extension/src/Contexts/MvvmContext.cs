/*
 * Scans an assembly's defined types and registers every model, view model and WPF Window type as
 * itself in Autofac, with the default lifetime, so each resolve creates a new instance. The three
 * methods differ only in the base type they match. Subclasses at any depth match, and so does the
 * base type itself if the scanned assembly defines it.
 */
using System.Linq;
using System.Reflection;
using Autofac;
using Awesome.Iiko.ViewSession.Base;

namespace Plugin.Extension.Contexts
{
    public static class MvvmContext
    {
        public static void AddMvvmModels(this ContainerBuilder builder, Assembly assembly)
        {
            assembly
                .DefinedTypes
                .Where(t => typeof(BaseModel).IsAssignableFrom(t.AsType()))
                .ToList()
                .ForEach(type => builder.RegisterType(type.AsType()).AsSelf());
        }

        public static void AddMvvmViewModels(this ContainerBuilder builder, Assembly assembly)
        {
            assembly
                .DefinedTypes
                .Where(t => typeof(BaseViewModel).IsAssignableFrom(t.AsType()))
                .ToList()
                .ForEach(type => builder.RegisterType(type.AsType()).AsSelf());
        }

        public static void AddMvvmViews(this ContainerBuilder builder, Assembly assembly)
        {
            assembly
                .DefinedTypes
                .Where(t => typeof(System.Windows.Window).IsAssignableFrom(t.AsType()))
                .ToList()
                .ForEach(type => builder.RegisterType(type.AsType()).AsSelf());
        }
    }
}
