/*
 * Three-valued status; None, the first member, is the default.
 */
namespace Plugin.Ixtano.App.Wpf.Enums
{
    public enum AccessStatus
    {
        None, Success, Fail
    }
}
