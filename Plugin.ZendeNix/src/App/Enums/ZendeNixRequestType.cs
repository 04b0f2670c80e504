namespace Plugin.ZendeNix.App.Enums
{
    /// <summary>
    /// Вид запроса к ZendeNix по токену продажи
    /// </summary>
    public enum ZendeNixRequestType
    {
        Create,
        Check,
        Cancel,
        Return
    }
}
