using System.Runtime.Serialization;

namespace Clients.SailPlay.Params
{
    /// <summary>
    /// User ID parameters. Several names stand for one wire parameter (Phone and UserPhone;
    /// Card, CardNumber and PhoneOrCard), but each member has its own value so they can be keys of
    /// one dictionary.
    /// </summary>
    public enum UserIdParam
    {
        [EnumMember(Value = "user_phone")]
        Phone = 0,
        [EnumMember(Value = "user_phone")]
        UserPhone = 1,
        [EnumMember(Value = "card")]
        Card = 2,
        [EnumMember(Value = "card")]
        CardNumber = 3,
        [EnumMember(Value = "card")]
        PhoneOrCard = 4
    }
}
