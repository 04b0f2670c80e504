/*
 * XAML markup extension that asks the static Resolver, shared by every instance, for an object of
 * Type; it yields null until Resolver is assigned.
 */
using System;
using System.Windows.Markup;

namespace Plugin.Extension.MarkupExtensions
{
    public class DISource : MarkupExtension
    {
        public static Func<Type, object> Resolver { get; set; }
        public Type Type { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return Resolver?.Invoke(Type);
        }
    }
}
