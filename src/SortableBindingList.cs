using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;

namespace BRATAZO.Dalie64PlugIn
{
	/// <summary>
	/// Binding list that a grid sorts by clicking a column header: items are ordered by the value
	/// of the bound property, compared as IComparable (nulls first).
	/// </summary>
	public class SortableBindingList<T> : BindingList<T>
	{
		private bool _isSorted;
		private ListSortDirection _sortDirection;
		private PropertyDescriptor _sortProperty;

		public SortableBindingList(IEnumerable<T> items)
			: base(new List<T>(items))
		{
		}

		protected override bool SupportsSortingCore
		{
			get { return true; }
		}

		protected override bool IsSortedCore
		{
			get { return _isSorted; }
		}

		protected override ListSortDirection SortDirectionCore
		{
			get { return _sortDirection; }
		}

		protected override PropertyDescriptor SortPropertyCore
		{
			get { return _sortProperty; }
		}

		protected override void ApplySortCore(PropertyDescriptor prop, ListSortDirection direction)
		{
			List<T> items = (List<T>)Items;
			int sign = direction == ListSortDirection.Ascending ? 1 : -1;
			items.Sort(delegate(T a, T b)
			{
				return sign * Comparer.Default.Compare(prop.GetValue(a), prop.GetValue(b));
			});
			_sortProperty = prop;
			_sortDirection = direction;
			_isSorted = true;
			OnListChanged(new ListChangedEventArgs(ListChangedType.Reset, -1));
		}

		protected override void RemoveSortCore()
		{
			_isSorted = false;
			_sortProperty = null;
		}
	}
}
