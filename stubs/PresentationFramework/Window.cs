// Runtime-only stand-in for WPF's PresentationFramework under Mono (which has none): only the type that
// the plug-ins' classes derive from, so that their assemblies' types load. Nothing here shows a window.
namespace System.Windows { public class Window : System.Windows.Threading.DispatcherObject { } }
