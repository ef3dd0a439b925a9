/*
 * Holds one ring of the radial layout: its index, radius and extent, plus the ordered tree nodes
 * placed on it, traversed as a circular list.
 */
using zaldaNia.Algorithms;

internal class LayerSlot
{
	private int layerIndex;

	private double position;

	private double extent;

	private YList cells;

	internal LayerSlot(int layerIndex)
	{
		this.layerIndex = layerIndex;
		this.cells = new YList();
	}

	internal virtual int LayerIndex
	{
		get
		{
			return this.layerIndex;
		}
	}

	internal virtual double Position
	{
		get
		{
			return this.position;
		}
		set
		{
			this.position = value;
		}
	}

	internal virtual double Extent
	{
		get
		{
			return this.extent;
		}
		set
		{
			this.extent = value;
		}
	}

	internal virtual ListCell GetFirstCell()
	{
		return this.cells.FirstCell;
	}

	internal virtual ListCell GetLastCell()
	{
		return this.cells.LastCell;
	}

	/// <summary>
	/// Wraps from the last cell back to the first, since a ring has no end.
	/// </summary>
	internal virtual ListCell GetNextCell(ListCell cell)
	{
		if (cell.Succ() == null)
		{
			return this.cells.FirstCell;
		}
		return cell.Succ();
	}

	/// <summary>
	/// Wraps from the first cell back to the last.
	/// </summary>
	internal virtual ListCell GetPreviousCell(ListCell cell)
	{
		if (cell.Pred() == null)
		{
			return this.cells.LastCell;
		}
		return cell.Pred();
	}

	internal virtual void AddBend(RadialTreeNode node)
	{
		this.cells.Add(node);
	}
}
