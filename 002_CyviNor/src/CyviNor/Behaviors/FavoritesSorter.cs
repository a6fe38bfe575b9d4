/*
 * Orders location items so that favourites come first, then by country and city. It derives from
 * FrameworkElement so that Favorites can be a bindable dependency property holding location ids.
 * As in the other sorters, the best-available entry is pinned to the top. The name comparisons are
 * written with y first, and the whole result is negated for ascending order. Together these give
 * favourites first and then A–Z names.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Windows;
using CyviNor.ViewModels;
using VpnSDK.Interfaces;

namespace CyviNor.Behaviors
{
	public class FavoritesSorter : FrameworkElement, ICustomSorter, IComparer
	{
		public static readonly DependencyProperty FavoritesProperty = DependencyProperty.Register("Favorites", typeof(IEnumerable<string>), typeof(FavoritesSorter));
		private ListSortDirection _sortDirection;

		public IEnumerable<string> Favorites
		{
		    [MethodImpl(MethodImplOptions.NoInlining)]
			get => (IEnumerable<string>)GetValue(FavoritesProperty);
		    [MethodImpl(MethodImplOptions.NoInlining)]
			set => SetValue(FavoritesProperty, value);
		}

		public ListSortDirection SortDirection
		{
			[MethodImpl(MethodImplOptions.NoInlining)]
			get => _sortDirection;
			[MethodImpl(MethodImplOptions.NoInlining)]
			set => _sortDirection = value;
		}

		[MethodImpl(MethodImplOptions.NoInlining)]
		public int Compare(object x, object y)
		{
			// When the items are not both location components, this -1 is negated in ascending
			// order, so x lands after y.
			int result = -1;
			if (y is IBestAvailableLocationComponent)
			{
				return 1;
			}
			if (x is IBestAvailableLocationComponent)
			{
				return -1;
			}
			if (x is ILocationComponent locationComponent && y is ILocationComponent locationComponent2)
			{
				// An item counts as a favourite only when its Id exactly matches an entry in
				// Favorites (ordinal, case-sensitive).
				bool isXFavorite = Favorites.Any(a => a.Equals(locationComponent.Id, StringComparison.Ordinal));
				bool isYFavorite = Favorites.Any(a => a.Equals(locationComponent2.Id, StringComparison.Ordinal));
				// true.CompareTo(false) is 1, so a favourite x against a non-favourite y gives 1,
				// which becomes -1 in ascending order and puts x first.
				result = isXFavorite.CompareTo(isYFavorite);
				result = ((result != 0) ? result : string.Compare(locationComponent2.CountryName, locationComponent.CountryName, StringComparison.OrdinalIgnoreCase));
				result = ((result != 0) ? result : string.Compare(locationComponent2.CityName, locationComponent.CityName, StringComparison.OrdinalIgnoreCase));
			}
			if (SortDirection != ListSortDirection.Descending)
			{
				return -result;
			}
			return result;
		}
	}
}
