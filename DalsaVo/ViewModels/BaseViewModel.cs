/*
 * Base of the view models. Bound properties keep their value in a backing field written through
 * SetProperty, which raises PropertyChanged only on a real change, and the item store is looked up
 * on demand. IsBusy and Title follow that pattern, so derived classes add properties the same way.
 */
using DalsaVo.Models;
using DalsaVo.Services;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using Xamarin.Forms;

namespace DalsaVo.ViewModels
{
    public class BaseViewModel : INotifyPropertyChanged
    {
        /// <summary>
        /// The property keeps no reference; each read asks DependencyService, where App registers
        /// MockDataStore.
        /// </summary>
        public IDataStore<Item> DataStore => DependencyService.Get<IDataStore<Item>>();

        bool isBusy = false;
        public bool IsBusy
        {
            get { return isBusy; }
            set { SetProperty(ref isBusy, value); }
        }

        string title = string.Empty;
        public string Title
        {
            get { return title; }
            set { SetProperty(ref title, value); }
        }

        /// <summary>
        /// CallerMemberName fills propertyName with the calling property's name, so the IsBusy
        /// setter raises the event for "IsBusy".
        /// </summary>
        protected bool SetProperty<T>(ref T backingStore, T value,
            [CallerMemberName] string propertyName = "")
        {
            // Uses the type's default equality: setting IsBusy to true twice raises
            // PropertyChanged once, and the second call returns false.
            if (EqualityComparer<T>.Default.Equals(backingStore, value))
                return false;

            backingStore = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected void OnPropertyChanged([CallerMemberName] string propertyName = "")
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
