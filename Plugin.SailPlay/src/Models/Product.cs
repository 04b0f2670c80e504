namespace Plugin.SailPlay.App.Models
{
    using Plugin.SailPlay.App.Helpers;
    using Serilog;
    using System;

    /// <summary>
    /// Представляет класс для хранения информации о товаре
    /// </summary>
    public class Product
    {
        /// <summary>
        /// Id
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Название
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Цена
        /// </summary>
        public decimal Price { get; set; }

        /// <summary>
        /// Приставка
        /// </summary>
        public string Prefix { get; set; }

        /// <summary>
        /// Размер порции
        /// </summary>
        public string Size { get; set; }

        /// <summary>
        /// Получить модель данных о товаре на основе его уникального идентификатора
        /// </summary>
        /// <param name="productId">Уникальный индентификатор товара</param>
        public static Product Parse(Guid productId)
        {
            // Any exception from the host lookups is logged and ends in null, the same result as
            // an unknown id.
            try
            {
                var product = PluginContext.Operations.TryGetProductById(productId);
                if (product != null)
                {
                    var prefix = string.Empty;
                    // A restricted product keeps its data but gets the localized prefix; otherwise
                    // the prefix is empty, never null.
                    if (PluginContext.Operations.IsProductSellingRestricted(product))
                    {
                        prefix = CultureHelper.GetCultureString("string_stop_list");
                    }

                    // Size stays null when the product has no scale or the scale has no default
                    // size.
                    return new Product
                    {
                        Id = product.Id.ToString(),
                        Name = product.Name,
                        Price = product.Price,
                        Prefix = prefix,
                        Size = product.Scale?.DefaultSize?.Name
                    };
                }
            }
            catch (Exception ex)
            {
                Log.Error(ex, ex.Message);
            }

            return null;
        }
    }
}
