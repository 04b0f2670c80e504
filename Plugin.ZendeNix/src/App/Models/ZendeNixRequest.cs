/*
 * Pairs a sale token with a request type value.
 */
using Plugin.ZendeNix.App.Enums;

namespace Plugin.ZendeNix.App.Models
{
    public class ZendeNixRequest
    {
        public string SaleToken { get; set; }
        
        public ZendeNixRequestType Type { get; set; }
    }
}
