/*
 * Receipt states with explicit integer values that leave gaps, so each member's number stays fixed
 * whatever order the members are in.
 */
namespace Clients.PayMe.Enums
{
    public enum ReceiptState
    {
        Created = 0,
        FirstStage = 1,
        WritingOffMoney = 2,
        ClosingTransaction = 3,
        Paid = 4,
        PausedForManual = 20,
        PendingCancellation = 21,
        PendingClosingTransaction = 30,
        Canceled = 50,
        Error = 100
    }
}
