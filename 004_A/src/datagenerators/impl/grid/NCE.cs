using System.Collections;

namespace datagenerators.impl.grid
{	
	/// <summary>
	/// Method object implementing the neighbour actions of a grid cell.
	/// </summary>
	internal class NCE:CellOp
	{

		/// <summary>
		/// Ctor initializing the width and height of a cell.
		/// </summary>
		/// <param name="w">The width of the cell.</param>
		/// <param name="h">The height of the cell.</param>
		public NCE(double w, double h):base(w, h)
		{
		}

		/// <summary>
		/// Calls the method <code>add</code> on all cells containing the given rectangle.
		/// </summary>
		/// <remarks>
		/// <b>Note: </b>the parameters <code>Density</code> and <code>NodeCount</code>
		/// of the passed GridNodeDescriptor are ignored.
		/// </remarks>
		/// <param name="op">The element that is added to the cells.</param>
		/// <param name="gnd">The rectangle the nodes of which should be added to the cells.</param>
		public override void add(GridElement op, GridNodeDescriptor gnd)
		{
			double x = gnd.XOffset;
			double y = gnd.YOffset;
			double w = gnd.MaximumWidth;
			double h = gnd.MaximumHeight;
			// Each entry of the list is cast to GridCell below, so getCells must return cells and
			// not plain index values to this caller.
			IList cellIndices = getCells(x, y, w, h);
			IEnumerator enumerator = cellIndices.GetEnumerator();
			// An empty list leaves every cell unchanged.
			while (enumerator.MoveNext())
			{
				GridCell cell = (GridCell) enumerator.Current;
				cell.add(op);
			}
		}

		/// <summary>
		/// Calls the method <code>remove</code> on all cells containing the given rectangle.
		/// </summary>
		/// <remarks>
		/// <b>Note: </b>the parameters <code>Density</code> and <code>NodeCount</code>
		/// of the passed GridNodeDescriptor are ignored.
		/// </remarks>
		/// <param name="op">The element that is removed from the cells.</param>
		/// <param name="gnd">The rectangle the nodes of which should be removed from the cells.</param>
		public override void remove(GridElement op, GridNodeDescriptor gnd)
		{
			double x = gnd.XOffset;
			double y = gnd.YOffset;
			double w = gnd.MaximumWidth;
			double h = gnd.MaximumHeight;
			IList cellIndices = getCells(x, y, w, h);
			IEnumerator enumerator = cellIndices.GetEnumerator();
			// This walks the same cells that add visits for an equal descriptor, so remove undoes
			// add only if the descriptor's offsets and maximum sizes are unchanged.
			while (enumerator.MoveNext())
			{
				GridCell cell = (GridCell) enumerator.Current;
				cell.remove(op);
			}
		}

		/// <summary>
		/// Determines the indices of all cells containing the given rectangle.
		/// </summary>
		/// <param name="x">The x-coordinate of the upper left corner of the rectangle.</param>
		/// <param name="y">The y-coordinate of the upper left corner of the rectangle.</param>
		/// <param name="w">The width of the rectangle.</param>
		/// <param name="h">The height of the rectangle.</param>
		/// <returns>A list containing the indices of all cells containing the given rectangle.</returns>
		public virtual IList getCells(double x, double y, double w, double h)
		{
			// The rectangle's near and far edges are each mapped to a column or row, and both
			// bounds are inclusive, so a width or height of zero still yields the single cell
			// under the corner.
			int iStart = calculateCellColumnIndex(x);
			int jStart = calculateCellRowIndex(y);
			// The far edge is computed as x + w, so a negative width makes iEnd fall before iStart
			// and adds no columns.
			int iEnd = calculateCellColumnIndex(x + w);
			int jEnd = calculateCellRowIndex(y + h);
			// Entries are added row by row, with columns left to right inside each row.
			IList ret = new System.Collections.ArrayList();
			for (int j = jStart; j <= jEnd; j++)
			{
				for (int i = iStart; i <= iEnd; i++)
				{
					ret.Add(calculateCellIndex(i, j));
				}
			}
			return ret;
		}
	}
}
