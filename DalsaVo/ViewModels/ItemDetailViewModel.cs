/*
 * Holds one item's fields for the detail page, loaded from DataStore by the id that Shell
 * navigation passes in.
 */
using System;
using System.Diagnostics;
using DalsaVo.Models;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    /// <summary>
    /// Maps the ItemId query parameter, as in ItemDetailPage?ItemId=..., to the ItemId property,
    /// whose setter starts the load.
    /// </summary>
    [QueryProperty(nameof(ItemId), nameof(ItemId))]
    public class ItemDetailViewModel : BaseViewModel
    {
        private string itemId;
        private string text;
        private string description;

        public ItemDetailViewModel()
        {
        }

        public string Id { get; set; }

        public string Text
        {
            get => text;
            set => SetProperty(ref text, value);
        }

        public string Description
        {
            get => description;
            set => SetProperty(ref description, value);
        }

        public string ItemId
        {
            get
            {
                return itemId;
            }
            set
            {
                itemId = value;
                // LoadItemId is async void, so the setter returns before Id, Text and Description
                // are filled; Text and Description change later through property notifications.
                LoadItemId(value);
            }
        }

        /// <summary>
        /// Any failure, including a missing item, is written to the debug output and leaves the
        /// fields as they were.
        /// </summary>
        public async void LoadItemId(string itemId)
        {
            try
            {
                var item = await DataStore.GetItemAsync(itemId);
                Id = item.Id;
                Text = item.Text;
                Description = item.Description;
            }
            catch (Exception)
            {
                Debug.WriteLine("Failed to Load Item");
            }
        }
    }
}
