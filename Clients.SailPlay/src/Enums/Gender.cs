/*
 * Gender codes with fixed numeric values, where zero stands for none.
 */
using Newtonsoft.Json;

namespace Clients.SailPlay.Enums
{
    public enum Gender
    {
        None = 0,
        Male = 1,
        Female = 2
    }
}
