using System;
using p;

namespace zaldaNia.jalsaTro.Algorithms {

	/// <summary> Calculates a force that pushes a node away from the edges
	/// of the graph that are not incident to it. </summary>
	internal sealed class EdgeRepulsionCalculator : Lny {

		private bool nearbyEdgesOnly;

		/// <summary> Gets or sets whether only edges that cross the area around the
		/// node are considered. </summary>
		public bool NearbyEdgesOnly {
			get {
				return nearbyEdgesOnly;
			}
			set {
				nearbyEdgesOnly = value;
			}
		}

		/// <summary> Gets or sets the preferred distance between a node and an edge. </summary>
		public double Distance {
			get {
				return distance;
			}
			set {
				distance = value;
			}
		}

		private double distance = 50d;

		/// <summary> Calculates the sum of the repulsion forces that the edges
		/// of the graph exert on the node of <paramref name="info"/> and stores it
		/// in <paramref name="result"/>.
		/// </summary>
		public LLW rr(LLB info, LLM context, LLE result) {
			nD node = info.h8();
			Lgg layout = context.d();

			double locationX, locationY, locationZ;
			LLW location = info.h0();
			locationX = location.ex();
			locationY = location.ez();
			locationZ = location.e1();

			// The square for the nearby-edges test extends five preferred distances to each side
			// of the node. With the default distance of 50, that is a 500 x 500 square centered on
			// the node.
			double areaDist = distance * 5;

			Lj.Ae area = new Lj.Ae(locationX - areaDist, locationY - areaDist, 2 * areaDist, 2 * areaDist);

			double d_x = 0, d_y = 0, d_z = 0;

			ng nodes = context.d().@do().gp();
			for (; ((LU)nodes).u; nodes.s()) {
				nD source = nodes.u;
				// Nodes without outgoing edges contribute nothing, and the node's own outgoing
				// edges are skipped so it is not pushed away from itself.
				if (source == node || source.v == null) {
					continue;
				}
				LLW sourceLocation = layout.jB(source).h0();
				double sourceX = sourceLocation.ex();
				double sourceY = sourceLocation.ez();
				double sourceZ = sourceLocation.e1();
				double incX = locationX - sourceX;
				double incY = locationY - sourceY;
				double incZ = locationZ - sourceZ;

				// The distance is clamped to at least 0.001 so that its inverse stays finite when
				// the node sits on the edge's source.
				double sourceDist = Math.Max(Math.Sqrt(incX * incX + incY * incY + incZ * incZ), 0.001);
				double invSourceDist = 1.0d / sourceDist;
				for (LZ edge = source.v; edge != null; edge = edge.K) {
					// Edges that end at the node itself are incident to it and exert no repulsion.
					if (node == edge.w) {
						continue;
					}
					double edgeLength = layout.jc(edge).al();
					double radDist = distance + info.ia();
					// The edge's strength grows with both its length and the preferred distance
					// plus the node's own value from info.ia.
					double weight = Math.Sqrt(radDist * radDist + edgeLength * edgeLength);
					LLW targetLocation = layout.jB(edge.w).h0();
					// The area test uses only x and y, so with NearbyEdgesOnly the z coordinate is
					// ignored when deciding whether an edge is near.
					if (nearbyEdgesOnly && !area.G(sourceX, sourceY, targetLocation.ex(), targetLocation.ez())) {
						continue;
					}

					double edgeX = targetLocation.ex() - sourceX;
					double edgeY = targetLocation.ez() - sourceY;
					double edgeZ = targetLocation.e1() - sourceZ;
					double len = Math.Sqrt(edgeX * edgeX + edgeY * edgeY + edgeZ * edgeZ);
					// Edges of near-zero length have no direction and are skipped, which avoids
					// dividing by len.
					if (len < 0.001) {
						continue;
					}
					double invLen = 1.0d / len;
					// The projection is the signed length of the vector from the source to the
					// node, measured along the edge direction.
					double projection = (incX * edgeX + incY * edgeY + incZ * edgeZ) * invLen;
					double offset = -projection * invLen;
					// The perpendicular part of that vector runs from the edge's line to the node,
					// and the force pushes along it.
					double perpX = incX + offset * edgeX;
					double perpY = incY + offset * edgeY;
					double perpZ = incZ + offset * edgeZ;

					double perpSqr = perpX * perpX + perpY * perpY + perpZ * perpZ;
					// The squared perpendicular distance is clamped so that a node lying on the
					// edge's line does not cause a division by zero in across.
					if (perpSqr < 0.001) {
						perpSqr = 0.001;
					}

					double negProjection = -projection;
					// This is the signed distance along the edge from the node's foot point on the
					// line to the target end.
					double toTarget = negProjection + len;
					double invTargetDist = 1.0d / Math.Sqrt(toTarget * toTarget + perpSqr);
					// The force integrates over the segment between the source and the target.
					// Along is the component parallel to the edge and across is the component
					// perpendicular to it.
					double along = (invTargetDist - invSourceDist) * invLen * weight;
					double across = (toTarget * invTargetDist - negProjection * invSourceDist) * weight / perpSqr;
					d_x += edgeX * along + perpX * across;
					d_y += edgeY * along + perpY * across;
					d_z += edgeZ * along + perpZ * across;
				}
			}
			// The sum overwrites the result rather than adding to it, so any previous contents are
			// lost.
			result.rI(d_x, d_y, d_z);
			return result;
		}
	}

	/// <summary>
	/// Mutable 3D vector. Its operations change it in place, so an instance that is passed on is
	/// shared with the receiver, not copied.
	/// </summary>
	internal sealed class Point3F : LLE {
		private double x;
		private double y;
		private double z;
		public Point3F() {
		}
		public Point3F(double x, double y, double z) {
			ey(x);
			e0(y);
			e2(z);
		}
		/// <summary>Sets this point to (0,0,0).</summary>
		public void Gv() {
			x = y = z = 0;
		}
		/// <summary>
		/// Calculates the Euclidean norm of this point's coordinates.
		/// </summary>
		/// <returns> the length of this point starting at position (0,0,0).</returns>
		public double Gt() {
			return Math.Sqrt(x * x + y * y + z * z);
		}
		/// <summary>
		/// Stores the difference between this point and the specified one in the given result.
		/// </summary>
		/// <param name="p">the other point</param>
		/// <param name="result">the point that receives the difference</param>
		/// <returns>the result</returns>
		public LLE Gc(LLW p, LLE result) {
			result.ey(x - p.ex());
			result.e0(y - p.ez());
			result.e2(z - p.e1());
			return result;
		}

		/// <summary>
		/// Calculates the distance between this point and the specified one.
		/// </summary>
		/// <param name="p">the other point</param>
		/// <returns>the distance between the two points</returns>
		public double jD(LLW p) {
			return Math.Sqrt((x - p.ex()) * (x - p.ex()) +
						(y - p.ez()) * (y - p.ez()) + (z - p.e1()) * (z - p.e1()));
		}

		/// <summary>
		/// Calculates the squared distance between this point and the specified one.
		/// </summary>
		/// <param name="p">the other point</param>
		/// <returns>the squared distance between the two points</returns>
		public double jL(LLW p) {
			return (x - p.ex()) * (x - p.ex()) + (y - p.ez()) * (y - p.ez()) + (z - p.e1()) * (z - p.e1());
		}

		/// <summary>
		/// Adds the given point's coordinates to this point.
		/// </summary>
		/// <param name="p">a vector to add.</param>
		public void jw(LLW p) {
			// A null vector is treated as zero and ignored, unlike GG and jm, which would throw on
			// null.
			if (p == null)
				return;
			x += p.ex();
			y += p.ez();
			z += p.e1();
		}
		/// <summary>
		/// Adds the given vector to this point.
		/// </summary>
		/// <param name="x">a number to add to the <code>x</code> coordinate.</param>
		/// <param name="y">a number to add to the <code>y</code> coordinate.</param>
		/// <param name="z">a number to add to the <code>z</code> coordinate.</param>
		public void rP(double x, double y, double z) {
			this.x += x;
			this.y += y;
			this.z += z;
		}
		/// <summary>
		/// Adds a multiple of the given point to this point.
		/// </summary>
		/// <param name="p">a vector to add a multiple of.</param>
		/// <param name="factor">the factor for <code>p</code>.</param>
		public void GG(LLW p, double factor) {
			x += p.ex() * factor;
			y += p.ez() * factor;
			z += p.e1() * factor;
		}
		/// <summary>
		/// Calculates the dot product of this point to the specified one.
		/// </summary>
		/// <param name="p">the other point.</param>
		/// <returns> the dot product of <code>this</code> times <code>p</code>.
		/// </returns>
		public double jm(LLW p) {
			return x * p.ex() + y * p.ez() + z * p.e1();
		}
		/// <summary>
		/// Multiplies the coordinates of this point to a given factor.
		/// </summary>
		/// <param name="factor">the factor.</param>
		public void jj(double factor) {
			x *= factor;
			y *= factor;
			z *= factor;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public bool eu() {
			return x == 0 && y == 0 && z == 0;
		}
		/// <summary>
		/// Normalizes this point.
		/// </summary>
		public void Gy() {
			jf(1);
		}
		/// <summary>
		/// Scales this point's coordinates so that its length is equal to the
		/// specified one. A point of length 0 stays unchanged.
		/// </summary>
		/// <param name="len">the new length of this point.</param>
		public void jf(double len) {
			double t = Gt();
			if (t == 0)
				return;
			double factor = len / t;
			x *= factor;
			y *= factor;
			z *= factor;
		}

		/// <summary>
		/// Gets x coordinate.
		/// </summary>
		/// <returns>x coordinate. </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double ex() {
			return x;
		}
		/// <summary>
		/// Sets x coordinate.
		/// </summary>
		/// <param name="value">x coordinate to set.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void ey(double value) {
			x = value;
		}
		/// <summary>
		/// Gets y coordinate.
		/// </summary>
		/// <returns>y coordinate. </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double ez() {
			return y;
		}
		/// <summary>
		/// Sets y coordinate.
		/// </summary>
		/// <param name="value">y coordinate to set.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void e0(double value) {
			y = value;
		}

		/// <summary>
		/// Gets z coordinate.
		/// </summary>
		/// <returns>z coordinate. </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public double e1() {
			return z;
		}
		/// <summary>
		/// Sets z coordinate.
		/// </summary>
		/// <param name="value">z coordinate to set.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void e2(double value) {
			z = value;
		}

		/// <summary>
		/// Sets the x, y and z coordinates.
		/// </summary>
		/// <param name="x">the desired x coordinate of this point.</param>
		/// <param name="y">the desired y coordinate of this point.</param>
		/// <param name="z">the desired z coordinate of this point.</param>
		public void rI(double x, double y, double z) {
			ey(x);
			e0(y);
			e2(z);
		}
		/// <summary>
		/// Returns a string representation of this object.
		/// </summary>
		/// <returns> A string representation of this object.
		/// </returns>
		public override string ToString() {
			return "Point3F" + "{x=" + x + ", y=" + y + ", z=" + z + '}';
		}
	}
}
