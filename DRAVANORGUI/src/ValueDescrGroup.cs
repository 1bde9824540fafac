/*
 * Read-only view models for a two-level listing: a titled group holds titled collections, and each
 * collection holds key/value string pairs. The abstract bases make the object itself enumerable by
 * delegating to Collections or Items. They also expose a CollectionChanged event that subclasses
 * raise through OnCollectionChanged. The concrete classes take their title and array in the
 * constructor and never change them.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace DRAVANOR.GUI
{
    public abstract class KeyValueCollectionGroupViewModelBase : ViewModelBase, INotifyCollectionChanged, IEnumerable<KeyValueCollectionViewModelBase>
    {
        public abstract string Title { get; }
        public abstract IEnumerable<KeyValueCollectionViewModelBase> Collections { get; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Each call asks Collections anew, so an override that returns a fresh sequence is
        /// reflected on every enumeration.
        /// </summary>
        public IEnumerator<KeyValueCollectionViewModelBase> GetEnumerator() => Collections.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Collections.GetEnumerator();
    }

    public class KeyValueCollectionGroupViewModel : KeyValueCollectionGroupViewModelBase
    {
        public override string Title { get; }
        private KeyValueCollectionViewModelBase[] _collections { get; }

        public override IEnumerable<KeyValueCollectionViewModelBase> Collections => _collections;

        public KeyValueCollectionGroupViewModel(string title, KeyValueCollectionViewModelBase[] collections)
        { 
            Title = title;
            // The array is kept by reference, not copied, so element changes the caller makes show
            // through Collections, and no CollectionChanged is raised for them.
            _collections = collections;
        }
    }


    public class KeyValueViewModel : ViewModelBase
    {
        public string Key { get; }
        public string Value { get; }

        public KeyValueViewModel(string key, string value)
        {
            Key = key;
            Value = value;
        }
    }

    public abstract class KeyValueCollectionViewModelBase : ViewModelBase, INotifyCollectionChanged, IEnumerable<KeyValueViewModel>
    {
        public abstract string Title { get; }
        public abstract IEnumerable<KeyValueViewModel> Items { get; }

        public event NotifyCollectionChangedEventHandler CollectionChanged;
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            CollectionChanged?.Invoke(this, e);
        }

        public IEnumerator<KeyValueViewModel> GetEnumerator() => Items.GetEnumerator();
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() => Items.GetEnumerator();
    }

    public class KeyValueViewModelCollection : KeyValueCollectionViewModelBase
    {
        public override string Title { get; }
        private KeyValueViewModel[] _items { get; }
        public override IEnumerable<KeyValueViewModel> Items => _items;

        public KeyValueViewModelCollection(string title, KeyValueViewModel[] items)
        {
            Title = title;
            // Stored as given, so enumerating the collection walks this array in its original
            // order.
            _items = items;
        }
    }
}
