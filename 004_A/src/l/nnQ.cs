namespace l {
	/// <summary>
	/// Force that pulls a node towards a reference point once it is farther away
	/// than the allowed distance range.
	/// </summary>
	internal class nnQ : nnj {
		// the minimum distance
		private double minimumDistance;

		// the maximum distance
		private double maximumDistance;

		// the reference point the force is directed to
		private nnT referencePoint;

		public nnQ() {
			referencePoint = new nDf();
		}

		/// <summary>
		/// Gets the minimum distance.
		/// </summary>
		/// <returns>the minimum distance</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double a() {
			return minimumDistance;
		}

		/// <summary>
		/// Sets the minimum distance.
		/// </summary>
		/// <param name="value">The new value for the minimum distance.</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void b(double value) {
			minimumDistance = value;
		}

		/// <summary>
		/// Gets the maximum distance.
		/// </summary>
		/// <returns>the maximum distance</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual double b() {
			return maximumDistance;
		}

		/// <summary>
		/// Sets the maximum distance.
		/// </summary>
		/// <param name="value">the maximum distance</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(double value) {
			maximumDistance = value;
		}

		/// <summary>
		/// Gets the reference point.
		/// </summary>
		/// <returns>the reference point</returns>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual nnT c() {
			return referencePoint;
		}

		/// <summary>
		/// Sets the reference point.
		/// </summary>
		/// <param name="point">the reference point</param>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void a(nnT point) {
			referencePoint = point;
		}

		/// <remarks>Leaves the passed result untouched if the minimum distance or the
		/// distance range is not positive or if the node lies within the range.
		/// Otherwise the result points from the node towards the reference point.
		/// </remarks>
		public virtual nnT DD(nna node, nne context, nng result) {
			nnT sourcePos = node.h0();
			double x = referencePoint.ex() - sourcePos.ex();
			double y = referencePoint.ez() - sourcePos.ez();
			// The distance is computed in the x/y plane only; the z axis is ignored.
			double distance = DH.NT.I(x * x + y * y, 58, '\u001E');
			double difference = maximumDistance - minimumDistance;
			// A nonpositive minimum would divide by zero below, and an empty range has no meaning;
			// in both cases the incoming result is returned as it came in.
			if (minimumDistance <= 0d || difference <= 0d || distance < difference) {
				return result;
			}
			// The overshoot beyond the range width is scaled by the minimum distance: distance
			// 150, range 100 and minimum 25 give a factor of 2.
			double q = (distance - difference) / minimumDistance;
			double dirx = x / distance * q;
			double diry = y / distance * q;
			result.ey(dirx);
			result.e0(diry);
			// The force stays in the plane, and the result vector is overwritten, not added to.
			result.e2(0d);
			return result;
		}
	}
}
