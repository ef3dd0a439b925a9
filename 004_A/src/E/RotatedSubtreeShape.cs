/*
 * Keeps two shapes for one subtree: the original, and a second shape obtained by calling m on it
 * with the inverse of the modification matrix, on which all moves, border queries and merges act.
 * Placement code moves the modified shape, measures the gap from one of its border lines to
 * another line along a main direction, and merges borders or whole shapes. ApplyModification
 * passes the original and the forward matrix to the modified shape's o, and MergeWith calls it on
 * both shapes after every merge.
 */
using System;
using Direction = E.RotatableNodePlacerBase.Direction;

namespace E
{
	/// <summary>
	/// Wraps a subtree shape so that it can be moved and merged in the
	/// coordinates given by a modification matrix.
	/// </summary>
	public partial class RotatedSubtreeShape
	{
		/// <summary>
		/// After construction only ApplyModification and GetOriginalShape use this; every other
		/// member works on modifiedShape.
		/// </summary>
		private px.Cz originalShape;
		private RotatableNodePlacerBase.Matrix modificationMatrix;
		private px.Cz modifiedShape;

		/// <summary>
		/// Leaves every field null, so a subclass using it must not rely on the base members.
		/// </summary>
		protected RotatedSubtreeShape()
		{
		}

		internal RotatedSubtreeShape(RotatableNodePlacerBase.Matrix modificationMatrix, px.Cz originalShape)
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
			// Built through the inverse so its coordinates are in model terms, the same frame
			// TranslatePoint produces in the placer base.
			modifiedShape = originalShape.m(modificationMatrix.Inverse());
		}

		internal virtual void AddTargetPoint(double x, double y)
		{
			modifiedShape.Q(x, y);
		}

		internal virtual void AddLineSegment(double x1, double y1, double x2, double y2)
		{
			modifiedShape.P(x1, y1, x2, y2);
		}

		internal virtual void AddRectangle(double x, double y, double width, double height)
		{
			modifiedShape.s(x, y, width, height);
		}

		internal virtual An GetBorderLine(int index)
		{
			return modifiedShape.U(index);
		}

		internal virtual AE GetCoreBounds()
		{
			return modifiedShape.d;
		}

		internal virtual double GetConnectorX()
		{
			return modifiedShape.b;
		}

		internal virtual double GetConnectorY()
		{
			return modifiedShape.n;
		}

		internal virtual double GetMaxY()
		{
			return modifiedShape.c_;
		}

		internal virtual double GetMinX()
		{
			return modifiedShape.w;
		}

		internal virtual double GetOriginX()
		{
			return modifiedShape.L;
		}

		internal virtual double GetOriginY()
		{
			return modifiedShape.t;
		}

		internal virtual void UpdateBounds()
		{
			modifiedShape.y();
		}

		internal virtual double GetMaxXWithDistance(double distance)
		{
			return h() + distance;
		}

		internal virtual double GetMaxYWithDistance(double distance)
		{
			return GetMaxY() + distance;
		}

		internal virtual double GetMinXWithDistance(double distance)
		{
			return GetMinX() - distance;
		}

		internal virtual double GetMinYWithDistance(double distance)
		{
			return c() - distance;
		}

		/// <summary>
		/// Merges the other shape's modified form into this one with y, then calls
		/// ApplyModification on this shape first and on the other second.
		/// </summary>
		internal virtual void MergeWith(RotatedSubtreeShape other)
		{
			modifiedShape.y(other.modifiedShape);
			ApplyModification();
			other.ApplyModification();
		}

		internal virtual void MoveRight(double distance)
		{
			MoveX(distance);
		}

		/// <summary>
		/// Up is negative y, matching North as (0,-1).
		/// </summary>
		internal virtual void MoveUp(double distance)
		{
			MoveY(-distance);
		}

		internal virtual void MoveY(double delta)
		{
			Move(0d, delta);
		}

		internal virtual void MoveDown(double distance)
		{
			MoveY(distance);
		}

		internal virtual void MoveLeft(double distance)
		{
			MoveX(-distance);
		}

		internal virtual void MoveX(double delta)
		{
			Move(delta, 0d);
		}

		internal virtual void Move(double dx, double dy)
		{
			modifiedShape.r(dx, dy);
		}

		internal virtual px.Cz GetOriginalShape()
		{
			return originalShape;
		}

		internal virtual void ApplyModification()
		{
			modifiedShape.o(originalShape, modificationMatrix);
		}

		internal virtual Direction MoveDownUntil(An line, double distance)
		{
			return MoveTowards(Direction.South, line, distance, false);
		}

		internal virtual Direction MoveRightUntil(An line, double distance)
		{
			return MoveTowards(Direction.East, line, distance, false);
		}

		internal virtual Direction MoveLeftUntil(An line, double distance)
		{
			return MoveTowards(Direction.West, line, distance, false);
		}

		internal virtual Direction MoveUpUntil(An line, double distance)
		{
			return MoveUpUntil(line, distance, false);
		}

		internal virtual Direction MoveDownUntil(An line)
		{
			return MoveTowards(Direction.South, line, 0d, false);
		}

		internal virtual Direction MoveRightUntil(An line)
		{
			return MoveTowards(Direction.East, line, 0d, false);
		}

		internal virtual Direction MoveLeftUntil(An line)
		{
			return MoveTowards(Direction.West, line, 0d, false);
		}

		internal virtual Direction MoveUpUntil(An line)
		{
			return MoveUpUntil(line, 0d, false);
		}

		internal virtual Direction MoveUpUntil(An line, double distance, bool onlyTowardsLine)
		{
			return MoveTowards(Direction.North, line, distance, onlyTowardsLine);
		}

		/// <summary>
		/// Returns the offset that was applied, which is Zero when CalculateMovement declines to
		/// move.
		/// </summary>
		private Direction MoveTowards(Direction direction, An line, double distance, bool onlyTowardsLine)
		{
			Direction movement = CalculateMovement(direction, line, distance, onlyTowardsLine);
			Move(movement.Get(0), movement.Get(1));
			return movement;
		}

		/// <summary>
		/// The shape travels the gap minus the wanted distance, so a negative length moves it away
		/// from the line. Example: gap 50, distance 20 toward East gives (30,0); with
		/// onlyTowardsLine, gap 10 and distance 20 give -10 and Zero, no move.
		/// </summary>
		private Direction CalculateMovement(Direction direction, An line, double distance, bool onlyTowardsLine)
		{
			double length = GetDistance(direction, line) - distance;
			if (onlyTowardsLine && length < 0d)
			{
				return Direction.Zero;
			}
			return direction.Scale(length);
		}

		/// <summary>
		/// For North and West, whose sums are negative, the operands of N swap, so the measurement
		/// is always taken from the side facing the movement.
		/// </summary>
		internal virtual double GetDistance(Direction direction, An line)
		{
			double distance;
			if (direction.Sum() < 0d)
			{
				distance = line.N(GetBorderLine(direction));
			}
			else
			{
				distance = GetBorderLine(direction).N(line);
			}
			return distance;
		}

		/// <summary>
		/// Uses Direction.FromIndex, so 0 to 3 mean North, East, South, West and other values
		/// throw.
		/// </summary>
		internal virtual double GetDistance(int direction, An line)
		{
			return GetDistance(Direction.FromIndex(direction), line);
		}

		/// <summary>
		/// The checks against North, East and South pick border indices 0 to 2; anything else, Zero
		/// included, falls to 3.
		/// </summary>
		internal virtual An GetBorderLine(Direction direction)
		{
			if (AFp.SnC.B<object, object>(direction, Direction.North, 855, 840))
			{
				return GetBorderLine(0);
			}
			if (AFp.SnC.B<object, object>(direction, Direction.East, 65, 94))
			{
				return GetBorderLine(1);
			}
			if (AFp.SnC.B<object, object>(direction, Direction.South, 91, 68))
			{
				return GetBorderLine(2);
			}
			return GetBorderLine(3);
		}

		internal virtual An MergeRightBorderInto(An line)
		{
			return MergeBorderInto(Direction.East, line);
		}

		internal virtual An MergeBottomBorderInto(An line)
		{
			return MergeBorderInto(Direction.South, line);
		}

		internal virtual An MergeLeftBorderInto(An line)
		{
			return MergeBorderInto(Direction.West, line);
		}

		internal virtual An MergeTopBorderInto(An line)
		{
			return MergeBorderInto(Direction.North, line);
		}

		/// <summary>
		/// The passed line is the receiver and is returned; North and West use x, East and South
		/// use k.
		/// </summary>
		private An MergeBorderInto(Direction direction, An line)
		{
			An border = GetBorderLine(direction);
			if (direction.Sum() < 0d)
			{
				line.x(border);
			}
			else
			{
				line.k(border);
			}
			return line;
		}

		internal virtual void MergeIntoRightBorder(An line)
		{
			MergeIntoBorder(Direction.East, line);
		}

		internal virtual void MergeIntoBottomBorder(An line)
		{
			MergeIntoBorder(Direction.South, line);
		}

		internal virtual void MergeIntoLeftBorder(An line)
		{
			MergeIntoBorder(Direction.West, line);
		}

		internal virtual void MergeIntoTopBorder(An line)
		{
			MergeIntoBorder(Direction.North, line);
		}

		/// <summary>
		/// Counterpart of MergeBorderInto: here this shape's border is the receiver and the line
		/// the argument.
		/// </summary>
		private void MergeIntoBorder(Direction direction, An line)
		{
			An border = GetBorderLine(direction);
			if (direction.Sum() < 0d)
			{
				border.x(line);
				return;
			}
			border.k(line);
		}

		/// <summary>
		/// Merges in list order; each merge calls ApplyModification on both shapes.
		/// </summary>
		internal virtual void MergeWith(jI shapes)
		{
			jM cursor = ((jE)shapes).M();
			while (cursor.P)
			{
				RotatedSubtreeShape shape = (RotatedSubtreeShape)cursor.g();
				MergeWith(shape);
			}
		}

		/// <summary>
		/// Moves by the offset from the current origin: origin (5,5) and target (20,0) give
		/// Move(15,-5).
		/// </summary>
		internal virtual void MoveTo(double x, double y)
		{
			Move(x - GetOriginX(), y - GetOriginY());
		}

		/// <summary>
		/// Merges the line into the right border, then the left.
		/// </summary>
		internal virtual void MergeIntoLeftAndRightBorders(An line)
		{
			this.MergeIntoRightBorder(line);
			this.MergeIntoLeftBorder(line);
		}

		internal virtual void MergeIntoTopAndBottomBorders(An line)
		{
			this.MergeIntoBottomBorder(line);
			this.MergeIntoTopBorder(line);
		}

		internal virtual double GetHeight()
		{
			return GetMaxY() - c();
		}

		internal virtual RotatableNodePlacerBase.Matrix GetModificationMatrix()
		{
			return modificationMatrix;
		}

		internal virtual double GetWidth()
		{
			return h() - GetMinX();
		}
	}
}
