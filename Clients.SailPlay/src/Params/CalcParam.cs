/*
 * Wire keys of the calculation request. The EnumMember value is the key that is sent, so
 * PurchaseAttributes goes out as "attributes".
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params
{
    public enum CalcParam
    {
        [EnumMember(Value = "user_phone")]
        UserPhone = 0,
        [EnumMember(Value = "promocodes")]
        PromoCode = 1,
        [EnumMember(Value = "cart")]
        Cart = 2,
        [EnumMember(Value = "verbose")]
        Verbose = 3,
        [EnumMember(Value = "attributes")]
        PurchaseAttributes = 4
    }
}
