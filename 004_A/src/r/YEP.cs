/*
 * Places points on one of four sides of the rectangle held in bounds, given a distance along the
 * side and a distance across it. Tu returns an x offset and Tg a y offset from the rectangle's
 * center, and TM adds them to p + 0.5·P and v + 0.5·T. Side values other than 0 to 3 throw.
 */
using System;
using y.layout;
using y.layout.hierarchic.incremental;
namespace r
{
	internal sealed class YEP : YEs
	{
		protected int side;
		protected bool rotated;
		protected Ej bounds;
		public YEP(Ej bounds, int side, bool rotated)
		{
			this.bounds = bounds;
			this.side = side;
			this.rotated = rotated;
		}
		/// <summary>
		/// Example, unrotated side 0 with P = 40: along = 5 gives -20 + 5 = -15, so TM yields x = p
		/// + 5, counted from the left edge.
		/// </summary>
		public override double Tu(double along, double across)
		{
			double result;
			if (!this.rotated)
			{
				switch (this.side)
				{
				case 0:
					result = (double)this.bounds.P * -0.5 + along;
					return result;
				case 2:
					result = (double)this.bounds.P * 0.5 - along;
					return result;
				case 3:
					result = (double)this.bounds.P * -0.5 - across;
					return result;
				case 1:
					result = (double)this.bounds.P * 0.5 + across;
					return result;
				}
				throw new Exception("Cannot be!");
			}
			// Rotated mode keeps every across term but reverses the direction in which along runs
			// on every side. For example, side 0 now counts from the right edge: P = 40 and along
			// = 5 give 20 - 5 = 15.
			checked
			{
				int current = this.side;
				switch (current)
				{
				case 0:
					result = (double)this.bounds.P * 0.5 - along;
					break;
				case 1:
					result = (double)this.bounds.P * 0.5 + across;
					break;
				case 2:
					result = (double)this.bounds.P * -0.5 + along;
					break;
				case 3:
					result = (double)this.bounds.P * -0.5 - across;
					break;
				default:
					throw new Exception("Cannot be!");
				}
				return result;
			}
		}
		/// <summary>
		/// Unrotated side 0 gives y = v - across in TM and side 2 gives v + T + across, so across
		/// moves away from the rectangle on both. Sides 1 and 3 advance y with along.
		/// </summary>
		public override double Tg(double along, double across)
		{
			double result;
			if (!this.rotated)
			{
				switch (this.side)
				{
				case 0:
					result = (double)this.bounds.T * -0.5 - across;
					return result;
				case 2:
					result = (double)this.bounds.T * 0.5 + across;
					return result;
				case 3:
					result = (double)this.bounds.T * 0.5 - along;
					return result;
				case 1:
					result = (double)this.bounds.T * -0.5 + along;
					return result;
				}
				throw new Exception("Cannot be!");
			}
			checked
			{
				int current = this.side;
				switch (current)
				{
				case 0:
					result = (double)this.bounds.T * -0.5 - across;
					break;
				case 1:
					result = (double)this.bounds.T * 0.5 - along;
					break;
				case 2:
					result = (double)this.bounds.T * 0.5 + across;
					break;
				case 3:
					result = (double)this.bounds.T * -0.5 + along;
					break;
				default:
					throw new Exception("Cannot be!");
				}
				return result;
			}
		}
		/// <summary>
		/// Unlike TS in the base, which returns the bare offsets, this adds the rectangle's center
		/// to them.
		/// </summary>
		public override YN TM(double along, double across)
		{
			return new YN((double)this.bounds.p + 0.5 * (double)this.bounds.P + this.Tu(along, across), (double)this.bounds.v + 0.5 * (double)this.bounds.T + this.Tg(along, across));
		}
	}
}
