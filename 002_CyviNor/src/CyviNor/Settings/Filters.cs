using System.Collections.ObjectModel;
using System.Runtime.CompilerServices;

namespace CyviNor.Settings
{
    /// <summary>
    /// Location list filters. A change to any of them refreshes the filtered list.
    /// </summary>
    public class Filters : JsonBase
    {
        /// <summary>
        /// By default All is on, Favorites is off and there are no streaming filters, so a new
        /// settings file lists every location.
        /// </summary>
        private bool _filterTypeAll = true;
        private bool _filterTypeFavorites;
        private ObservableCollection<string> _streamingFilters = new();

        public bool FilterTypeAll
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _filterTypeAll;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _filterTypeAll, value);
        }

        public bool FilterTypeFavorites
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _filterTypeFavorites;
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _filterTypeFavorites, value);
        }

        public ObservableCollection<string> StreamingFilters
        {
            [MethodImpl(MethodImplOptions.NoInlining)] get => _streamingFilters;
            // Adding or removing items raises only the collection's CollectionChanged. Only
            // assigning a new collection goes through SetProperty.
            [MethodImpl(MethodImplOptions.NoInlining)] set => SetProperty(ref _streamingFilters, value);
        }
    }
}
