using Clients.Click.Models;

namespace Clients.Click.Interfaces
{
    /// <summary>
    /// Payments of the Click merchant service, keyed by the merchant transaction id (the id of the
    /// terminal's payment item).
    /// </summary>
    public interface IMerchantClient
    {
        /// <summary>
        /// Sends the guest an invoice for the amount; true when the service accepted it.
        /// </summary>
        bool CreateInvoice(string phone, decimal amount, string merchantTransId);

        /// <summary>
        /// The link the guest opens (or scans as a QR code) to pay the amount.
        /// </summary>
        string GetPayLink(decimal amount, string transactionParam);

        /// <summary>
        /// Null when the service could not be asked or knows no such payment.
        /// </summary>
        PaymentStatusResponse GetPaymentStatus(string merchantTransId);

        bool PaymentReversal(string paymentId);

        bool PaymentFiscalization(FiscalRequest request);
    }
}
