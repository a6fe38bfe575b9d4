using CyviNor.Common.Utils;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;

namespace UILib.Utils
{
    /// <summary>
    /// This class EXTENDS CyviNor.Common.Utils.ConcurrentObservableCollection and also
    /// 1. Implements Reset() - That can be used for more performant auto update of all bindings
    /// 2. OnCollectionChanged() - executes new collection to a dispatcher for windows UI thread.
    /// </summary>
    /// <typeparam name="T"></typeparam>
    public class ConcurrentSmartCollection<T> : ConcurrentObservableCollection<T>
    {
        /// <summary>
        /// Public parameter-less constructor as required by .NET
        /// </summary>
        public ConcurrentSmartCollection() : base() { }

        /// <summary>
        /// Raises PropertyChanges for "Count" and "Items" which causes the binding subscribers
        /// to refresh all items; useful for large collections where you want control over when the refresh is called.
        /// </summary>
        public void Reset()
        {
            // "Item[]" is the name WPF listens to for indexer changes. With Reset, bindings then
            // re-read every item and the count.
            this.OnPropertyChanged(new PropertyChangedEventArgs("Count"));
            this.OnPropertyChanged(new PropertyChangedEventArgs("Item[]"));
            this.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            var dispatcher = Application.Current?.Dispatcher;

            // Raised off the UI thread, the event is re-posted to the dispatcher without waiting.
            // With no application running, it is raised on the calling thread.
            if (dispatcher != null && !dispatcher.CheckAccess())
            {
                // The same arguments run on the UI thread later, so a handler may see the
                // collection after further changes.
                dispatcher.BeginInvoke(new System.Action(() => this.OnCollectionChanged(e)));
            }
            else
            {
                base.OnCollectionChanged(e);
            }
        }
    }
}
