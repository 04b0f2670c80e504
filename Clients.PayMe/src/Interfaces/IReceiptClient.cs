/*
 * Receipt operations contract; ReceiptClient's implementation returns failures as a StatusCode 0
 * response that carries the exception instead of throwing, so callers must check each response.
 */
using Clients.PayMe.Models;
using RestSharp;

namespace Clients.PayMe.Interfaces
{
    public interface IReceiptClient
    {
        RestResponse<PayMeResponce> CreateReceipt(string orderId, decimal amount, ReceiptDetail detail);

        RestResponse<PayMeResponce> SendSmsInvoice(string receiptId, string phone);

        RestResponse<PayMeResponce> CancelReceipt(string receiptId);

        RestResponse<PayMeResponce> CheckReceipt(string receiptId);

        RestResponse<PayMeResponce> GetReceipt(string receiptId);
    }
}
