namespace Clients.ZendeNix.Enums
{
    /// <summary>
    /// Код результата запроса
    /// </summary>
    public enum ResponseCode
    {
        /// <summary>
        /// The default value 0 means Error, so an empty or missing code reads as a failure.
        /// </summary>
        Error = 0,
        Ok = 1,
        /// <summary>
        /// Set by the plug-in itself when the service could not be reached; never sent by the server.
        /// </summary>
        NotConnect = -1,
    }
}
