/*
 * Moves the nodes of a GIM by distorting them around a center point, either radially or along each
 * axis separately. An instance gathers distortions through VFM and BFM, then MQ runs each node's
 * coordinates through all of them in list order, so later entries act on positions earlier ones
 * already moved; OQ accepts any input. The static TYM, SYM and UYM apply one distortion directly
 * and leave every instance list alone. Both kinds multiply distances by scale inside innerRadius,
 * bend them along a parabola up to outerRadius, and shift them by a constant beyond it.
 */
using zaldaNia.jalsaTro.Algorithms.Util;

using System;
using System.Runtime.CompilerServices;
using System.Runtime.Versioning;
using zaldaNia.jalsaTro.Algorithms;
using zaldaNia.jalsaTro.Algorithms.Util;

namespace A
{
	public class BRO : MEM
	{
		/// <summary>
		/// Rewrites a point in place; MQ calls Z once per node for each stored transform.
		/// </summary>
		public interface ARO
		{
			void Z(VC.PC M);
		}

		/// <summary>
		/// Works on the distance from center with the y-offset divided by aspectRatio, then
		/// multiplies it back, so each point keeps its direction in that scaled space.
		/// </summary>
		private sealed class RadialDistortion : ARO
		{
			private FC center;

			private double innerRadius;

			private double outerRadius;

			private double scale;

			private double curvature;

			private double outerOffset;

			private double aspectRatio;

			public RadialDistortion(FC center, double innerRadius, double outerRadius, double scale)
				: this(center, innerRadius, outerRadius, 1.0, scale)
			{
			}

			public RadialDistortion(FC center, double innerRadius, double outerRadius, double aspectRatio, double scale)
				: base()
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.scale = scale;
				this.aspectRatio = aspectRatio;
				// These two values make the middle band meet the outer band with equal value and
				// slope 1 at outerRadius. Example: inner 10, outer 20, scale 2 gives curvature
				// 0.05 and outerOffset 40 - 0.05*100 = 35.
				curvature = (scale - 1.0) / (2.0 * (outerRadius - innerRadius));
				outerOffset = scale * outerRadius - curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			/// <summary>
			/// With the example values, distance 5 becomes 10, distance 15 becomes 30 - 25*0.05 =
			/// 28.75, and distance 25 becomes 35 + 5 = 40.
			/// </summary>
			public void Z(VC.PC point)
			{
				double dx = point.M - center.M;
				double dy = (point.L - center.L) / aspectRatio;
				double distance = Math.Sqrt(dx * dx + dy * dy);
				// The center has no direction, and dividing by a zero distance below would produce
				// NaN.
				if (distance == 0.0)
				{
					return;
				}
				double newDistance = (distance < innerRadius) ? (distance * scale) : ((distance < outerRadius) ? (distance * scale - (distance - innerRadius) * (distance - innerRadius) * curvature) : (outerOffset + distance - outerRadius));
				point.M = center.M + dx * newDistance / distance;
				point.L = center.L + aspectRatio * dy * newDistance / distance;
			}
		}

		/// <summary>
		/// Maps x and y independently through the same three bands, keeping each sign; only the
		/// y-offset is scaled by aspectRatio.
		/// </summary>
		private sealed class AxisDistortion : ARO
		{
			private FC center;

			private double aspectRatio;

			private double innerRadius;

			private double outerRadius;

			private double scale;

			private double curvature;

			private double outerOffset;

			public AxisDistortion(FC center, double innerRadius, double outerRadius, double aspectRatio, double scale)
				: base()
			{
				this.center = center;
				this.innerRadius = innerRadius;
				this.outerRadius = outerRadius;
				this.aspectRatio = aspectRatio;
				this.scale = scale;
				curvature = (scale - 1.0) / (2.0 * (outerRadius - innerRadius));
				outerOffset = scale * outerRadius - curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
			}

			public void Z(VC.PC point)
			{
				double dx = point.M - center.M;
				double dy = point.L - center.L;
				double distance = Math.Abs(dx);
				// Only the center point itself returns early here; a node directly above or below
				// the center still has its y distorted.
				if (distance == 0.0 && dy == 0.0)
				{
					return;
				}
				double newDistance = (distance < innerRadius) ? (distance * scale) : ((distance < outerRadius) ? (distance * scale - (distance - innerRadius) * (distance - innerRadius) * curvature) : (outerOffset + distance - outerRadius));
				point.M = center.M + ((dx > 0.0) ? newDistance : (-newDistance));
				// The y-offset is multiplied by aspectRatio before banding and divided back
				// afterwards.
				distance = Math.Abs(dy) * aspectRatio;
				newDistance = (distance < innerRadius) ? (distance * scale) : ((distance < outerRadius) ? (distance * scale - (distance - innerRadius) * (distance - innerRadius) * curvature) : (outerOffset + distance - outerRadius));
				point.L = center.L + ((dy > 0.0) ? newDistance : (-newDistance)) / aspectRatio;
			}
		}

		/// <summary>
		/// MQ applies these in index order; only VFM and BFM add to the list.
		/// </summary>
		private XNM transforms;

		public BRO()
			: base()
		{
			transforms = new BML();
		}

		/// <summary>
		/// L is the inner radius, O the outer radius and T the scale; the aspect ratio is fixed at
		/// 1.0.
		/// </summary>
		public virtual void VFM(FC M, double L, double O, double T)
		{
			transforms.I(new RadialDistortion(M, L, O, T));
		}

		/// <summary>
		/// L is the inner radius, O the outer radius, T the aspect ratio and S the scale.
		/// </summary>
		public virtual void BFM(FC M, double L, double O, double T, double S)
		{
			transforms.I(new AxisDistortion(M, L, O, T, S));
		}

		public virtual bool OQ(GIM M)
		{
			return true;
		}

		public virtual void MQ(GIM M)
		{
			// One point is reused for every node, and both of its coordinates are overwritten
			// before any transform runs.
			VC.PC point = new VC.PC();
			for (IMM nodes = M.KL(); nodes.R; nodes.H())
			{
				point.M = M.BO(nodes.JM);
				point.L = M.CO(nodes.JM);
				for (int i = 0; i < transforms.Count; i++)
				{
					ARO transform = (ARO)transforms.EL(i);
					transform.Z(point);
				}
				M.EE(nodes.JM, point.M, point.L);
			}
		}

		/// <summary>
		/// L and O form the center; T, S and U are the inner radius, outer radius and scale.
		/// </summary>
		public static void TYM(GIM M, double L, double O, double T, double S, double U)
		{
			UYM(M, new RadialDistortion(new FC(L, O), T, S, U));
		}

		/// <summary>
		/// L and O form the center, followed by inner radius, outer radius, aspect ratio and scale.
		/// </summary>
		public static void SYM(GIM M, double L, double O, double T, double S, double U, double J)
		{
			UYM(M, new AxisDistortion(new FC(L, O), T, S, U, J));
		}

		public static void UYM(GIM M, ARO L)
		{
			VC.PC point = new VC.PC();
			for (IMM nodes = M.KL(); nodes.R; nodes.H())
			{
				point.M = M.BO(nodes.JM);
				point.L = M.CO(nodes.JM);
				L.Z(point);
				M.EE(nodes.JM, point.M, point.L);
			}
		}
	}
}
