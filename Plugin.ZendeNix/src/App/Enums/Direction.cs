namespace Plugin.ZendeNix.App.Enums
{
    /// <summary>
    /// Ось экрана для пересчёта координат окна
    /// </summary>
    public enum Direction
    {
        X,
        Y
    }
}
