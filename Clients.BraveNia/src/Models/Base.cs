namespace Clients.BraveNia.Models;

/// <summary>
/// БС
/// </summary>
public class Base : Error
{
}
