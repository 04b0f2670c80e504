using System.Runtime.Serialization;

namespace Clients.SailPlay.Params
{
    /// <summary>
    /// The user merged into (MergeUsers).
    /// </summary>
    public enum ToUserParam
    {
        [EnumMember(Value = "to_user_phone")]
        Phone = 0
    }
}
