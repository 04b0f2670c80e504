namespace Clients.MtsPremium.Interfaces
{
    /// <summary>
    /// Settings of the MTS Premium service: its address, the token that proves the caller and the
    /// id of this point of sale.
    /// </summary>
    public interface IMtsConfig
    {
        string Server { get; set; }

        string AuthorizationToken { get; set; }

        string LocationId { get; set; }
    }
}
