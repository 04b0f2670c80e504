using System.Runtime.Serialization;

namespace Clients.SailPlay.Params
{
    /// <summary>
    /// The user merged away (MergeUsers).
    /// </summary>
    public enum FromUserParam
    {
        [EnumMember(Value = "from_card")]
        Card = 0
    }
}
