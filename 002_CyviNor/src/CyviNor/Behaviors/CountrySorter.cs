/*
 * Orders location items for a sorted list view by country name, then city name, ignoring case. The
 * best-available entry is kept at the top whatever the direction. SortDirection only flips the
 * sign of the name comparison.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CyviNor.ViewModels;
using VpnSDK.Interfaces;

namespace CyviNor.Behaviors
{
	public class CountrySorter : ICustomSorter, IComparer
	{
		private ListSortDirection _sortDirection;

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
			// These checks return before the direction is applied, so the best-available entry
			// stays first in both directions.
			if (y is IBestAvailableLocationComponent)
			{
				return 1;
			}
			if (x is IBestAvailableLocationComponent)
			{
				return -1;
			}
			// If either item is not an ILocationComponent, x is treated as smaller.
			int result = -1;
			if (x is ILocationComponent locationComponent && y is ILocationComponent locationComponent2)
			{
				result = string.Compare(locationComponent.CountryName, locationComponent2.CountryName, StringComparison.OrdinalIgnoreCase);
				// Equal countries fall back to the city, so ("France", "Lyon") against ("France",
				// "Paris") gives a negative result and Lyon comes first.
				result = ((result != 0) ? result : string.Compare(locationComponent.CityName, locationComponent2.CityName, StringComparison.OrdinalIgnoreCase));
			}
			if (SortDirection != ListSortDirection.Descending)
			{
				return result;
			}
			return -result;
		}
	}
}
