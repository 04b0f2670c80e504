/*
 * Return reply; adds nothing to the code and error fields of ResponseBase.
 */
namespace Clients.ZendeNix.Models
{
    public class ReturnResponse : ResponseBase
    {

    }
}
