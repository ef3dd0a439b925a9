using System;
using System.Collections.Generic;

namespace zaldaNia.Layout.Grid
{
	/// <summary>
	/// Keeps the cell lists of <see cref="PartitionCellId"/>s in order.
	/// </summary>
	internal static class CellCollectionHelper
	{
		/// <summary>
		/// Sorts the <see cref="PartitionCellId.Cell"/>s of the list in their natural order: by row
		/// index, then by column index. Equal cells keep their order.
		/// </summary>
		internal static void Sort(IList<object> cells)
		{
			List<object> sorted = new List<object>(cells);
			// A stable insertion by index keeps equal cells in their order.
			List<KeyValuePair<int, object>> indexed = new List<KeyValuePair<int, object>>();
			for (int i = 0; i < sorted.Count; i++)
			{
				indexed.Add(new KeyValuePair<int, object>(i, sorted[i]));
			}
			indexed.Sort(delegate(KeyValuePair<int, object> first, KeyValuePair<int, object> second)
			{
				int result = ((IComparable)first.Value).CompareTo(second.Value);
				return result != 0 ? result : first.Key.CompareTo(second.Key);
			});
			for (int i = 0; i < indexed.Count; i++)
			{
				cells[i] = indexed[i].Value;
			}
		}
	}
}
