/*
 * Backs a window for choosing the modifiers of one group for a product being added to an order.
 * The main constructor copies the group's limits and items into SelectedModifierItem rows.
 * AddModifier and RemoveModifier change one row's Count within that row's maximum and the group's
 * maximum, keep SelectedModifiers equal to the sum of all counts, and replace the collection so
 * bindings refresh. AcceptModifierToOrder writes every row with a positive count into the edit
 * session and closes the window.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using Plugin.SailPlay.App.Wpf.Base;
using Resto.Front.Api;
using Resto.Front.Api.Data.Orders;
using Plugin.SailPlay.App.Helpers;
using Plugin.SailPlay.App.Models;
using Resto.Front.Api.Data.Assortment;
using Resto.Front.Api.Editors;
using Resto.Front.Api.Editors.Stubs;

namespace Plugin.SailPlay.App.Wpf.Models
{
    public class SelectModifierProductModel : BaseModel
    {
        private readonly IEditSession _editSession;
        private readonly INewOrderProductItemStub _product;
        private readonly IOperationService _operationService;
        private readonly IOrder _order;

        /// <summary>
        /// Group-wide limits and the running total of chosen modifiers across all rows.
        /// </summary>
        private int _maxModifiers = 1;
        private int _selectedModifiers = 0;
        private int _minModifiers = 0;

        private ObservableCollection<SelectedModifierItem> _modifiersItems;

        private string _productName;


        public ObservableCollection<SelectedModifierItem> ModifiersItems
        {
            get => _modifiersItems;
            set
            {
                _modifiersItems = value;
                OnPropertyChanged("ModifiersItems");
            }
        }

        public int MaxModifiers
        {
            get => _maxModifiers;
            set
            {
                _maxModifiers = value;
                OnPropertyChanged("MaxModifiers");
            }
        }

        public int SelectedModifiers
        {
            get => _selectedModifiers;
            set
            {
                _selectedModifiers = value;
                OnPropertyChanged("SelectedModifiers");
            }
        }

        public int MinModifiers
        {
            get => _minModifiers;
            set
            {
                _minModifiers = value;
                OnPropertyChanged("MinModifiers");
            }
        }

        public string ProductName
        {
            get => _productName;
            set
            {
                _productName = value;
                OnPropertyChanged("ProductName");
            }
        }
        
        /// <summary>
        /// Fills four fixed rows and a fixed product name, and leaves the edit session, order and
        /// services unset.
        /// </summary>
        public SelectModifierProductModel()
        {
            ModifiersItems = new ObservableCollection<SelectedModifierItem>
            {
                new SelectedModifierItem
                {
                    // Start counts come from the group's default amounts, and SelectedModifiers
                    // starts as their sum.
                    Count = 0,
                    Id = Guid.NewGuid(),
                    MaxCount = 1,
                    Name = "Сливки 10%"
                },
                new SelectedModifierItem()
                {
                    Count = 0,
                    Id = Guid.NewGuid(),
                    MaxCount = 1,
                    Name = "Молоко 5%"
                },
                new SelectedModifierItem()
                {
                    Count = 0,
                    Id = Guid.NewGuid(),
                    MaxCount = 1,
                    Name = "Молоко 0%"
                },
                new SelectedModifierItem()
                {
                    Count = 0,
                    Id = Guid.NewGuid(),
                    MaxCount = 1,
                    Name = "Молоко соевое 45%"
                },
            };
            MaxModifiers = 1;
            MinModifiers = 0;
            ProductName = "Латте карамельный";
        }

        public SelectModifierProductModel(
            IGroupModifier groupModifier, 
            INewOrderProductItemStub product, 
            IOrder order, 
            Action<Exception> onError,
            IEditSession session,
            IOperationService operationService)
        {
            _editSession = session;
            _product = product;
            _operationService = operationService;
            _order = order;
            
            // The title shows the modifier group's name, not the product's.
            ProductName = groupModifier.ProductGroup.Name;
            MaxModifiers = groupModifier.MaximumAmount;
            MinModifiers = groupModifier.MinimumAmount;
            // Each row keeps its product id and group id, which AcceptModifierToOrder uses to look
            // both up again.
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(
                groupModifier
                    .Items
                    .Select(s => 
                        new SelectedModifierItem
                    {
                        Id = s.Product.Id,
                        Name = s.Product.Name,
                        MaxCount = s.MaximumAmount,
                        Count = s.DefaultAmount,
                        ModifierGroup = groupModifier.ProductGroup.Id
                    }).ToList());
            // Because counts start from the group's default amounts, a group with defaults opens
            // with part of its maximum already used.
            SelectedModifiers = ModifiersItems.Sum(s => s.Count);
        }

        /// <summary>
        /// Zeroes every row, then replaces the collection with a new instance holding the same rows
        /// so the bound list is re-read.
        /// </summary>
        public void ClearModifiers(object parameter)
        {
            ModifiersItems
                .ToList()
                .ForEach(s => s.Count = 0);
            
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(
                ModifiersItems);
            SelectedModifiers = ModifiersItems.Sum(s => s.Count);
        }

        public void AcceptModifierToOrder(object parameter)
        {
            // Any parameter other than a Window does nothing and leaves the order unchanged.
            if (parameter is Window window)
            {
                foreach (var item in ModifiersItems.Where(q => q.Count > 0))
                {
                    // The product and its group are fetched again by id for each row, and the
                    // row's count is passed as the amount.
                    var product = _operationService.GetProductById(item.Id);
                    var productGroup = _operationService.GetProductGroupById(item.ModifierGroup);
                    _editSession.AddOrderModifierItem(
                        item.Count, 
                        product, 
                        productGroup, 
                        _order, 
                        _product);
                }
                // The window closes once every chosen item is added, or at once when none is.
                window.Close();
            }
        }

        public void AddModifier(object modifierId)
        {
            // A value that does not parse gives Guid.Empty. With no row of that id, item is null,
            // both null comparisons are false, and nothing changes.
            Guid.TryParse(modifierId.ToString(), out Guid id);
            var item = ModifiersItems.FirstOrDefault(q => q.Id == id);
            // Both limits apply: with MaxModifiers 1 and one modifier already chosen, any further
            // add is refused, even on a row still below its own MaxCount.
            if (item?.Count < item?.MaxCount && SelectedModifiers < MaxModifiers)
            {
                item.Count++;
                SelectedModifiers = ModifiersItems.Sum(s => s.Count);
                // A new collection instance is assigned so the change notification makes the view
                // re-read the counts.
                ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);  
            }
        }

        public void RemoveModifier(object modifierId)
        {
            Guid.TryParse(modifierId.ToString(), out Guid id);
            var item = ModifiersItems.FirstOrDefault(q => q.Id == id);
            // A row already at zero is left alone, but the total and the collection are still
            // refreshed.
            if (item?.Count > 0)
            {
                item.Count--;
            }
            SelectedModifiers = ModifiersItems.Sum(s => s.Count);
            ModifiersItems = new ObservableCollection<SelectedModifierItem>(ModifiersItems);  
        }
    }
}
