using zaldaNia.jalsaTro.Algorithms;

namespace A
{

	/// <summary>
	/// Moves the nodes of a graph towards given centers by applying a set of shrink
	/// methods to their positions. Edges are left unchanged.
	/// </summary>
	public class ZOC : YCE
	{
		/// <summary>
		/// Stores the shrink methods.
		/// </summary>
		private DBE shrinkMethods;
		public ZOC()
		{
			shrinkMethods = new IES();
		}
		/// <summary>
		/// Adds a shrink method that moves node positions radially towards the given center.
		/// </summary>
		public virtual void HVE(RY S, double P, double L, double T)
		{
			shrinkMethods.M(new EllipticShrinker(S, P, L, T));
		}
		/// <summary>
		/// Adds a shrink method that moves node positions towards the given center in
		/// <em>x</em>- and <em>y</em>-direction separately.
		/// </summary>
		public virtual void UVE(RY S, double P, double L, double T, double R)
		{
			shrinkMethods.M(new AxisShrinker(S, P, L, T, R));
		}
		/// <summary>
		/// Returns whether the graph can be handled, which is always the case.
		/// </summary>
		public virtual bool RF(FZE S)
		{
			return true;
		}
		/// <summary>
		/// Applies all shrink methods to the node positions of the graph. Node coordinates
		/// are changed directly. Edge coordinates remain unchanged.
		/// </summary>
		public virtual void PF(FZE S)
		{
			QY.ZY position = new QY.ZY();
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				position.S = S.YC(nodes.RE);
				position.P = S.OC(nodes.RE);
				// Methods are applied in the order they were added, each working on the result of
				// the previous one.
				for (int i = 0; i < shrinkMethods.Count; i++)
				{
					VOC method = (VOC)shrinkMethods.NS(i);
					method.V(position);
				}
				// Edges are not touched, so bends may no longer meet moved nodes.
				S.LN(nodes.RE, position.S, position.P);
			}
		}
		/// <summary>
		/// Moves the node positions of a graph radially towards the center (P, L).
		/// </summary>
		public static void PAE(FZE S, double P, double L, double T, double R, double K)
		{
			TAE(S, new EllipticShrinker(new RY(P, L), T, R, K));
		}
		/// <summary>
		/// Moves the node positions of a graph towards the center (P, L) in <em>x</em>- and
		/// <em>y</em>-direction separately.
		/// </summary>
		public static void LAE(FZE S, double P, double L, double T, double R, double K, double F)
		{
			TAE(S, new AxisShrinker(new RY(P, L), T, R, K, F));
		}
		/// <summary>
		/// Applies the given shrink method to the position of every node of the graph.
		/// </summary>
		public static void TAE(FZE S, VOC P)
		{
			QY.ZY position = new QY.ZY();
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				position.S = S.YC(nodes.RE);
				position.P = S.OC(nodes.RE);
				P.V(position);
				S.LN(nodes.RE, position.S, position.P);
			}
		}
		
		private sealed class EllipticShrinker : VOC
		{
			private RY center;
			private double innerRadius, outerRadius, factor, quadratic, outerOffset, yStretch;
			public EllipticShrinker(RY center, double innerRadius, double outerRadius, double factor)
				: this(center, innerRadius, outerRadius, 1.0, factor)
			{
			}
			public EllipticShrinker(RY center, double innerRadius, double outerRadius, double yStretch, double factor)
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.factor = factor;
				this.yStretch = yStretch;
				// Chosen so the inner and outer rules meet: at the outer radius the slope becomes
				// 1; the two radii must differ or this divides by zero.
				this.quadratic = (factor - 1) / (2 * (outerRadius - innerRadius));
				// Distance given to a point at the outer radius; beyond it distances are only
				// shifted, so spacing stays the same outside.
				this.outerOffset = factor * outerRadius - this.quadratic * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void V(QY.ZY position)
			{
				double dx = position.S - center.S;
				// Dividing by yStretch makes the region elliptical; the result is multiplied back
				// below.
				double dy = (position.P - center.P) / yStretch;
				double distance = System.Math.Sqrt(dx * dx + dy * dy);
				
				// A point on the centre has no direction and is left where it is.
				if (distance != 0)
				{
					double newDistance;
					if (distance < innerRadius)
					{
						// Inside the inner radius distances are simply scaled; with factor 0.5 a
						// distance of 4 becomes 2.
						newDistance = distance * factor;
					}
					else
					{
						if (distance < outerRadius)
						{
							newDistance = distance * factor - (distance - innerRadius) * (distance - innerRadius) * quadratic;
						}
						else
						{
							newDistance = outerOffset + distance - outerRadius;
						}
					}
				
					position.S = center.S + dx * newDistance / distance;
					position.P = center.P + yStretch * dy * newDistance / distance;
				}
			}
		}

		private sealed class AxisShrinker : VOC
		{
			private RY center;
			private double yFactor, innerDistance, outerDistance, factor, quadratic, outerOffset;

			public AxisShrinker(RY center, double innerDistance, double outerDistance, double yFactor, double factor)
			{
				this.center = center;
				this.innerDistance = innerDistance;
				this.outerDistance = outerDistance;
				this.yFactor = yFactor;
				this.factor = factor;
				// Same blending as the elliptic form, but applied to each axis on its own.
				this.quadratic = (factor - 1) / (2 * (outerDistance - innerDistance));
				this.outerOffset = factor * outerDistance - this.quadratic * (outerDistance - innerDistance) * (outerDistance - innerDistance);
			}

			public void V(QY.ZY position)
			{
				double dx = position.S - center.S;
				double dy = position.P - center.P;
				double distance = System.Math.Abs(dx);
				// When the x distance is 0 the x coordinate does not change.
				if (distance != 0)
				{
					double newDistance;
					if (distance < innerDistance)
					{
						newDistance = distance * factor;

					}
					else
					{
						if (distance < outerDistance)
						{
							newDistance = distance * factor - (distance - innerDistance) * (distance - innerDistance) * quadratic;
						}
						else
						{
							newDistance = outerOffset + distance - outerDistance;
						}
					}
					position.S = center.S + ((((dx > 0) ? (newDistance) : (-newDistance))));
				}
				// The y distance is weighted by yFactor before the curve, and the result is
				// divided by it again.
				distance = System.Math.Abs(dy) * yFactor;
				if (distance != 0)
				{
					double newDistance;
					if (distance < innerDistance)
					{
						newDistance = distance * factor;
					}
					else
					{
						if (distance < outerDistance)
						{
							newDistance = distance * factor - (distance - innerDistance) * (distance - innerDistance) * quadratic;
						}
						else
						{
							newDistance = outerOffset + distance - outerDistance;
						}
					}
					position.P = center.P + ((((dy > 0) ? (newDistance) : (-newDistance)))) / yFactor;
				}
			}
		}

		/// <summary>
		/// A shrink method changes the given position in place.
		/// </summary>
		public interface VOC
		{
			void V(QY.ZY S);
		}
	}
}
