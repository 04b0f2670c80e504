/*
 * Fields that UpdateUser may change, used as keys of its dictionary. The EnumMember value is the
 * key sent, so Lastname goes out as last_name.
 */
using System.Runtime.Serialization;

namespace Clients.SailPlay.Params
{
    /// <summary>
    /// Wire names are the keys of UserData.
    /// </summary>
    public enum UpdateUserParam
    {
        [EnumMember(Value = "birth_date")]
        BirthDate = 0,
        [EnumMember(Value = "last_name")]
        Lastname = 1,
        [EnumMember(Value = "first_name")]
        Firstname = 2,
        [EnumMember(Value = "middle_name")]
        Middlename = 3,
        [EnumMember(Value = "sex")]
        Sex = 4
    }
}
