/*
 * Token and base URL per service for the menu and organization clients, plus the terminal id.
 */
namespace Clients.Ixtano.Interfaces
{
    public interface IIxtanoConfig
    {
        string MenuToken { get; set; }
        string MenuUrl { get; set; }
        string OrganizationToken { get; set; }
        string OrganizationUrl { get; set; }
        string TerminalId { get; set; }
    }
}
