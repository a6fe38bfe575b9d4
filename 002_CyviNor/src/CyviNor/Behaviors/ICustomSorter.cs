/*
 * Comparer contract that also exposes the sort direction, ascending or descending, to apply.
 */
using System.Collections;
using System.ComponentModel;

namespace CyviNor.Behaviors
{
	public interface ICustomSorter : IComparer
	{
		#region Properties

		ListSortDirection SortDirection { get; set; }

		#endregion Properties
	}
}
