// Stands in for namespaces of the terminal's API that the plug-ins import and use nothing from: a namespace with
// no type does not reach the compiled assembly, so each holds one empty marker type.
namespace Resto.Front.Api.Extensions { public static class ApiExtensions { } }
namespace Resto.Front.Api.Devices { public static class DeviceExtensions { } }
namespace Resto.Front.Api.Data.Checks { public static class CheckExtensions { } }
