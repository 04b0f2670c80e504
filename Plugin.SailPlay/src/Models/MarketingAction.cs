namespace Plugin.SailPlay.App.Models
{
    /// <summary>
    /// Простая модель отображения действий с маркетинга в DataGrid
    /// </summary>
    public class MarketingAction
    {
        /// <summary>
        /// Наименование
        /// </summary>
        public string Description { get; set; }
    }
}
