/*
 * Two receipt kinds, cancel and pay, with fixed integer values.
 */
namespace Clients.PayMe.Enums
{
    public enum ReceiptType
    {
        Cancel = 0,
        Pay = 1
    }
}
