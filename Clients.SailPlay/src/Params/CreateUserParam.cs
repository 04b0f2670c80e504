namespace Clients.SailPlay.Params
{
    /// <summary>
    /// Optional parameters for creating a user; no caller sends any yet.
    /// </summary>
    public enum CreateUserParam
    {
    }
}
