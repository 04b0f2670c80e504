/*
 * Error details for the terminal field of a connect response.
 */
namespace Clients.BraveNia.Models;

public class Terminal : Error
{
    
}
