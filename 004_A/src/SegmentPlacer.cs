/*
 * Base for placers that subclasses extend with node placement, dimension handling and an offset
 * value. ClipRanges is shared between them: it lowers two range buffers to a bound and writes the
 * offset into the matching slot buffers.
 */
using System;
using zaldaNia.Algorithms.Geometry;
using Node = zaldaNia.Algorithms.Node;
using Edge = zaldaNia.Algorithms.Edge;
using Graph = zaldaNia.Algorithms.Graph;
using INodeMap = zaldaNia.Algorithms.INodeMap;
using INodeCursor = zaldaNia.Algorithms.INodeCursor;
using YPoint = zaldaNia.Algorithms.Geometry.YPoint;
using YDimension = zaldaNia.Algorithms.Geometry.YDimension;
internal abstract class SegmentPlacer
{
	private bool enabled;

	internal int FirstSlot;

	public abstract void PlaceNode(Node node, IntBuffer first, IntBuffer second, IntBuffer[] slots, TreeLayoutContext context);

	public abstract void ApplyDimension(Node node, YDimension dim, TreeLayoutContext context);

	public abstract int ComputeOffset();

	public virtual bool Enabled
	{
		get
		{
			return enabled;
		}
		set
		{
			enabled = value;
		}
	}

	/// <summary>
	/// Walks first from index boundY, and while a stored value exceeds boundX it sets that value to
	/// boundX and writes ComputeOffset into slots[FirstSlot]. It stops at the first value not above
	/// boundX. Example: first = [5, 9, 7, 3], boundY 1 and boundX 6 give [5, 6, 6, 3]. The second
	/// loop works the same way on second, starting at boundX and using boundY and SecondSlot.
	/// </summary>
	public virtual void ClipRanges(int boundX, int boundY, IntBuffer first, IntBuffer second, IntBuffer[] slots)
	{
		int index = boundY;
		while (index < first.GetLength())
		{
			if (boundX < first.GetValue(index))
			{
				slots[FirstSlot].SetValue(index, ComputeOffset());
				first.SetValue(index, System.Math.Min(boundX, first.GetValue(index)));
				index++;
				continue;
			}
			break;
		}
		int index2 = boundX;
		while (index2 < second.GetLength())
		{
			if (boundY < second.GetValue(index2))
			{
				slots[SecondSlot].SetValue(index2, ComputeOffset());
				second.SetValue(index2, System.Math.Min(boundY, second.GetValue(index2)));
				index2++;
				continue;
			}
			break;
		}
	}

	/// <summary>
	/// With FirstSlot left at 0, the two loops write to slots[0] and slots[1] by default.
	/// </summary>
	internal int SecondSlot = 1;
}
