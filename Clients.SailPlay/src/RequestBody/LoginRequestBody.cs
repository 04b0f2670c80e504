/*
 * Login payload built from three strings, usable either as JSON through its attributes or as a
 * form-style string through ToString.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Clients.SailPlay.RequestBody
{
    public class LoginRequestBody
    {
        [JsonProperty("store_department_id")]
        public string StoreDepartmentId { get; set; }
        [JsonProperty("store_department_key")]
        public string StoreDepartmentKey { get; set; }
        [JsonProperty("pin_code")]
        public string PinCode { get; set; }

        public LoginRequestBody(string storeDepartmentId, string storeDepartmentKey, string pinCode)
        {
            StoreDepartmentId = storeDepartmentId;
            StoreDepartmentKey = storeDepartmentKey;
            PinCode = pinCode;
        }

        /// <summary>
        /// Joins the same three keys in a fixed order, e.g. values d, k and p give
        /// store_department_id=d&amp;store_department_key=k&amp;pin_code=p.
        /// </summary>
        public override string ToString()
        {
            return $"store_department_id={StoreDepartmentId}&store_department_key={StoreDepartmentKey}&pin_code={PinCode}";
        }
    }
}
