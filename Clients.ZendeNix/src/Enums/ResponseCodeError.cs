/*
 * Error codes read from a response's CodeError field; the payment client's own catch blocks use
 * None for failures that carry no service code.
 */
namespace Clients.ZendeNix.Enums
{
    /// <summary>
    /// Код ошибки запроса
    /// </summary>
    public enum ResponseCodeError
    {
        None = 0,
        OperationNotFound = 101,
        OperationDeprecated = 102,
        InvalidKey = 401,
        BranchNotFound = 402,
        InvalidRequestParameters = 403,
        OperationInReturnStatus = 103,
        NotFoundPos = 411,
        PosCreationLimitExceeded = 412,
    }
}
