/*
 * Orders list items by server load. The best-available entry is always first. Items that are not
 * ICity, and cities without a load value, go to the top when ascending and to the bottom when
 * descending. Known loads are then compared numerically in the chosen direction.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using CyviNor.ViewModels;
using VpnSDK.Interfaces;

namespace CyviNor.Behaviors
{
	public class LoadSorter : ICustomSorter, IComparer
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
			if (y is IBestAvailableLocationComponent)
			{
				return 1;
			}
			if (x is IBestAvailableLocationComponent)
			{
				return -1;
			}
			// Identical references, or two non-city items (both casts give null), compare equal.
			if (x == y)
			{
				return 0;
			}
			ICity city = x as ICity;
			ICity city2 = y as ICity;
			if (city == city2)
			{
				return 0;
			}
			// A non-city item against a city sorts first when ascending and last when descending.
			if (city == null && city2 != null)
			{
				if (SortDirection != ListSortDirection.Ascending)
				{
					return 1;
				}
				return -1;
			}
			if (city != null && city2 == null)
			{
				if (SortDirection != ListSortDirection.Ascending)
				{
					return -1;
				}
				return 1;
			}
			// Two cities with no load compare equal. A single missing load is then placed like a
			// non-city item.
			if (!city.Load.HasValue && !city2.Load.HasValue)
			{
				return 0;
			}
			if (!city.Load.HasValue)
			{
				if (SortDirection != ListSortDirection.Ascending)
				{
					return 1;
				}
				return -1;
			}
			if (!city2.Load.HasValue)
			{
				if (SortDirection != ListSortDirection.Ascending)
				{
					return -1;
				}
				return 1;
			}
			ushort load = city.Load.Value;
			ushort load2 = city2.Load.Value;
			// With loads 20 and 75, ascending returns 20.CompareTo(75) < 0 so 20 comes first.
			// Descending swaps the operands so 75 comes first.
			if (SortDirection != ListSortDirection.Ascending)
			{
				return load2.CompareTo(load);
			}
			return load.CompareTo(load2);
		}
	}
}
