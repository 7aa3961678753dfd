/*
 * Holds one Item for a detail page, with the page title taken from the item's Text; both stay null
 * when no item is given.
 */
using Launcher.Models;

namespace Launcher.ViewModels
{
    public class ItemDetailViewModel : BaseViewModel
    {
        private Item item;
        public Item Item
        {
            get => item;
            set
            {
                if (Equals(item, value))
                    return;

                item = value;
                OnPropertyChanged(nameof(Item));
            }
        }
        public ItemDetailViewModel(Item item = null)
        {
            Title = item?.Text;
            Item = item;
        }
    }
}
