using System.Runtime.Serialization;

namespace Clients.SailPlay.Params
{
    public enum CreatePurchaseParam
    {
        /// <summary>
        /// Order number; the same value DeletePurchase sends as order_num.
        /// </summary>
        [EnumMember(Value = "order_num")]
        Id = 0,
        [EnumMember(Value = "paid")]
        Paid = 1,
        [EnumMember(Value = "calc_id")]
        CalcId = 2,
        [EnumMember(Value = "attributes")]
        Attributes = 3,
        [EnumMember(Value = "promocodes")]
        Promocodes = 4,
        /// <summary>
        /// Points written off
        /// </summary>
        [EnumMember(Value = "points")]
        PointSum = 5,
        [EnumMember(Value = "cart")]
        Cart = 6
    }
}
