// Runtime-only stand-in for WPF's PresentationCore under Mono (which has none): only the type that the
// plug-ins' models hold in fields (ZendeNix's wait-payment model), so that they load headless.
namespace System.Windows { public enum Visibility { Visible, Hidden, Collapsed } }
