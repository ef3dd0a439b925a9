/*
 * Stores node layouts in R, edge layouts in L and label arrays in S, each keyed by object, and DL
 * computes a bounding box over them.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class WGR:VCR
	{
		internal CTL R;
		internal CTL L;
		internal CTL S;
		public WGR()
		{
			R = new OOL();
			L = new OOL();
			S = new OOL();
		}
		public virtual void OU(System.Object R, JGR L)
		{
			this.R.G(R, L);
		}
		public virtual void KU(System.Object R, SGR L)
		{
			this.L.G(R, L);
		}
		public virtual SGR CL(System.Object R)
		{
			return (SGR) L.K(R);
		}
		public virtual JGR KL(System.Object R)
		{
			return (JGR) this.R.K(R);
		}
		public virtual void CU(System.Object R, IGR[] L)
		{
			S.G(R, L);
		}
		public virtual IGR[] GL(System.Object R)
		{
			return (IGR[]) S.K(R);
		}
		public virtual void GU(System.Object R, YGR[] L)
		{
			S.G(R, L);
		}
		public virtual YGR[] FL(System.Object R)
		{
			return (YGR[]) S.K(R);
		}
		/// <summary>
		/// Covers each node box from (x, y) to (x + width, y + height) and each edge point from U;
		/// J and T points and labels are not included.
		/// </summary>
		public virtual QP DL()
		{
			double minX, minY;
			minX = minY = double.MaxValue;
			double maxX, maxY;
			maxX = maxY = double.MinValue;
			QE qE = R.P().YR();
			while ((qE.J))
			{
				JGR nodeLayout = (JGR) qE.T();
				double x = nodeLayout.W;
				double y = nodeLayout.M;
				double width = nodeLayout.I;
				double height = nodeLayout.V;
				minX = System.Math.Min(x, minX);
				minY = System.Math.Min(y, minY);
				maxX = System.Math.Max(x + width, maxX);
				maxY = System.Math.Max(y + height, maxY);
			}
			QE qE2 = L.P().YR();
			while ((qE2.J))
			{
				SGR edgeLayout = (SGR) qE2.T();
				for (int i = 0; i < edgeLayout.U(); i++)
				{
					IP point = edgeLayout.W(i);
					minX = System.Math.Min(point.U, minX);
					minY = System.Math.Min(point.W, minY);
					maxX = System.Math.Max(point.U, maxX);
					maxY = System.Math.Max(point.W, maxY);
				}
			}
			// When nothing was measured, returns (0, 0, -1, -1).
			if (minX == double.MaxValue && minY == double.MaxValue)
			{
				return new QP(0, 0, - 1, - 1);
			}
			// Rounds outward before taking sizes: one node at (10.4, 2.2) of size 5 by 3 gives
			// bounds 10, 2 to 16, 6, so DOL.R receives 10, 2, 6 and 4.
			minX = System.Math.Floor(minX);
			minY = System.Math.Floor(minY);
			maxX = System.Math.Ceiling(maxX);
			maxY = System.Math.Ceiling(maxY);
			return new QP(DOL.R(minX), DOL.R(minY), DOL.R(maxX - minX), DOL.R(maxY - minY));
		}
	}
}
