/*
 * Plain holder of four settings strings with no serialization attributes; three share names with
 * LoginRequestBody's fields.
 */
namespace Clients.SailPlay.Models
{
    public class SailPlayConfig
    {
        public string Server { get; set; }
        public string StoreDepartmentKey { get; set; }
        public string StoreDepartmentId { get; set; }
        public string PinCode { get; set; }
    }
}
