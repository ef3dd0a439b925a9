/*
 * Presents a tree layout subtree shape in the model frame of a rotatable node placer. The
 * constructor derives a working shape from the original using the inverse matrix, and every query,
 * merge and shift acts on that working shape. Changes reach the original only through
 * UpdateOriginalShape, which MergeWith calls for both shapes and
 * RotatableNodePlacerBase.PlaceSubtree calls at the end. Compass-named helpers map directions to
 * border-line indices 0 North, 1 East, 2 South, 3 West, and use the sign of the direction's sum to
 * choose the operand order or the min/max merge.
 */
using System;

namespace Y.Layout
{
	/// <summary>
	/// Wraps a subtree shape and presents it in the rotated coordinate system
	/// given by a modification matrix.
	/// </summary>
	public partial class RotatedSubtreeShape
	{
		/// <summary>
		/// originalShape is the caller's shape; rotatedShape is the working shape in model
		/// coordinates that all geometry methods read and change.
		/// </summary>
		private TreeLayouter.SubtreeShape originalShape;
		private RotatableNodePlacerBase.Matrix modificationMatrix;
		private TreeLayouter.SubtreeShape rotatedShape;

		protected RotatedSubtreeShape()
		{
		}

		/// <summary>
		/// Both arguments are required; the working shape is created with the inverse matrix, the
		/// same direction TranslatePoint uses from real to model coordinates.
		/// </summary>
		internal RotatedSubtreeShape(RotatableNodePlacerBase.Matrix modificationMatrix, TreeLayouter.SubtreeShape originalShape)
		{
			if (originalShape == null)
			{
				throw new ArgumentNullException("originalShape was null");
			}
			if (modificationMatrix == null)
			{
				throw new ArgumentNullException("modificationMatrix was null");
			}
			this.originalShape = originalShape;
			this.modificationMatrix = modificationMatrix;
			rotatedShape = originalShape.CreateCopy(modificationMatrix.GetInverse());
		}

		internal virtual void AppendTargetPoint(double x, double y)
		{
			rotatedShape.AppendTargetPoint(x, y);
		}

		internal virtual void AddBoundsToShape(double x, double y, double width, double height)
		{
			rotatedShape.AddBoundsToShape(x, y, width, height);
		}

		internal virtual void AddLineSegment(double x1, double y1, double x2, double y2)
		{
			rotatedShape.AddLineSegment(x1, y1, x2, y2);
		}

		internal virtual BorderLine GetBorderLine(int index)
		{
			return rotatedShape.GetBorderLine(index);
		}

		internal virtual double GetConnectorX()
		{
			return rotatedShape.ConnectorX;
		}

		internal virtual double GetConnectorY()
		{
			return rotatedShape.ConnectorY;
		}

		internal virtual double GetMaxY()
		{
			return rotatedShape.MaxY;
		}

		internal virtual double GetCenterX()
		{
			// The midpoint of the working shape's x extent, not of the core or connector.
			return (rotatedShape.MaxX + rotatedShape.MinX) * 0.5;
		}

		internal virtual double GetCenterY()
		{
			return (rotatedShape.MaxY + rotatedShape.MinY) * 0.5;
		}

		internal virtual double GetMaxX()
		{
			return rotatedShape.MaxX;
		}

		internal virtual double GetMinX()
		{
			return rotatedShape.MinX;
		}

		internal virtual double GetMinY()
		{
			return rotatedShape.MinY;
		}

		internal virtual double GetOriginX()
		{
			return rotatedShape.OriginX;
		}

		internal virtual double GetOriginY()
		{
			return rotatedShape.OriginY;
		}

		internal virtual void UpdateConnectorShape()
		{
			rotatedShape.UpdateConnectorShape();
		}

		internal virtual double GetMaxXWithSpacing(double spacing)
		{
			return GetMaxX() + spacing;
		}

		internal virtual double GetMaxYWithSpacing(double spacing)
		{
			return GetMaxY() + spacing;
		}

		internal virtual double GetMinXWithSpacing(double spacing)
		{
			return GetMinX() - spacing;
		}

		internal virtual double GetMinYWithSpacing(double spacing)
		{
			return GetMinY() - spacing;
		}

		/// <summary>
		/// Merges the other working shape into this one, then writes both back, so each original
		/// matches its working shape after the merge.
		/// </summary>
		internal virtual void MergeWith(RotatedSubtreeShape other)
		{
			rotatedShape.MergeWith(other.rotatedShape);
			UpdateOriginalShape();
			other.UpdateOriginalShape();
		}

		internal virtual void ShiftEast(double distance)
		{
			ShiftHorizontally(distance);
		}

		internal virtual void ShiftNorth(double distance)
		{
			// North is negative y, so a north shift negates the distance.
			ShiftVertically(-distance);
		}

		internal virtual void ShiftVertically(double dy)
		{
			Shift(0d, dy);
		}

		internal virtual void ShiftSouth(double distance)
		{
			ShiftVertically(distance);
		}

		internal virtual void ShiftWest(double distance)
		{
			ShiftHorizontally(-distance);
		}

		internal virtual void ShiftHorizontally(double dx)
		{
			Shift(dx, 0d);
		}

		internal virtual void Shift(double dx, double dy)
		{
			rotatedShape.Move(dx, dy);
		}

		internal virtual TreeLayouter.SubtreeShape GetOriginalShape()
		{
			return originalShape;
		}

		internal virtual void UpdateOriginalShape()
		{
			rotatedShape.ApplyTo(originalShape, modificationMatrix);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveSouth(BorderLine borderLine, double spacing)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.South, borderLine, spacing, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveEast(BorderLine borderLine, double spacing)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.East, borderLine, spacing, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveWest(BorderLine borderLine, double spacing)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.West, borderLine, spacing, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveNorth(BorderLine borderLine, double spacing)
		{
			return MoveNorth(borderLine, spacing, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveSouth(BorderLine borderLine)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.South, borderLine, 0d, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveEast(BorderLine borderLine)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.East, borderLine, 0d, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveWest(BorderLine borderLine)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.West, borderLine, 0d, false);
		}

		internal virtual RotatableNodePlacerBase.Vector MoveNorth(BorderLine borderLine)
		{
			return MoveNorth(borderLine, 0d, false);
		}

		/// <summary>
		/// With positiveOnly set, a negative distance yields no movement instead of a move the
		/// other way.
		/// </summary>
		internal virtual RotatableNodePlacerBase.Vector MoveNorth(BorderLine borderLine, double spacing, bool positiveOnly)
		{
			return MoveInDirection(RotatableNodePlacerBase.Vector.North, borderLine, spacing, positiveOnly);
		}

		private RotatableNodePlacerBase.Vector MoveInDirection(RotatableNodePlacerBase.Vector direction, BorderLine borderLine, double spacing, bool positiveOnly)
		{
			RotatableNodePlacerBase.Vector movement = GetMovement(direction, borderLine, spacing, positiveOnly);
			Shift(movement.Get(0), movement.Get(1));
			return movement;
		}

		/// <summary>
		/// The distance to the border line minus spacing becomes a vector along the direction: a
		/// south distance of 50 with spacing 10 gives (0,40). With positiveOnly, anything below
		/// zero returns Zero.
		/// </summary>
		private RotatableNodePlacerBase.Vector GetMovement(RotatableNodePlacerBase.Vector direction, BorderLine borderLine, double spacing, bool positiveOnly)
		{
			double distance = GetDistance(direction, borderLine) - spacing;
			if (positiveOnly && distance < 0d)
			{
				return RotatableNodePlacerBase.Vector.Zero;
			}
			return direction.Multiply(distance);
		}

		/// <summary>
		/// For North and West (negative sum) the given line is measured to this shape's border; for
		/// East and South this shape's border is measured to the given line.
		/// </summary>
		internal virtual double GetDistance(RotatableNodePlacerBase.Vector direction, BorderLine borderLine)
		{
			double distance;
			if (direction.Sum() < 0d)
			{
				distance = borderLine.GetDistanceTo(GetBorderLine(direction));
			}
			else
			{
				distance = GetBorderLine(direction).GetDistanceTo(borderLine);
			}
			return distance;
		}

		internal virtual double GetDistance(int direction, BorderLine borderLine)
		{
			return GetDistance(RotatableNodePlacerBase.Vector.FromDirection(direction), borderLine);
		}

		/// <summary>
		/// North, East and South map to 0, 1 and 2; every other vector, including Zero, maps to
		/// index 3.
		/// </summary>
		internal virtual BorderLine GetBorderLine(RotatableNodePlacerBase.Vector direction)
		{
			if (direction.Equals(RotatableNodePlacerBase.Vector.North))
			{
				return GetBorderLine(0);
			}
			if (direction.Equals(RotatableNodePlacerBase.Vector.East))
			{
				return GetBorderLine(1);
			}
			if (direction.Equals(RotatableNodePlacerBase.Vector.South))
			{
				return GetBorderLine(2);
			}
			return GetBorderLine(3);
		}

		internal virtual BorderLine MergeEastBorder(BorderLine borderLine)
		{
			return MergeBorder(RotatableNodePlacerBase.Vector.East, borderLine);
		}

		internal virtual BorderLine MergeSouthBorder(BorderLine borderLine)
		{
			return MergeBorder(RotatableNodePlacerBase.Vector.South, borderLine);
		}

		internal virtual BorderLine MergeWestBorder(BorderLine borderLine)
		{
			return MergeBorder(RotatableNodePlacerBase.Vector.West, borderLine);
		}

		internal virtual BorderLine MergeNorthBorder(BorderLine borderLine)
		{
			return MergeBorder(RotatableNodePlacerBase.Vector.North, borderLine);
		}

		/// <summary>
		/// Changes and returns the given line, not this shape: North and West take the minimum with
		/// this shape's border, and East and South take the maximum.
		/// </summary>
		private BorderLine MergeBorder(RotatableNodePlacerBase.Vector direction, BorderLine borderLine)
		{
			BorderLine ownBorder = GetBorderLine(direction);
			if (direction.Sum() < 0d)
			{
				borderLine.MergeWithMin(ownBorder);
			}
			else
			{
				borderLine.MergeWithMax(ownBorder);
			}
			return borderLine;
		}

		internal virtual void ExtendEastBorder(BorderLine borderLine)
		{
			ExtendBorder(RotatableNodePlacerBase.Vector.East, borderLine);
		}

		internal virtual void ExtendSouthBorder(BorderLine borderLine)
		{
			ExtendBorder(RotatableNodePlacerBase.Vector.South, borderLine);
		}

		internal virtual void ExtendWestBorder(BorderLine borderLine)
		{
			ExtendBorder(RotatableNodePlacerBase.Vector.West, borderLine);
		}

		internal virtual void ExtendNorthBorder(BorderLine borderLine)
		{
			ExtendBorder(RotatableNodePlacerBase.Vector.North, borderLine);
		}

		/// <summary>
		/// The reverse of MergeBorder: this shape's own border absorbs the given line, with the
		/// minimum for North and West and the maximum for East and South.
		/// </summary>
		private void ExtendBorder(RotatableNodePlacerBase.Vector direction, BorderLine borderLine)
		{
			BorderLine ownBorder = GetBorderLine(direction);
			if (direction.Sum() < 0d)
			{
				ownBorder.MergeWithMin(borderLine);
				return;
			}
			ownBorder.MergeWithMax(borderLine);
		}

		internal virtual void MergeWith(IObjectList shapes)
		{
			// Each shape is merged in iteration order, and each merge writes both originals back.
			IObjectIterator it = ((IObjectCollection)shapes).Iterator();
			while (it.HasNext)
			{
				RotatedSubtreeShape shape = (RotatedSubtreeShape)it.Next();
				MergeWith(shape);
			}
		}

		internal virtual Rectangle2D GetBounds()
		{
			return rotatedShape.Bounds;
		}

		internal virtual void MoveTo(double x, double y)
		{
			// Shifts by the difference to the current origin: an origin of (5,5) moved to (10,0)
			// shifts by (5,-5).
			Shift(x - GetOriginX(), y - GetOriginY());
		}

		internal virtual void ExtendHorizontalBorders(BorderLine borderLine)
		{
			ExtendEastBorder(borderLine);
			ExtendWestBorder(borderLine);
		}

		internal virtual void ExtendVerticalBorders(BorderLine borderLine)
		{
			ExtendSouthBorder(borderLine);
			ExtendNorthBorder(borderLine);
		}

		internal virtual double GetHeight()
		{
			return GetMaxY() - GetMinY();
		}

		internal virtual RotatableNodePlacerBase.Matrix GetModificationMatrix()
		{
			return modificationMatrix;
		}

		internal virtual double GetWidth()
		{
			// Spans the whole working shape, so it can be wider than the core bounds used by some
			// root alignments.
			return GetMaxX() - GetMinX();
		}
	}
}
