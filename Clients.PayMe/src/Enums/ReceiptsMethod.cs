/*
 * Operation named in each request body; each ReceiptClient method picks one through
 * BodyBuilder.SetMethod.
 */
namespace Clients.PayMe.Enums
{
    public enum ReceiptsMethod
    {
        Create = 0,
        Pay = 1,
        Send = 2,
        Cancel = 3,
        Check = 4,
        Get = 5
    }
}
