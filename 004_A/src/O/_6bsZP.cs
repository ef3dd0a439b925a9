/*
 * Lays out evenly spaced positions for a set of edge items and reports the box size they need.
 * Each position is a starting offset plus one spacing step per item. NextX and NextY hand out
 * positions in turn from a cursor that Reset puts back at the first slot. Every setter calls
 * Reset, so the cursor always starts from the current geometry. Subclasses turn an offset pair
 * into a point through GetOffsetX, GetOffsetY and GetLocation.
 */
namespace O
{
	internal abstract partial class LabelBox : Eu
	{
		protected double topOffset;

		protected double leftOffset;

		protected double firstXOffset;

		protected double rightOffset;

		protected double bottomOffset;

		private double nextX;

		private double nextY;

		public abstract AQ GetLocation(double xOffset, double yOffset);

		public abstract double GetOffsetX(double xOffset, double yOffset);

		public abstract double GetOffsetY(double xOffset, double yOffset);

		protected double ySpacing = 10d;

		protected double firstYOffset = 20d;

		protected double xSpacing = 10d;

		public LabelBox()
		{
			// Field initializers run before this body, so Reset already sees the first Y offset of
			// 20 and starts nextY at topOffset + 20 = 20, while nextX starts at 0.
			Reset();
		}

		public virtual double GetLastX()
		{
			int count = GetItemCount();
			if (count < 1)
			{
				return leftOffset;
			}
			// With leftOffset 5, firstXOffset 0 and three items at spacing 10 this gives 5 + 0 + 2
			// * 10 = 25; unlike GetWidth it leaves out rightOffset.
			return leftOffset + firstXOffset + (count - 1) * xSpacing;
		}

		public virtual double GetLastY()
		{
			int count = GetItemCount();
			if (count < 1)
			{
				return topOffset;
			}
			return topOffset + firstYOffset + (count - 1) * ySpacing;
		}

		public virtual double GetWidth()
		{
			int count = GetItemCount();
			if (count < 1)
			{
				return leftOffset;
			}
			return leftOffset + firstXOffset + (count - 1) * xSpacing + rightOffset;
		}

		public virtual double GetHeight()
		{
			int count = GetItemCount();
			if (count < 1)
			{
				return topOffset;
			}
			// With the defaults and three items this is 0 + 20 + 2 * 10 + 0 = 40; with no items
			// only topOffset is returned, so the first offset and bottom padding count only once
			// an item exists.
			return topOffset + firstYOffset + (count - 1) * ySpacing + bottomOffset;
		}

		public virtual void Reset()
		{
			nextX = leftOffset + firstXOffset;
			nextY = topOffset + firstYOffset;
		}

		public virtual double NextX()
		{
			// Returns the current slot and then steps on, so calls after Reset yield leftOffset +
			// firstXOffset, then that plus xSpacing, and so on.
			double result = nextX;
			nextX += xSpacing;
			return result;
		}

		public virtual double NextY()
		{
			double result = nextY;
			nextY += ySpacing;
			return result;
		}

		public virtual void SetFirstXOffset(double value)
		{
			firstXOffset = value;
			Reset();
		}

		public virtual void SetFirstYOffset(double value)
		{
			firstYOffset = value;
			Reset();
		}

		public virtual void SetLeftOffset(double value)
		{
			leftOffset = value;
			Reset();
		}

		public virtual void SetXSpacing(double value)
		{
			// Also overwrites rightOffset with the same value; call SetRightOffset afterwards to
			// give the right side a different padding.
			xSpacing = rightOffset = value;
			Reset();
		}

		public virtual void SetRightOffset(double value)
		{
			rightOffset = value;
			Reset();
		}

		public virtual void SetTopOffset(double value)
		{
			topOffset = value;
			Reset();
		}

		public virtual void SetYSpacing(double value)
		{
			// Also overwrites bottomOffset; call SetBottomOffset afterwards for a different bottom
			// padding.
			ySpacing = bottomOffset = value;
			Reset();
		}

		public virtual void SetBottomOffset(double value)
		{
			bottomOffset = value;
			Reset();
		}

		public virtual void AddEdge(DA edge)
		{
			GetItems().f((object)edge);
		}

		public virtual int GetItemCount()
		{
			// Counts without creating the list, so asking an empty box allocates nothing.
			if (bhd == null)
			{
				return 0;
			}
			return bhd.S;
		}

		public virtual Dj GetItems()
		{
			// Creates the list on first use; AddEdge and RemoveEdge go through here, so they never
			// see a null list.
			if (bhd == null)
			{
				bhd = new Dj();
			}
			return bhd;
		}

		public virtual AQ GetOffsetPoint(double xOffset, double yOffset)
		{
			return new AQ(GetOffsetX(xOffset, yOffset), GetOffsetY(xOffset, yOffset));
		}

		public virtual void RemoveEdge(DA edge)
		{
			GetItems().d(edge);
		}
	}
}
