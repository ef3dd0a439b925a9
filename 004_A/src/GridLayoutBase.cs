/*
 * Lays out evenly spaced slots for a lazily created edge list. The extent methods size the block
 * from the edge count, while NextSlotX and NextSlotY hand out successive slot positions from two
 * cursors. Every setter calls Recalculate, which resets both cursors to the origin plus the item
 * size, so changing any measure restarts the slot sequence. Subclasses supply ProjectPoint,
 * Interpolate and Extrapolate, and PointAt pairs the last two into one point.
 */
using zaldaNia.Algorithms.Geometry;
using zaldaNia.Algorithms;
using System;
using Math = System.Math;
using System.Runtime.CompilerServices;

abstract class GridLayoutBase : IGraphNetwork
{
	protected double OriginX;

	protected double ColumnPitch = 10.0;

	protected double ItemWidth = 20.0;

	protected double OriginY;

	protected double Spacing = 10.0;

	protected double ItemHeight;

	protected double BottomPadding;

	protected double RightPadding;

	/// <summary>
	/// Cursor for the next vertical slot; it starts at OriginY + ItemHeight and grows by Spacing on
	/// each NextSlotY call.
	/// </summary>
	private double nextY;

	private double nextX;

	private EdgeList edges;

	public GridLayoutBase()
	{
		Recalculate();
	}

	[SpecialName]
	public virtual double ExtentY()
	{
		int count = EdgeCount();
		// With no edges the extent collapses to the origin, without ItemHeight. Otherwise the
		// first item takes ItemHeight and each further one adds Spacing: OriginY 0, ItemHeight 0,
		// default Spacing 10 and three edges give 0 + 0 + 2 * 10 = 20.
		if (count < 1)
		{
			return OriginY;
		}
		return OriginY + ItemHeight + (double)(count - 1) * Spacing;
	}

	[SpecialName]
	public virtual double ExtentX()
	{
		int count = EdgeCount();
		// Example: OriginX 0 with the default ItemWidth 20 and ColumnPitch 10 and three edges
		// gives 0 + 20 + 2 * 10 = 40.
		if (count < 1)
		{
			return OriginX;
		}
		// This uses ColumnPitch, like PaddedExtentX.
		return OriginX + ItemWidth + (double)(count - 1) * ColumnPitch;
	}

	[SpecialName]
	public virtual double PaddedExtentY()
	{
		int count = EdgeCount();
		if (count < 1)
		{
			return OriginY;
		}
		// Same as ExtentY plus BottomPadding, which is added only when there is at least one edge.
		return OriginY + ItemHeight + (double)(count - 1) * Spacing + BottomPadding;
	}

	[SpecialName]
	public virtual double PaddedExtentX()
	{
		int count = EdgeCount();
		if (count < 1)
		{
			return OriginX;
		}
		return OriginX + ItemWidth + (double)(count - 1) * ColumnPitch + RightPadding;
	}

	public virtual void Recalculate()
	{
		nextY = OriginY + ItemHeight;
		nextX = OriginX + ItemWidth;
	}

	public virtual double NextSlotY()
	{
		// Returns the cursor before advancing it, so after Recalculate the first call yields
		// OriginY + ItemHeight and the second adds one Spacing.
		double result = nextY;
		nextY += Spacing;
		return result;
	}

	public virtual double NextSlotX()
	{
		double result = nextX;
		nextX += ColumnPitch;
		return result;
	}

	[SpecialName]
	public virtual void SetItemHeight(double value)
	{
		ItemHeight = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetItemWidth(double value)
	{
		ItemWidth = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetOriginY(double value)
	{
		OriginY = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetSpacingAndBottomPadding(double value)
	{
		// Both fields take the same value; call SetBottomPadding afterwards to give the padding
		// its own value.
		Spacing = BottomPadding = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetBottomPadding(double value)
	{
		BottomPadding = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetOriginX(double value)
	{
		OriginX = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetColumnPitchAndRightPadding(double value)
	{
		ColumnPitch = RightPadding = value;
		Recalculate();
	}

	[SpecialName]
	public virtual void SetRightPadding(double value)
	{
		RightPadding = value;
		Recalculate();
	}

	public virtual void AddEdge(Edge edge)
	{
		Edges().AddLast(edge);
	}

	public virtual int EdgeCount()
	{
		// Only Edges creates the list, so before the first add the count is zero and nothing is
		// allocated.
		if (edges == null)
		{
			return 0;
		}
		return edges.Count;
	}

	[SpecialName]
	public virtual EdgeList Edges()
	{
		if (edges == null)
		{
			edges = new EdgeList();
		}
		return edges;
	}

	public virtual YPoint PointAt(double first, double second)
	{
		// X comes from Interpolate and Y from Extrapolate, and both receive the same two
		// arguments.
		return new YPoint(Interpolate(first, second), Extrapolate(first, second));
	}

	public virtual void PrependEdge(Edge edge)
	{
		// Inserts at the front of the list.
		Edges().AddFirst(edge);
	}

	public abstract YPoint ProjectPoint(double first, double second);

	public abstract double Interpolate(double first, double second);

	public abstract double Extrapolate(double first, double second);
}
