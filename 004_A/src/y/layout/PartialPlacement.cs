/*
 * Keeps a subtree shape in two forms: the caller's shape and a copy mapped into model coordinates
 * with the inverse of a transformation matrix. Every query, move and merge acts on that copy only.
 * Changes reach the caller's shape only when updateOriginalShape copies the values back through
 * the forward matrix, which mergeWith does for both placements involved. Directional moves measure
 * the gap between one of the copy's four border lines and a given line, subtract a spacing, and
 * shift the copy by the result.
 */
using System;
using System.Collections;
using y.@base;
using Direction = y.layout.RecursiveLayouter.Direction;
using GeneralTransformationMatrix = y.layout.RecursiveLayouter.GeneralTransformationMatrix;

namespace y.layout
{
	/// <summary>
	/// Wraps a subtree shape and works on a copy that is transformed into model coordinates.
	/// </summary>
	public partial class PartialPlacement
	{
		/// <summary>
		/// Shape supplied by the caller; it is written only through updateOriginalShape.
		/// </summary>
		private GenericTreeLayouter.SubtreeShape originalShape;
		private GeneralTransformationMatrix matrix;
		/// <summary>
		/// Copy in model coordinates; all reads and edits of this class go here.
		/// </summary>
		private GenericTreeLayouter.SubtreeShape rotatedShape;

		protected PartialPlacement()
		{
		}

		internal PartialPlacement(GeneralTransformationMatrix matrix, GenericTreeLayouter.SubtreeShape originalShape)
		{
			if (originalShape == null)
			{
				throw new ArgumentNullException("originalShape was null");
			}
			if (matrix == null)
			{
				throw new ArgumentNullException("modificationMatrix was null");
			}
			this.originalShape = originalShape;
			this.matrix = matrix;
			// The copy is built with the inverse so that updateOriginalShape, which passes the
			// forward matrix, maps the values back; e.g. with ROTATE_90 the copy is built with
			// ROTATE_270.
			rotatedShape = originalShape.createCopy(matrix.getInverse());
		}

		internal virtual void addTargetPoint(double x, double y)
		{
			rotatedShape.addTargetPoint(x, y);
		}

		internal virtual void addBoundsToShape(double x, double y, double width, double height)
		{
			rotatedShape.addBoundsToShape(x, y, width, height);
		}

		internal virtual void addLineSegment(double x1, double y1, double x2, double y2)
		{
			rotatedShape.addLineSegment(x1, y1, x2, y2);
		}

		internal virtual BorderLine getBorderLine(int index)
		{
			return rotatedShape.getBorderLine(index);
		}

		internal virtual double getConnectorX()
		{
			return rotatedShape.ConnectorX;
		}

		internal virtual double getConnectorY()
		{
			return rotatedShape.ConnectorY;
		}

		internal virtual double getMaxY()
		{
			return rotatedShape.MaxY;
		}

		/// <summary>
		/// Midpoint of the copy's horizontal extent, e.g. MinX 10 and MaxX 50 give 30.
		/// </summary>
		internal virtual double getCenterX()
		{
			return (rotatedShape.MaxX + rotatedShape.MinX) * 0.5;
		}

		internal virtual double getCenterY()
		{
			return (rotatedShape.MaxY + rotatedShape.MinY) * 0.5;
		}

		internal virtual double getMaxX()
		{
			return rotatedShape.MaxX;
		}

		internal virtual double getMinX()
		{
			return rotatedShape.MinX;
		}

		internal virtual double getMinY()
		{
			return rotatedShape.MinY;
		}

		internal virtual double getOriginX()
		{
			return rotatedShape.OriginX;
		}

		internal virtual double getOriginY()
		{
			return rotatedShape.OriginY;
		}

		internal virtual void updateConnectorShape()
		{
			rotatedShape.updateConnectorShape();
		}

		/// <summary>
		/// Edge of the copy pushed outward by distance, e.g. MaxX 40 and distance 5 give 45;
		/// getLeft and getTop subtract instead because their edges face negative coordinates.
		/// </summary>
		internal virtual double getRight(double distance)
		{
			return getMaxX() + distance;
		}

		internal virtual double getBottom(double distance)
		{
			return getMaxY() + distance;
		}

		internal virtual double getLeft(double distance)
		{
			return getMinX() - distance;
		}

		internal virtual double getTop(double distance)
		{
			return getMinY() - distance;
		}

		/// <summary>
		/// The other copy is merged into this copy, then both originals are refreshed so each
		/// caller's shape reflects the current model state.
		/// </summary>
		internal virtual void mergeWith(PartialPlacement other)
		{
			rotatedShape.mergeWith(other.rotatedShape);
			updateOriginalShape();
			other.updateOriginalShape();
		}

		internal virtual void moveRight(double distance)
		{
			moveX(distance);
		}

		/// <summary>
		/// Y grows toward SOUTH (0, 1), so moving up means a negative dy.
		/// </summary>
		internal virtual void moveUp(double distance)
		{
			moveY(-distance);
		}

		internal virtual void moveY(double dy)
		{
			move(0d, dy);
		}

		internal virtual void moveDown(double distance)
		{
			moveY(distance);
		}

		internal virtual void moveLeft(double distance)
		{
			moveX(-distance);
		}

		internal virtual void moveX(double dx)
		{
			move(dx, 0d);
		}

		internal virtual void move(double dx, double dy)
		{
			rotatedShape.move(dx, dy);
		}

		internal virtual GenericTreeLayouter.SubtreeShape getOriginalShape()
		{
			return originalShape;
		}

		/// <summary>
		/// Must follow edits to the copy; without it the original shape keeps the values it had
		/// before those edits.
		/// </summary>
		internal virtual void updateOriginalShape()
		{
			rotatedShape.assignValuesTo(originalShape, matrix);
		}

		internal virtual Direction moveToSouth(BorderLine line, double spacing)
		{
			return moveInDirection(Direction.SOUTH, line, spacing, false);
		}

		internal virtual Direction moveToEast(BorderLine line, double spacing)
		{
			return moveInDirection(Direction.EAST, line, spacing, false);
		}

		internal virtual Direction moveToWest(BorderLine line, double spacing)
		{
			return moveInDirection(Direction.WEST, line, spacing, false);
		}

		internal virtual Direction moveToNorth(BorderLine line, double spacing)
		{
			return moveToNorth(line, spacing, false);
		}

		internal virtual Direction moveToSouth(BorderLine line)
		{
			return moveInDirection(Direction.SOUTH, line, 0d, false);
		}

		internal virtual Direction moveToEast(BorderLine line)
		{
			return moveInDirection(Direction.EAST, line, 0d, false);
		}

		internal virtual Direction moveToWest(BorderLine line)
		{
			return moveInDirection(Direction.WEST, line, 0d, false);
		}

		internal virtual Direction moveToNorth(BorderLine line)
		{
			return moveToNorth(line, 0d, false);
		}

		/// <summary>
		/// With onlyIfPositive a negative gap yields no movement instead of pulling the placement
		/// back; only this north overload exposes the flag.
		/// </summary>
		internal virtual Direction moveToNorth(BorderLine line, double spacing, bool onlyIfPositive)
		{
			return moveInDirection(Direction.NORTH, line, spacing, onlyIfPositive);
		}

		private Direction moveInDirection(Direction direction, BorderLine line, double spacing, bool onlyIfPositive)
		{
			Direction movement = calculateMovement(direction, line, spacing, onlyIfPositive);
			move(movement.get(0), movement.get(1));
			return movement;
		}

		/// <summary>
		/// Distance minus spacing scales the unit direction, e.g. a gap of 30 with spacing 10 gives
		/// (20, 0) toward EAST and (0, -20) toward NORTH; with onlyIfPositive a gap of 5 and
		/// spacing 10 gives ZERO.
		/// </summary>
		private Direction calculateMovement(Direction direction, BorderLine line, double spacing, bool onlyIfPositive)
		{
			double distance = getDistance(direction, line) - spacing;
			if (onlyIfPositive && distance < 0d)
			{
				return Direction.ZERO;
			}
			return direction.scale(distance);
		}

		internal virtual double getDistance(Direction direction, BorderLine line)
		{
			double distance;
			// NORTH and WEST have component sum -1, EAST and SOUTH +1; for the former the given
			// line receives the getMinimalDistance call with the own border as argument, for the
			// latter the roles swap.
			if (direction.sum() < 0d)
			{
				distance = line.getMinimalDistance(getBorderLine(direction));
			}
			else
			{
				distance = getBorderLine(direction).getMinimalDistance(line);
			}
			return distance;
		}

		internal virtual double getDistance(int directionIndex, BorderLine line)
		{
			return getDistance(Direction.fromIndex(directionIndex), line);
		}

		internal virtual BorderLine getBorderLine(Direction direction)
		{
			// Equals compares vector values, so NORTH, EAST and SOUTH map to indices 0, 1 and 2;
			// any other value, including ZERO, falls through to index 3.
			if (Equals(direction, Direction.NORTH))
			{
				return getBorderLine(0);
			}
			if (Equals(direction, Direction.EAST))
			{
				return getBorderLine(1);
			}
			if (Equals(direction, Direction.SOUTH))
			{
				return getBorderLine(2);
			}
			return getBorderLine(3);
		}

		internal virtual BorderLine mergeEastBorderInto(BorderLine line)
		{
			return mergeBorderLineInto(Direction.EAST, line);
		}

		internal virtual BorderLine mergeSouthBorderInto(BorderLine line)
		{
			return mergeBorderLineInto(Direction.SOUTH, line);
		}

		internal virtual BorderLine mergeWestBorderInto(BorderLine line)
		{
			return mergeBorderLineInto(Direction.WEST, line);
		}

		internal virtual BorderLine mergeNorthBorderInto(BorderLine line)
		{
			return mergeBorderLineInto(Direction.NORTH, line);
		}

		/// <summary>
		/// The given line is changed and returned; NORTH and WEST use mergeWithMin, EAST and SOUTH
		/// use mergeWithMax.
		/// </summary>
		private BorderLine mergeBorderLineInto(Direction direction, BorderLine line)
		{
			BorderLine border = getBorderLine(direction);
			if (direction.sum() < 0d)
			{
				line.mergeWithMin(border);
			}
			else
			{
				line.mergeWithMax(border);
			}
			return line;
		}

		internal virtual void mergeIntoEastBorder(BorderLine line)
		{
			mergeIntoBorderLine(Direction.EAST, line);
		}

		internal virtual void mergeIntoSouthBorder(BorderLine line)
		{
			mergeIntoBorderLine(Direction.SOUTH, line);
		}

		internal virtual void mergeIntoWestBorder(BorderLine line)
		{
			mergeIntoBorderLine(Direction.WEST, line);
		}

		internal virtual void mergeIntoNorthBorder(BorderLine line)
		{
			mergeIntoBorderLine(Direction.NORTH, line);
		}

		/// <summary>
		/// Reverse of mergeBorderLineInto: the copy's own border receives the given line, with the
		/// same min or max choice by direction.
		/// </summary>
		private void mergeIntoBorderLine(Direction direction, BorderLine line)
		{
			BorderLine border = getBorderLine(direction);
			if (direction.sum() < 0d)
			{
				border.mergeWithMin(line);
				return;
			}
			border.mergeWithMax(line);
		}

		/// <summary>
		/// Each element must be a PartialPlacement; each merge also refreshes both original shapes.
		/// </summary>
		internal virtual void mergeWith(IList placements)
		{
			foreach (PartialPlacement placement in placements)
			{
				this.mergeWith(placement);
			}
		}

		internal virtual Rectangle2D getBounds()
		{
			return rotatedShape.Bounds;
		}

		/// <summary>
		/// Shifts by the difference to the current origin, e.g. origin (5, 5) and target (20, 0)
		/// give move(15, -5).
		/// </summary>
		internal virtual void moveTo(double x, double y)
		{
			move(x - getOriginX(), y - getOriginY());
		}

		internal virtual void mergeIntoEastWestBorders(BorderLine line)
		{
			this.mergeIntoEastBorder(line);
			this.mergeIntoWestBorder(line);
		}

		internal virtual void mergeIntoNorthSouthBorders(BorderLine line)
		{
			this.mergeIntoSouthBorder(line);
			mergeIntoNorthBorder(line);
		}

		internal virtual double getHeight()
		{
			return getMaxY() - getMinY();
		}

		internal virtual GeneralTransformationMatrix getModificationMatrix()
		{
			return this.matrix;
		}

		internal virtual double getWidth()
		{
			return getMaxX() - getMinX();
		}
	}
}
