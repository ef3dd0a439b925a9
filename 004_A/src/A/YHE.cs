using System;

namespace A {
	/// <summary>
	/// An <see cref="IQE"/> that places label candidates along the segments of an edge path.
	/// </summary>
	public class YHE : IQE {
		/// <summary>
		/// Small offset used to create a segment of non-zero length.
		/// </summary>
		private const double Epsilon = 0.000001;
		/// <summary>
		/// The current mode this instance has been initialized with.
		/// </summary>
		private sbyte mode;
		/// <summary>
		/// Represents the target aspect ratio in the range (0, infinity]
		/// handed over to the algorithm.
		/// </summary>
		private double aspectRatio = 1.0;
		/// <summary>
		/// Targeted distance between the label anchor and the path.
		/// </summary>
		private double targetDistance = 1.0;
		/// <summary>
		/// Scale factor to increase/decrease model resolution
		/// defined internally to the algorithm.
		/// </summary>
		private double resolution = 1.0;
		/// <summary>
		/// Additional distance that will be added to the owner's bounds and to the
		/// segments of every cut edge when calculating occupied space.
		/// </summary>
		private double margin = 9.125;
		/// <summary>
		/// Creates a new instance of this class.
		/// The mode defines which kind of labels this instance deals with.
		/// </summary>
		/// <param name="mode">the kind of labels this instance is supposed to handle.</param>
		public YHE(XME mode) {
			this.mode = (sbyte) mode;
		}

		/// <summary>
		/// Dummy singleton for generating <see cref="YHE.UHE"/> placement information.
		/// </summary>
		private static readonly YHE.UHE F =
			new YHE.UHE(0, 0, new IY(0, 0), (sbyte) 2, 0);

		/// <summary>
		/// Dummy singleton for generating <see cref="YHE.UHE"/> placement information.
		/// </summary>
		private static readonly YHE.UHE V =
			new YHE.UHE(0, 0, new IY(0, 0), 0, 0);

		// **********************
		//  IQE Specific Members
		// **********************

		/// <summary>
		/// Returns exactly the mode that has been passed to the constructor of this instance.
		/// </summary>
		public virtual XME LE
		{
			get {
				return (XME) mode;
			}
		}

		/// <summary>
		/// Sets the target aspect ratio and the targeted distance
		/// handed over to the algorithm.
		/// </summary>
		/// <remarks>The aspect ratio must be in the range (0, infinity].</remarks>
		public virtual void RE(double ratio, double distance) {
			aspectRatio = ratio;
			targetDistance = distance;
		}

		/// <summary>Gets or sets the targeted distance between the label anchor and the
		/// path. The default value is 1.0.</summary>
		public virtual double KE
		{
			get { return targetDistance; }
			set { targetDistance = value; }
		}

		/// <summary>
		/// Gets or sets the target aspect ratio handed over to the algorithm.
		/// </summary>
		public virtual double FE
		{
			get { return aspectRatio; }
			set { aspectRatio = value; }
		}

		/// <summary>
		/// Gets or sets the scale factor to increase/decrease model resolution
		/// defined internally to the algorithm. Default value is 1.0.
		/// </summary>
		public virtual double VE
		{
			get { return resolution; }
			set { resolution = value; }
		}

		/// <summary>
		/// Gets or sets the additional distance that will be added to the owner's bounds and to the
		/// segments of every cut edge when calculating occupied space.
		/// The default value is 9.125.
		/// </summary>
		public virtual double AE
		{
			get { return margin; }
			set { margin = value; }
		}

		/// <summary>Information about placements of the found solutions.</summary>
		/// <returns>
		/// an object from which <see cref="TY"/> that describing placement of
		/// the found labeling can be retrieved in a subsequent
		/// <see cref="YHE.U"/>
		/// invocation. In this case this method may return <see cref="YHE.UHE"/> instance.
		/// </returns>
		public virtual object H
		{
			get {
				if (mode == 1) {
					return (object) F;
				}
				return (object) V;
			}
		}

		public virtual TY U(LY size, NQE layout, FQE source, FQE target, object parameter) {
			YHE.UHE info;
			if (parameter == null) {
				info = (YHE.UHE) H;
			} else {
				info = (YHE.UHE) parameter;
			}

			int index = info.K;
			sbyte direction = info.I;
			double segmentParameter = info.F;
			IY offset = info.V;
			VY path = EJE.RE(layout, source, target, margin);
			// A negative index counts back from the path end, so -1 maps to Q()-2, the index of
			// the last segment when Q() counts points.
			if (index < 0) {
				index = path.Q() - 1 + index;
			}

			CY segment = path.J(index);
			TY box = new TY(new RY(0, 0), size);
			LY boxSize = (LY) box.U;
			// With no segment at that index the label is anchored at the source corner instead of
			// failing.
			if (segment == null) {
				box.ES(source.R + boxSize.S * 0.5, source.K + boxSize.P * 0.5);
				return box;
			}

			RY start = segment.W;
			RY end = segment.BE;
			// A zero-length segment has no direction, so an end point Epsilon away is built along
			// the line between the two end centers; if those centers coincide, +x is used.
			if (segment.PE() == 0) {
				double dx = source.R + source.F * 0.5 + layout.I.S - (target.R + target.F * 0.5 + layout.Z.S);
				double dy = source.K + source.V * 0.5 + layout.I.P - (target.K + target.V * 0.5 + layout.Z.P);
				if (dx == 0 && dy == 0) {
					end = new RY(start.S + Epsilon, start.P);
				} else {
					double length = Math.Sqrt(dx * dx + dy * dy);
					end = new RY(start.S + Epsilon * dx / length, start.P + Epsilon * dy / length);
				}
			}

			// Replays the stored placement: the hull point for the saved parameter, then the saved
			// offset, then translation back to the segment start.
			RY anchor = this.ComputeHullPoint(segmentParameter, start, end, boxSize, direction);
			RY moved = IY.F(anchor, offset);
			moved = RY.V(moved, start);
			// ComputeHullPoint returns the upper left corner, so half the size is added to get the
			// center.
			box.ES(moved.T + boxSize.S * 0.5, moved.R + boxSize.P * 0.5);
			return box;
		}

		public virtual MBE O(UQE label, NQE layout, FQE source, FQE target) {
			// Throws for any mode other than 0 or 1, before any work is done.
			sbyte[] directions = YHE.GetDirections(mode);
			TY box = LVS.S(label.K);
			double width = box.HE;
			double height = box.UE;
			LY size = new LY(width, height);
			MBE candidates = new MBE();
			VY path = EJE.RE(layout, source, target, margin);
			SY cursor = path.T();
			if (cursor.O) {
				// One slot per segment: Q() points give Q()-1 segments.
				double[] relativeLengths = new double[path.Q() - 1];
				double[] offsets = new double[path.Q() - 1];
				double totalLength = this.ComputeLengths(path, relativeLengths, offsets);
				RY point = cursor.NE;
				cursor.G();
				int segmentIndex = 0;
				while (cursor.O) {
					RY previous = point;
					point = cursor.NE;
					double dx = point.T - previous.T;
					double dy = point.R - previous.R;
					double[] parameters = this.GetSegmentParameters(dx, dy, width, height);
					for (int i = 0; i < directions.Length; i++) {
						sbyte direction = directions[i];
						bool centered = direction == 0;
						IY delta = this.IE(dx, dy, width, height, (BDE) direction);
						// The shift starts as a copy of delta scaled by the aspect ratio and then
						// grows by one delta per step.
						IY shift = IY.Q(delta);
						shift.V(aspectRatio);
						int maxSteps = 5;
						int step = 0;
						do {
							step++;
							for (int j = 0; j < parameters.Length; j++) {
								double t = parameters[j];
								RY anchor = this.ComputeHullPoint(t, previous, point, size, direction);
								RY moved = IY.F(anchor, shift);
								moved = RY.V(moved, previous);
								// Position along the whole edge in [0,1]: the share of length
								// before this segment plus t times this segment's share. For
								// segments of 30 and 10, t = 0.5 on the second gives 0.75 + 0.125
								// = 0.875.
								double position = offsets[segmentIndex] / totalLength + t * relativeLengths[segmentIndex];
								int index;
								// Segments in the back half are stored as negative indexes counted
								// from the end, so U still finds them when the path gains or loses
								// bends at the front. With 5 segments, index 4 becomes -1.
								if (segmentIndex > (path.Q() - 2) / 2) {
									index = segmentIndex + 1 - path.Q();
								}
								else {
									index = segmentIndex;
								}

								YHE.UHE info = new YHE.UHE(index, t, shift, direction, position);
								TY candidateBox = new TY(box);
								candidateBox.ES(moved.T + width * 0.5, moved.R + height * 0.5);
								JQE candidate = new JQE(candidateBox, info, label, centered);
								candidates.M(candidate);
							}

							shift.F(delta);
						} while (IY.F(shift, delta).I() < targetDistance && mode != 0 && step < maxSteps);
					}

					cursor.G();
					segmentIndex++;
				}
			}
			else {
				// A path without points yields a single candidate at the source corner, carrying
				// the default placement info.
				box.ES(source.R + width * 0.5, source.K + height * 0.5);
				JQE candidate = new JQE(box, H, label, mode == 0);
				candidates.M(candidate);
			}

			return candidates;
		}

		public virtual object G(TY bounds, NQE layout, FQE source, FQE target) {
			// Rejects bounds that EJE.T flags before any candidates are built.
			if (EJE.T(bounds)) {
				throw new ArgumentException("Invalid label bounds: " + bounds);
			}

			YQE label = new YQE();
			label.K = bounds;
			MBE candidates = this.O(label, layout, source, target);
			if (!candidates.G) {
				// Picks the candidate that best matches the given bounds, and returns its
				// placement info so U can reproduce it.
				DQE best = LVS.S(candidates, bounds.BS);
				if (best != null) {
					return best.TS;
				}
			}

			// Falls back to the default placement info when no candidate is found.
			return H;
		}

		/// <summary>Calculates the delta vector to be applied to the center of a label bounding
		/// box to move from line to hull border.</summary>
		/// <param name="dx">x component of the segment vector.</param>
		/// <param name="dy">y component of the segment vector.</param>
		/// <param name="width">Width of the label.</param>
		/// <param name="height">Height of the label.</param>
		/// <param name="direction">the direction to move the label to.</param>
		/// <returns>The vector describing translation from line to convex border along x and y direction.</returns>
		public virtual IY IE(double dx, double dy, double width, double height, BDE
			direction) {
			if (direction == 0) {
				return new IY(0, 0);
			}

			double absDx = Math.Abs(dx);
			double absDy = Math.Abs(dy);
			// A zero dx with a nonzero dy gives an infinite slope, not NaN. Only 0/0 yields NaN,
			// and that is replaced by 1.
			double slope = dy / dx;
			if (double.IsNaN(slope)) {
				slope = 1;
			}

			// The 0.01 floor keeps ratio and slope terms finite for empty labels.
			width = Math.Max(0.01, width);
			height = Math.Max(0.01, height);
			double ratio = height / width;
			double halfWidth = width * 0.5;
			double halfHeight = height * 0.5;
			// The segment is flatter than the label's diagonal, so the label is pushed vertically;
			// otherwise it is pushed horizontally.
			if (absDy < absDx * ratio) {
				double shift = halfHeight + Math.Abs(halfWidth * slope);
				if (YHE.IsNegativeVertical((sbyte) direction, dx, dy)) {
					return new IY(0, -shift);
				}
				else {
					return new IY(0, shift);
				}
			}
			else {
				double shift = halfWidth + Math.Abs(halfHeight / slope);
				if (YHE.IsNegativeHorizontal((sbyte) direction, dx, dy)) {
					return new IY(-shift, 0);
				}
				else {
					return new IY(shift, 0);
				}
			}
		}

		/// <summary>Converts the model mode into the list of directions to place labels at.
		/// </summary>
		/// <param name="mode">the model mode.</param>
		/// <returns>List of directions.</returns>
		/// <exception cref="ArgumentException">if the mode is unknown.</exception>
		private static sbyte[] GetDirections(sbyte mode) {
			switch (mode) {
				case 0:
					return new sbyte[1];
				case 1:
					return new sbyte[] {3, 4};
				default:
					throw new ArgumentException("Unknown model mode " + mode);
			}
		}

		/// <summary>Calculates the parameterizations along a segment at which to anchor a label.</summary>
		/// <returns>An array with parameterizations in the range [0,1.0]. The last value at 1.0 and
		/// preceding ascending (monotonic). Array contains at least 3 values.</returns>
		private double[] GetSegmentParameters(double dx, double dy, double width, double height) {
			dx = Math.Abs(dx);
			dy = Math.Abs(dy);
			width = Math.Max(0.01, width);
			height = Math.Max(0.01, height);
			int count;
			// The count is taken along the dominant axis, one anchor per label length, with at
			// least two.
			if (dy >= dx * height / width) {
				count = Math.Max(2, MAC.S(Math.Floor(dy / height)));
			}
			else {
				count = Math.Max(2, MAC.S(Math.Floor(dx / width)));
			}

			// Resolution scales the number of gaps: count 3 at resolution 2 gives 3 + 1·2 = 5.
			count = MAC.S(count + (this.resolution - 1) * (count - 1));
			count = Math.Min(count, 20);
			count = Math.Max(3, count);
			// An odd count keeps an anchor at t = 0.5, the segment midpoint.
			if (count % 2 == 0) {
				count++;
			}

			double step = 1.0 / (count - 1);
			double[] parameters = new double[count];
			// Index 0 keeps the default 0.0, so the range runs from 0 to 1.
			for (int i = count - 2; i > 0; i--) {
				parameters[i] = step * i;
			}

			// Set directly so the last value is exactly 1.0 despite rounding in step.
			parameters[count - 1] = 1.0;
			return parameters;
		}

		/// <summary>Calculates the convex hull point at which to put the label to if that label has
		/// the specified direction.</summary>
		/// <param name="t">Parameterization along the segment.</param>
		/// <param name="start">Start point of the segment.</param>
		/// <param name="end">End point of the segment.</param>
		/// <param name="size">Label size.</param>
		/// <param name="direction">Direction of the label relative to the segment.</param>
		/// <returns>The upper left corner of the label bounds.</returns>
		private RY ComputeHullPoint(double t, RY start, RY end, LY size, sbyte direction) {
			double dx = end.T - start.T;
			double dy = end.R - start.R;
			// The floor keeps the aspect comparison meaningful for vertical segments, while slope
			// still uses the signed dx.
			double absDx = Math.Max(0.0000001, Math.Abs(dx));
			double absDy = Math.Abs(dy);
			double slope = dy / dx;
			if (double.IsNaN(slope)) {
				slope = 1;
			}

			double width = Math.Max(0.01, size.HE);
			double height = Math.Max(0.01, size.UE);
			double ratio = height / width;
			// The label is inset by this gap plus half its size from each segment end.
			double gap = 1;
			double halfWidth = width * 0.5;
			double halfHeight = height * 0.5;
			double startX, endX, startY, endY;
			// Flat segments inset along x and follow the line for y; steep segments do the
			// reverse.
			if (absDy < absDx * ratio) {
				if (dx > 0) {
					startX = gap + halfWidth;
				}
				else {
					startX = -(gap + halfWidth);
				}

				endX = dx - startX;
				startY = slope * startX;
				endY = dy - startY;
				if (direction != 0) {
					double shift = halfHeight + Math.Abs(halfWidth * slope);
					if (YHE.IsNegativeVertical(direction, dx, dy)) {
						startY -= shift;
						endY -= shift;
					}
					else {
						startY += shift;
						endY += shift;
					}
				}
			}
			else {
				double inverseSlope = 1 / slope;
				if (dy > 0) {
					startY = gap + halfHeight;
				}
				else {
					startY = -(gap + halfHeight);
				}

				endY = dy - startY;
				startX = startY / slope;
				endX = dx - startX;
				if (direction != 0) {
					double shift = halfWidth + Math.Abs(halfHeight * inverseSlope);
					if (YHE.IsNegativeHorizontal(direction, dx, dy)) {
						startX -= shift;
						endX -= shift;
					}
					else {
						startX += shift;
						endX += shift;
					}
				}
			}

			double spanX = endX - startX;
			double spanY = endY - startY;
			// If the insets cross because the segment is shorter than the label, the span flips
			// sign and the label sits at the midpoint whatever t is.
			if (spanX * dx < 0 || spanY * dy < 0) {
				return new RY((startX + endX) * 0.5 - halfWidth, (startY + endY) * 0.5 - halfHeight);
			}

			return new RY(startX + spanX * t - halfWidth, startY + spanY * t - halfHeight);
		}

		/// <summary>
		/// Directions 1 and 2 are absolute. Directions 3 and 4 are relative to travel direction, so
		/// their side flips with the sign of dx.
		/// </summary>
		private static bool IsNegativeVertical(sbyte direction, double dx, double dy) {
			switch (direction) {
				case 1:
					return false;
				case 2:
					return true;
				case 3:
					return dx > 0;
				case 4:
					return dx < 0;
				default:
					return false;
			}
		}

		/// <summary>
		/// Same rule for horizontal shifts, keyed on the sign of dy.
		/// </summary>
		private static bool IsNegativeHorizontal(sbyte direction, double dx, double dy) {
			switch (direction) {
				case 1:
					return false;
				case 2:
					return true;
				case 3:
					return dy < 0;
				case 4:
					return dy > 0;
				default:
					return false;
			}
		}

		/// <summary>Accumulates length of segments of a chain and returns it.</summary>
		/// <param name="path">Segment information of polyline.</param>
		/// <param name="relativeLengths">Array to store normalized segment lengths.</param>
		/// <param name="offsets">Array to store length of segments before given segment.</param>
		/// <returns>Length of the given polyline.</returns>
		private double ComputeLengths(VY path, double[] relativeLengths, double[] offsets) {
			// Both passes must walk the same points so that offsets and relativeLengths line up
			// with the segment index used in O.
			RY current = null;
			RY previous = null;
			SY cursor = path.T();
			if (!cursor.O) {
				return 0;
			}

			double totalLength = 0;
			current = cursor.NE;
			cursor.G();
			while (cursor.O) {
				previous = current;
				current = cursor.NE;
				double dx = previous.T - current.T;
				double dy = previous.R - current.R;
				totalLength += Math.Sqrt(dx * dx + dy * dy);
				cursor.G();
			}

			cursor = path.T();
			current = cursor.NE;
			cursor.G();
			double offset = 0;
			int index = 0;
			while (cursor.O) {
				previous = current;
				current = cursor.NE;
				double dx = previous.T - current.T;
				double dy = previous.R - current.R;
				double length = Math.Sqrt(dx * dx + dy * dy);
				offsets[index] = offset;
				// A path whose points all coincide has totalLength 0, which makes every entry NaN.
				relativeLengths[index] = length / totalLength;
				offset += length;
				index++;
				cursor.G();
			}

			return totalLength;
		}

		/// <summary>
		/// Internal placement information holder.
		/// </summary>
		public class UHE {
			/// <summary>
			/// Index of edge segment candidate label was placed at.
			/// </summary>
			private int segmentIndex;
			/// <summary>
			/// Parameter of edge section placement is valid for.
			/// The actual placement point is computed from this parameter.
			/// </summary>
			private double parameter;
			/// <summary>Relative position of the label anchor along the whole edge.</summary>
			private double position;
			/// <summary>Vector the label is moved along.</summary>
			private IY offset;
			/// <summary>
			/// Direction of the label relative to the segment.
			/// </summary>
			private sbyte direction;

			public UHE(int segmentIndex, double parameter, IY offset, sbyte direction, double position) {
				this.segmentIndex = segmentIndex;
				this.parameter = parameter;
				// Copies the offset, because O keeps growing its own shift vector after creating
				// each holder.
				this.offset = new IY(offset);
				this.direction = direction;
				this.position = position;
			}

			public virtual int K
			{
				get { return segmentIndex; }
			}

			public virtual double F
			{
				get { return parameter; }
			}

			public virtual IY V
			{
				get { return offset; }
			}

			public virtual sbyte I
			{
				get { return direction; }
			}

			public virtual double Z
			{
				get { return position; }
			}
		}
	}
}
