/*
 * Two payment services, with fixed integer values 0 and 1.
 */
namespace Clients.PayMe.Enums
{
    public enum Service
    {
        Payme = 0,
        Click = 1
    }
}
