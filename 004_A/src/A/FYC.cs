/*
 * Keeps a working outline for a subtree in a frame given by a matrix, together with the original
 * outline it came from. Placement code shifts the working shape through TE and its single-axis
 * wrappers, moves it next to a QU border with a wanted gap (MoveBeside via GetShift and ZE), reads
 * its extents, and merges sides with borders in either direction. F(NHC.CHC) maps a direction to
 * one of four side indices, and the sign of direction.S() decides which operand comes first in
 * each gap or merge. Moves reach the original outline only through KE, which BE(FYC) runs for both
 * shapes.
 */
using System;

namespace A
{
	
	
	/// <summary>
	/// Subtree outline kept in a transformed frame. KE writes the working shape back into the
	/// original outline through the matrix, so call it after moving children.
	/// </summary>
	public class FYC
	{
		/// <summary>
		/// Matrix given at construction; KE uses it to map the working shape back, and RE returns
		/// it.
		/// </summary>
		private DUC.MUC modificationMatrix;
		/// <summary>
		/// Outline passed in at construction; KE writes into it and SS returns it.
		/// </summary>
		private NHC.SHC originalShape;
		/// <summary>
		/// Working shape that the moves, reads and merges in this class act on.
		/// </summary>
		private DUC.MUC shape;
		
		protected FYC()
		{
		}
		
		internal FYC(NHC.SHC original, DUC.MUC matrix)
		{
			// Both arguments are checked before any field is set, so a failing call leaves no
			// field assigned.
			if (matrix == null)
			{
				throw new System.ArgumentNullException("modificationMatrix was null");
			}
			if (original == null)
			{
				throw new System.ArgumentNullException("originalShape was null");
			}
			modificationMatrix = matrix;
			originalShape = original;
			// The working shape is a copy of the original taken through the inverse matrix, and the
			// original is kept so later KE calls can write the working shape back into it.
			shape = matrix.IE(original.G());
		}
		
		internal virtual void  T(double x, double y)
		{
			shape.G(x, y);
		}
		
		internal virtual void  R(double x, double y, double width, double height)
		{
			this.shape.SE(x, y, width, height);
		}
		
		internal virtual void  K(double x, double y, double width, double height)
		{
			this.shape.CE(x, y, width, height);
		}
		
		/// <summary>
		/// Side index as used by F(NHC.CHC): 0 for chn, 1 for cho, 2 for L, 3 for any other
		/// direction.
		/// </summary>
		internal virtual QU F(int side)
		{
			return shape.KE(side);
		}
		
		internal virtual JY V()
		{
			return shape.J;
		}
		
		internal virtual double I()
		{
			return shape.H;
		}
		
		internal virtual double Z()
		{
			return shape.U;
		}
		
		internal virtual double Q()
		{
			return shape.RE;
		}
		
		/// <summary>
		/// Midpoint of TE and PE; e.g. TE 10 and PE 30 give 20. D does the same for RE and LE.
		/// </summary>
		internal virtual double M()
		{
			return (shape.TE + shape.PE) * 0.5d;
		}
		
		internal virtual double D()
		{
			return (shape.RE + shape.LE) * 0.5d;
		}
		
		internal virtual double J()
		{
			return shape.TE;
		}
		
		internal virtual double H()
		{
			return shape.PE;
		}
		
		internal virtual double U()
		{
			return shape.LE;
		}
		
		internal virtual double O()
		{
			return shape.VE;
		}
		
		internal virtual double G()
		{
			return shape.AE;
		}
		
		internal virtual void  W()
		{
			shape.O();
		}
		
		
		/// <summary>
		/// J and Q add the offset, while H and U subtract it; e.g. H() 50 with offset 5 gives 45.
		/// </summary>
		internal virtual double J(double offset)
		{
			return J() + offset;
		}
		
		internal virtual double Q(double offset)
		{
			return Q() + offset;
		}
		
		internal virtual double H(double offset)
		{
			return H() - offset;
		}
		
		internal virtual double U(double offset)
		{
			return U() - offset;
		}
		
		internal virtual void  BE(FYC other)
		{
			// The child's working shape is merged into this one, then both write their working
			// shapes back into their originals.
			shape.NE(other.shape);
			KE();
			other.KE();
		}
		
		/// <summary>
		/// Every single-axis move ends in TE: EE and LE shift the first coordinate by +distance and
		/// PE by -distance; CE and NE shift the second coordinate by +distance and SE by -distance.
		/// </summary>
		internal virtual void  EE(double distance)
		{
			LE(distance);
		}
		
		internal virtual void  SE(double distance)
		{
			CE(- distance);
		}
		
		internal virtual void  CE(double distance)
		{
			TE(0.0d, distance);
		}
		
		internal virtual void  NE(double distance)
		{
			CE(distance);
		}
		
		internal virtual void  PE(double distance)
		{
			LE(- distance);
		}
		
		internal virtual void  LE(double distance)
		{
			TE(distance, 0.0d);
		}
		
		internal virtual void  TE(double dx, double dy)
		{
			shape.FE(dx, dy);
		}
		
		internal virtual DUC.MUC RE()
		{
			return modificationMatrix;
		}
		
		internal virtual void  KE()
		{
			shape.ZE(modificationMatrix, originalShape);
		}
		
		
		internal virtual NHC.CHC FE(QU border, double distance)
		{
			return this.MoveBeside(NHC.CHC.L, border, distance, false);
		}
		
		
		internal virtual NHC.CHC VE(QU border, double distance)
		{
			return this.MoveBeside(NHC.CHC.cho, border, distance, false);
		}
		
		
		internal virtual NHC.CHC AE(QU border, double distance)
		{
			return this.MoveBeside(NHC.CHC.T, border, distance, false);
		}
		
		
		internal virtual NHC.CHC IE(QU border, double distance)
		{
			return IE(border, distance, false);
		}
		
		internal virtual NHC.CHC FE(QU border)
		{
			return this.MoveBeside(NHC.CHC.L, border, 0.0d, false);
		}
		
		
		internal virtual NHC.CHC VE(QU border)
		{
			return this.MoveBeside(NHC.CHC.cho, border, 0.0d, false);
		}
		
		
		internal virtual NHC.CHC AE(QU border)
		{
			return this.MoveBeside(NHC.CHC.T, border, 0.0d, false);
		}
		
		
		internal virtual NHC.CHC IE(QU border)
		{
			return IE(border, 0.0d, false);
		}
		
		internal virtual NHC.CHC IE(QU border, double distance, bool avoidNegative)
		{
			return this.MoveBeside(NHC.CHC.chn, border, distance, avoidNegative);
		}
		
		
		
		/// <summary>
		/// Applies the shift component-wise, P(0) to the first coordinate and P(1) to the second,
		/// and returns the same shift so callers can see how far the shape moved.
		/// </summary>
		private NHC.CHC MoveBeside(NHC.CHC direction, QU border, double distance, bool avoidNegative)
		{
			NHC.CHC shift = this.GetShift(direction, border, distance, avoidNegative);
			TE(shift.P(0), shift.P(1));
			return shift;
		}
		
		
		/// <summary>
		/// The gap is the measured distance to the border minus the wanted spacing; e.g. measured
		/// 30 and distance 10 give 20, handed to direction.S. With avoidNegative, a measured 5
		/// gives -5, and NHC.CHC.R is returned instead.
		/// </summary>
		private NHC.CHC GetShift(NHC.CHC direction, QU border, double distance, bool avoidNegative)
		{
			double gap = ZE(direction, border) - distance;
			
			if (avoidNegative)
			{
				if (gap < 0.0d)
				{
					return NHC.CHC.R;
				}
			}
			
			return direction.S(gap);
		}
		
		internal virtual double ZE(NHC.CHC direction, QU border)
		{
            // The own side comes from F(direction); a negative direction.S() puts the border first
            // in QU.IE, otherwise the own side goes first.
            return direction.S() < 0 ? border.IE(F(direction)) : F(direction).IE(border);
		}
		
		internal virtual double ZE(int side, QU border)
		{
			return ZE(NHC.CHC.S(side), border);
		}
		
		
		/// <summary>
		/// Any direction other than chn, L or cho falls through to side 3.
		/// </summary>
		internal virtual QU F(NHC.CHC direction)
		{
			if (direction.Equals(NHC.CHC.chn))
			{
				return F(0);
			}
			if (direction.Equals(NHC.CHC.L))
			{
				return F(2);
			}
			if (direction.Equals(NHC.CHC.cho))
			{
				return F(1);
			}
			return F(3);
		}
		
		
		internal virtual QU QE(QU border)
		{
			return this.MergeIntoBorder(NHC.CHC.cho, border);
		}
		
		
		internal virtual QU ME(QU border)
		{
			return this.MergeIntoBorder(NHC.CHC.L, border);
		}
		
		
		internal virtual QU DE(QU border)
		{
			return this.MergeIntoBorder(NHC.CHC.T, border);
		}
		
		
		internal virtual QU JE(QU border)
		{
			return this.MergeIntoBorder(NHC.CHC.chn, border);
		}
		
		/// <summary>
		/// Changes the passed border, not this shape, and returns that same border: EE when
		/// direction.S() is negative, BE otherwise, each given this shape's side.
		/// </summary>
		private QU MergeIntoBorder(NHC.CHC direction, QU border)
		{
			QU own = F(direction);
            if (direction.S() < 0)
            {
                border.EE(own);
            }
            else
            {
                border.BE(own);
            }
			return border;
		}
		
		
		internal virtual void  HE(QU border)
		{
			this.MergeFromBorder(NHC.CHC.cho, border);
		}
		
		
		internal virtual void  UE(QU border)
		{
			this.MergeFromBorder(NHC.CHC.L, border);
		}
		
		
		internal virtual void  YE(QU border)
		{
			this.MergeFromBorder(NHC.CHC.T, border);
		}
		
		
		internal virtual void  OE(QU border)
		{
			this.MergeFromBorder(NHC.CHC.chn, border);
		}
		
		/// <summary>
		/// Mirror of MergeIntoBorder: the shape's own side from F(direction) takes in the border.
		/// </summary>
		private void  MergeFromBorder(NHC.CHC direction, QU border)
		{
			QU own = F(direction);
            if (direction.S() < 0)
            {
                own.EE(border);
            }
            else
            {
                own.BE(border);
            }
		}
		
		/// <summary>
		/// Items from the cursor are cast to FYC and merged through BE(FYC), which also writes them
		/// back; an item that is not an FYC throws InvalidCastException.
		/// </summary>
		internal virtual void  BE(DBE shapes)
		{
			HG cursor = shapes.HE();
			while (cursor.I)
			{
				BE((FYC) cursor.Z());
			}
		}
		
		
		internal virtual JY GE()
		{
			return shape.D;
		}
		
		/// <summary>
		/// Moves the shape so that O() and G() land on x and y; e.g. O 5 and G 7 with target (10,
		/// 10) shift by (5, 3).
		/// </summary>
		internal virtual void  WE(double x, double y)
		{
			TE(x - O(), y - G());
		}
		
		/// <summary>
		/// XE merges the border into the cho and T sides; BS does the same for the L and chn sides.
		/// </summary>
		internal virtual void  XE(QU border)
		{
            HE(border);
            YE(border);
		}
		
		internal virtual void  BS(QU border)
		{
            UE(border);
            OE(border);
		}
		
		/// <summary>
		/// Extent as RE minus LE; CS gives TE minus PE.
		/// </summary>
		internal virtual double ES()
		{
			return Q() - U();
		}
		
		internal virtual NHC.SHC SS()
		{
			return originalShape;
		}
		
		internal virtual double CS()
		{
			return J() - H();
		}
	}
}
