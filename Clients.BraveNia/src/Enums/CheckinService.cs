/*
 * Check destination service; without a converter Newtonsoft reads it as its number.
 */
namespace Clients.BraveNia.Enums;

public enum CheckinService
{
    Iiko = 0,
    SailPlay = 1 
}
