/*
 * Moves node coordinates through a chain of magnifying distortions. DKT and EKT append a radial or
 * per-axis distortion. TO then passes each node's coordinates through every distortion in
 * insertion order, each one seeing the previous result, and writes the outcome back. UFT, HFT and
 * WFT apply a single distortion directly, with no QYZ instance. Both distortions share one
 * distance profile: multiply by the magnification inside the inner radius, bend quadratically up
 * to the outer radius, and shift by a constant beyond it. Edge bends are not touched.
 */
using System;
using System.Runtime.CompilerServices;

namespace A
{
    public class QYZ : KL
    {
        /// <summary>
        /// Holds VMZ entries, which TO casts back; nothing here removes entries, so a QYZ keeps
        /// every distortion added to it.
        /// </summary>
        private HD distortions;

        public QYZ()
        {
            this.distortions = new GET();
        }

        public virtual void DKT(AB center, double innerRadius, double outerRadius, double magnification)
        {
            this.distortions.F(new RadialDistortion(center, innerRadius, outerRadius, magnification));
        }

        public virtual void EKT(AB center, double innerRadius, double outerRadius, double verticalScale, double magnification)
        {
            this.distortions.F(new AxisDistortion(center, innerRadius, outerRadius, verticalScale, magnification));
        }

        /// <summary>
        /// Accepts every graph, including one with no nodes, for which TO does nothing.
        /// </summary>
        public virtual bool ZO(TWT graph)
        {
            return true;
        }

        public virtual void TO(TWT graph)
        {
            ZM.QM point = new ZM.QM();
            JD nodes = graph.CQ();
            while (nodes.L)
            {
                point.S = graph.DZ(nodes.WT);
                point.T = graph.EZ(nodes.WT);
                // With an empty list, each node is written back unchanged.
                for (int i = 0; i < this.distortions.Count; i++)
                {
                    VMZ distortion = (VMZ)this.distortions.GQ(i);
                    distortion.H(point);
                }
                graph.GG(nodes.WT, point.S, point.T);
                nodes.J();
            }
        }

        /// <summary>
        /// Applies one radial distortion built from scalar centre coordinates, without adding it to
        /// any QYZ list.
        /// </summary>
        public static void UFT(TWT graph, double centerX, double centerY, double innerRadius, double outerRadius, double magnification)
        {
            WFT(graph, new RadialDistortion(new AB(centerX, centerY), innerRadius, outerRadius, magnification));
        }

        /// <summary>
        /// Applies one per-axis distortion built from scalar centre coordinates, without adding it
        /// to any QYZ list.
        /// </summary>
        public static void HFT(TWT graph, double centerX, double centerY, double innerRadius, double outerRadius, double verticalScale, double magnification)
        {
            WFT(graph, new AxisDistortion(new AB(centerX, centerY), innerRadius, outerRadius, verticalScale, magnification));
        }

        /// <summary>
        /// Runs a single distortion over every node, reusing one QM for all of them.
        /// </summary>
        public static void WFT(TWT graph, VMZ distortion)
		{
			ZM.QM point = new ZM.QM();
			JD nodes = graph.CQ();
			while (nodes.L)
			{
				point.S = graph.DZ(nodes.WT);
				point.T = graph.EZ(nodes.WT);
				distortion.H(point);
				graph.GG(nodes.WT, point.S, point.T);
				nodes.J();
			}
		}

        /// <summary>
        /// Moves a point along the line from center, replacing its distance by the profile value.
        /// The vertical offset is divided by aspect before measuring and multiplied back
        /// afterwards, which makes the zones elliptical.
        /// </summary>
        private sealed class RadialDistortion : VMZ
        {
            private AB center;

            private double innerRadius;

            private double outerRadius;

            private double magnification;

            private double curvature;

            private double offset;

            private double aspect;

            /// <summary>
            /// An aspect of 1 makes the zones circles.
            /// </summary>
            public RadialDistortion(AB center, double innerRadius, double outerRadius, double magnification)
                : this(center, innerRadius, outerRadius, 1, magnification)
            {
            }

            public RadialDistortion(AB center, double innerRadius, double outerRadius, double aspect, double magnification)
            {
                this.center = center;
                this.innerRadius = innerRadius;
                this.outerRadius = outerRadius;
                this.magnification = magnification;
                this.aspect = aspect;
                // With this curvature, the middle band meets the inner band at innerRadius and
                // leaves outerRadius with slope 1, matching the outer band. With inner 10, outer
                // 30 and magnification 2, curvature is 0.025; magnification 1 gives 0 and leaves
                // points unchanged. Equal radii make the divisor zero, so the value is not finite.
                this.curvature = (magnification - 1.0) / (2.0 * (outerRadius - innerRadius));
                // offset is the new distance at outerRadius, 50 in the example above, so the outer
                // band continues the middle band without a jump.
                this.offset = magnification * outerRadius - this.curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
            }

            public void H(ZM.QM point)
            {
                double dx = point.S - this.center.S;
                double dy = (point.T - this.center.T) / this.aspect;
                double distance = Math.Sqrt(dx * dx + dy * dy);
				double newDistance;
				// A point exactly at the centre stays where it is, which avoids dividing by a zero
				// distance below.
				if (distance != 0.0)
				{
					if (distance < this.innerRadius)
					{
						newDistance = distance * this.magnification;
					}
					else if (distance < this.outerRadius)
					{
						// In the example, a distance of 20 maps to 40 − 100·0.025 = 37.5, and a
						// distance of 40 in the outer band maps to 50 + 10 = 60.
						newDistance = distance * this.magnification - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
					}
					else
					{
						newDistance = this.offset + distance - this.outerRadius;
					}
					// Scaling both offsets by newDistance/distance keeps the direction from the
					// centre.
					point.S = this.center.S + dx * newDistance / distance;
					point.T = this.center.T + this.aspect * dy * newDistance / distance;
				}
            }
        }

        /// <summary>
        /// Applies the same distance profile to each axis separately and keeps each coordinate on
        /// its side of the centre. The vertical offset is multiplied by verticalScale before the
        /// profile and divided by it afterwards.
        /// </summary>
        private sealed class AxisDistortion : VMZ
        {
            private AB center;

            private double verticalScale;

            private double innerRadius;

            private double outerRadius;

            private double magnification;

            private double curvature;

            private double offset;

            public AxisDistortion(AB center, double innerRadius, double outerRadius, double verticalScale, double magnification)
            {
                this.center = center;
                this.innerRadius = innerRadius;
                this.outerRadius = outerRadius;
                this.verticalScale = verticalScale;
                this.magnification = magnification;
                // Same curvature and offset as the radial case, so the bands join without jumps.
                this.curvature = (magnification - 1.0) / (2.0 * (outerRadius - innerRadius));
                this.offset = magnification * outerRadius - this.curvature * (outerRadius - innerRadius) * (outerRadius - innerRadius);
            }

            public void H(ZM.QM point)
            {
                double dx = point.S - this.center.S;
                double dy = point.T - this.center.T;
                double distance = Math.Abs(dx);
                // Only the centre itself is left unchanged; with dx zero the x offset stays zero.
                if (distance != 0.0 || dy != 0.0)
                {
                    double newDistance;
                    if (distance < this.innerRadius)
                    {
                        newDistance = distance * this.magnification;
                    }
                    else if (distance < this.outerRadius)
                    {
                        newDistance = distance * this.magnification - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
                    }
                    else
                    {
                        newDistance = this.offset + distance - this.outerRadius;
                    }
                    // With inner 10, outer 30 and magnification 2, a dx of 5 moves to 10.
                    point.S = this.center.S + ((dx > 0.0) ? newDistance : (0.0 - newDistance));
                    // With verticalScale 2, a dy of 10 is measured as 20, mapped to 37.5 and
                    // divided back to 18.75; a verticalScale of 0 makes the final step a division
                    // by zero.
                    distance = Math.Abs(dy) * this.verticalScale;
                    if (distance < this.innerRadius)
                    {
                        newDistance = distance * this.magnification;
                    }
                    else if (distance < this.outerRadius)
                    {
                        newDistance = distance * this.magnification - (distance - this.innerRadius) * (distance - this.innerRadius) * this.curvature;
                    }
                    else
                    {
                        newDistance = this.offset + distance - this.outerRadius;
                    }
                    point.T = this.center.T + ((dy > 0.0) ? newDistance : (0.0 - newDistance)) / this.verticalScale;
                }
            }
        }

        /// <summary>
        /// Shared contract for both distortions: H rewrites the given point's S and T in place and
        /// returns nothing.
        /// </summary>
        public interface VMZ
        {
            void H(ZM.QM point);
        }
    }
}
