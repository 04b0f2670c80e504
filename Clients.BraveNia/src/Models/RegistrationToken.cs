/*
 * Error details for the registration_token field of a connect response.
 */
namespace Clients.BraveNia.Models;

public class RegistrationToken : Error
{
    
}
