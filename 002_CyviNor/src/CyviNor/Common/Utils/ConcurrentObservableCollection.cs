/*
 * A list that can be shared across threads and raises PropertyChanged and CollectionChanged after
 * each change, so bound views can follow it. Every access to the inner List<T> is guarded by a
 * ReaderWriterLockSlim: reads share the lock, and changes hold it alone. Each change takes the
 * write lock, edits the list and releases the lock. Only then does it raise "Count" and "Item[]"
 * property events, plus either a per-item Add, Remove or Replace event or, for bulk changes, a
 * single Reset. Enumeration runs over a copy taken under the read lock. A per-thread SimpleMonitor
 * marks when CollectionChanged handlers are running, and CheckReentrancy uses it to refuse bulk
 * changes made from inside a handler when more than one handler is attached.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;

namespace CyviNor.Common.Utils
{
    public class ConcurrentObservableCollection<T> : IList<T>, IList, INotifyCollectionChanged, INotifyPropertyChanged
    {
        /// <summary>
        /// Backing store for the items; it is read or changed only while _rwLocker is held.
        /// </summary>
        readonly List<T> _items;
        /// <summary>
        /// Created with the default constructor, so it does not allow recursion: a thread holding
        /// the write lock that tries to enter the lock again throws. This is why every event is
        /// raised after the lock is released, since handlers commonly read Count or the indexer.
        /// </summary>
        readonly ReaderWriterLockSlim _rwLocker;

        /// <summary>
        /// Counts, per thread, how many CollectionChanged dispatches are in progress;
        /// CheckReentrancy reads it.
        /// </summary>
        SimpleMonitor _monitor;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ConcurrentObservableCollection()
        {
            this._rwLocker = new ReaderWriterLockSlim();
            this._monitor = new SimpleMonitor();
            this._items = new List<T>();
        }

        public event NotifyCollectionChangedEventHandler? CollectionChanged;
        public event PropertyChangedEventHandler? PropertyChanged;

        public int Count
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                this._rwLocker.EnterReadLock();
                try
                {
                    return _items.Count;
                }
                finally
                {
                    this._rwLocker.ExitReadLock();
                }
            }
        }

        public bool IsReadOnly
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }
        public bool IsFixedSize
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }
        /// <summary>
        /// Returns the inner list's root object, while this class's own methods synchronize through
        /// _rwLocker.
        /// </summary>
        public object SyncRoot
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return ((ICollection)_items).SyncRoot; }
        }
        public bool IsSynchronized
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get { return false; }
        }
        /// <summary>
        /// The setter casts and forwards to the typed indexer, so the lock and events are handled
        /// in one place; a value that cannot be cast to T throws before anything changes.
        /// </summary>
        object IList.this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                this._rwLocker.EnterReadLock();
                try
                {
                    return _items[index];
                }
                finally
                {
                    this._rwLocker.ExitReadLock();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set { this[index] = (T) value!; }
        }
        public T this[int index]
        {
            [MethodImpl(MethodImplOptions.NoInlining)]
            get
            {
                this._rwLocker.EnterReadLock();
                try
                {
                    return _items[index];
                }
                finally
                {
                    this._rwLocker.ExitReadLock();
                }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            set
            {
                // The item at index is replaced, as in a list; an out-of-range index throws after
                // the lock is released, and no event is raised.
                T oldItem;
                this._rwLocker.EnterWriteLock();
                try
                {
                    oldItem = _items[index];
                    _items[index] = value;
                }
                finally
                {
                    this._rwLocker.ExitWriteLock();
                }

                // The Replace event carries the new item, the old item and their shared index, so
                // a view can swap one row.
                OnPropertyChanged("Item[]");
                OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Replace, value, oldItem, index));
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Add(T item)
        {
            // AddItem reads the new index while it still holds the lock. If the list held 3 items,
            // the event reports index 3 even if another thread adds right after.
            int index = AddItem(item);

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int Add(object? value)
        {
            var item = (T) value!;
            int index = AddItem(item);

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);

            return index;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void AddRange(IEnumerable<T>? items)
        {
            // Checked first, so a refused reentrant call does not even enumerate the source.
            CheckReentrancy();

            // Copies the source once, so a lazy sequence is not run while the write lock is held
            // and is not enumerated twice.
            var itemsToAdd = items?.ToList();
            // A null or empty source changes nothing and raises no events.
            if (itemsToAdd == null || !itemsToAdd.Any())
                return;

            this._rwLocker.EnterWriteLock();
            try
            {
                _items.AddRange(itemsToAdd);
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            // One Reset covers the whole batch instead of an Add event per item.
            OnCollectionReset();
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Repopulate(IEnumerable<T>? items)
        {
            // Null leaves the collection as it is, but an empty sequence clears it.
            var itemsToAdd = items?.ToList();
            if (itemsToAdd == null)
                return;

            // Clearing and refilling take the write lock separately, so another thread may briefly
            // see an empty collection between the two steps.
            ClearItems();
            if (itemsToAdd.Count > 0)
            {
                CheckReentrancy();

                this._rwLocker.EnterWriteLock();
                try
                {
                    _items.AddRange(itemsToAdd);
                }
                finally
                {
                    this._rwLocker.ExitWriteLock();
                }
            }

            // Events are raised once, after both steps. Repopulating 5 items with 2 gives a single
            // Reset with Count at 2, and an empty source still raises them.
            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionReset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Clear()
        {
            // Raises a Reset even when the collection was already empty.
            ClearItems();

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionReset();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(T item)
        {
            this._rwLocker.EnterReadLock();
            try
            {
                // Matches with the default equality comparer of T.
                return _items.Contains(item); 
            }
            finally
            {
                this._rwLocker.ExitReadLock();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Contains(object value)
        {
            // The cast throws for a value that cannot be converted to T.
            return Contains((T) value!);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(T[] array, int arrayIndex)
        {
            this._rwLocker.EnterReadLock();
            try
            {
                _items.CopyTo(array, arrayIndex);
            }
            finally
            {
                this._rwLocker.ExitReadLock();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void CopyTo(Array array, int index)
        {
            this._rwLocker.EnterReadLock();
            try
            {
                ((ICollection)_items).CopyTo(array, index);
            }
            finally
            {
                this._rwLocker.ExitReadLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public IEnumerator<T> GetEnumerator()
        {
            // Enumerates a copy, so changes made on other threads during a loop neither throw nor
            // show up in it; each call copies all items.
            return Clone().GetEnumerator();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public int IndexOf(T item)
        {
            this._rwLocker.EnterReadLock();
            try
            {
                return _items.IndexOf(item);
            }
            finally
            {
                this._rwLocker.ExitReadLock();
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public int IndexOf(object value)
        {
            return IndexOf((T) value!);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Insert(int index, T item)
        {
            this._rwLocker.EnterWriteLock();
            try
            {
                // An index equal to Count appends; a larger or negative one throws while the lock
                // is released in finally, and no event is raised.
                _items.Insert(index, item);
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }

            OnPropertyChanged("Count");
            OnPropertyChanged("Item[]");
            OnCollectionChanged(NotifyCollectionChangedAction.Add, item, index);
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Insert(int index, object? value)
        {
            Insert(index, (T) value!);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public bool Remove(T item)
        {
            // RemoveItem returns the position the item had before removal, or -1 if it was absent.
            // Removing a from [a, b, a] removes only the first a and reports index 0.
            int index = RemoveItem(item);
            if (index > -1)
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
                return true;
            }
            return false;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void Remove(object? value)
        {
            Remove((T) value!);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveAt(int index)
        {
            T item;
            // An out-of-range index throws inside the try, so the exception leaves the method
            // before any event is raised.
            bool removed = false;

            this._rwLocker.EnterWriteLock();

            try
            {
                // The item is read before removal so the Remove event can carry it.
                item = _items[index];
                _items.RemoveAt(index);
                removed = true;
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }
            if (removed)
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionChanged(NotifyCollectionChangedAction.Remove, item, index);
            }
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        public void RemoveRange(IEnumerable<T>? items)
        {
            CheckReentrancy();

            var itemsToRemove = items?.ToList();
            if (itemsToRemove == null || !itemsToRemove.Any())
                return;

            this._rwLocker.EnterWriteLock();

            int itemCount = _items.Count;
            bool removed;
            try
            {
                // Each entry removes one first match. Removing [a, a] from [a, a, b] leaves [b],
                // while an entry that is absent is skipped.
                foreach (T item in itemsToRemove)
                    _items.Remove(item);
                removed = itemCount > _items.Count;
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }
            // Notifications are raised only if at least one item was removed, as counted under
            // the lock.
            if (removed)
            {
                OnPropertyChanged("Count");
                OnPropertyChanged("Item[]");
                OnCollectionReset();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        IEnumerator IEnumerable.GetEnumerator()
        {
            return Clone().GetEnumerator();
        }

        #region Protected Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int AddItem(T item)
        {
            this._rwLocker.EnterWriteLock();
            int index = -1;
            try
            {
                _items.Add(item);
                // Computed under the same lock as the add, so it is the slot this item actually
                // took.
                index = _items.Count - 1;
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }
            return index;
        }
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected int RemoveItem(T item)
        {
            this._rwLocker.EnterWriteLock();
            int index = -1;
            try
            {
                // IndexOf and Remove run under one lock and both find the first match, so the
                // returned index belongs to the removed item.
                index = _items.IndexOf(item);
                if (index >= 0)
                {
                    bool removed = _items.Remove(item);
                    if (!removed)
                        index = -1;
                }
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }

            return index;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void ClearItems()
        {
            // Runs before the lock is taken, so a refused call leaves the items untouched.
            CheckReentrancy();
            this._rwLocker.EnterWriteLock();
            try
            {
                _items.Clear();
            }
            finally
            {
                this._rwLocker.ExitWriteLock();
            }
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            // Handlers run without BlockReentrancy, so changes made from a PropertyChanged handler
            // are not checked.
            PropertyChanged?.Invoke(this, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected virtual void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // The thread is marked busy for the whole dispatch, and the using block decrements the
            // count even if a handler throws.
            if (CollectionChanged != null)
                using (BlockReentrancy())
                    CollectionChanged(this, e);
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected IDisposable BlockReentrancy()
        {
            // Returns the monitor itself, whose Dispose undoes this Enter; nested dispatches on
            // one thread raise the count and lower it again in turn.
            _monitor.Enter();
            return _monitor;
        }

        /// <summary>
        /// Called by AddRange, RemoveRange and, through ClearItems, by Clear and Repopulate. It
        /// only sees dispatches on the calling thread, so a handler on another thread is not
        /// blocked.
        /// </summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        protected void CheckReentrancy()
        {
            // With two handlers attached, the first one calling Clear throws here; with a single
            // handler the call goes through.
            if (_monitor.Busy)
            {
                // we can allow changes if there's only one listener - the problem
                // only arises if reentrant changes make the original event args
                // invalid for later listeners.
                if (CollectionChanged != null && CollectionChanged.GetInvocationList().Length > 1)
                    throw new InvalidOperationException("Cannot change this collection while the collection change is being notified.");
            }
        }

        #endregion Protected Methods

        #region Private Methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnPropertyChanged(string propertyName)
        {
            OnPropertyChanged(new PropertyChangedEventArgs(propertyName));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCollectionChanged(NotifyCollectionChangedAction action, T item, int index)
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(action, item, index));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private void OnCollectionReset()
        {
            OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        private IList<T> Clone()
        {
            this._rwLocker.EnterReadLock();
            try
            {
                // A new list filled under the read lock; later changes to the collection do not
                // affect it.
                return new List<T>(_items);
            }
            finally
            {
                this._rwLocker.ExitReadLock();
            }
        }

        #endregion Private Methods
        
        #region SimpleMonitor Class

        /// <summary>
        /// Disposing it ends the busy span begun by Enter. The count is kept per thread, so a
        /// dispatch on one thread neither loses another thread's count nor shows as busy there.
        /// </summary>
        private class SimpleMonitor : IDisposable
        {
            /// <summary>
            /// Starts at zero on each thread, so Busy is false until Enter runs on that thread.
            /// </summary>
            readonly ThreadLocal<int> _busyCount = new ThreadLocal<int>();

            public bool Busy
            {
                [MethodImpl(MethodImplOptions.NoInlining)]
                get { return _busyCount.Value > 0; }
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Enter()
            {
                _busyCount.Value++;
            }
            [MethodImpl(MethodImplOptions.NoInlining)]
            public void Dispose()
            {
                _busyCount.Value--;
            }
        }

        #endregion SimpleMonitor Class
    }
}
