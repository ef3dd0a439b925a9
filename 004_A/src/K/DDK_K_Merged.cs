namespace K {
	/// <summary>
	/// Static distance helpers for rectangles (NY), boxes (Ax), segments (NC) and points (NH); the
	/// private constructor keeps the class from being instantiated.
	/// </summary>
	internal sealed class NNY {
		private NNY() {
		}
		/// <summary>
		/// The box takes the rectangle shortcut only when (U, Y) is exactly one of (0,-1), (0,1),
		/// (1,0) or (-1,0); these are exact comparisons, so values off by rounding fall through to
		/// the general polygon paths in q and C.
		/// </summary>
		private static bool IsAxisParallel(Ax box) {
			return box.U == 0 && box.Y == -1 || box.U == 0 && box.Y == 1 || box.U == 1 && box.Y == 0 || box.U == -1 && box.Y == 0;
		}
		/// <summary>
		/// Turns an axis-parallel box into an NY by choosing which corner (V, s) is and which of B
		/// and M is the width: the two U == 0 cases use B as width and M as height, and the two Y
		/// == 0 cases swap them. For example, (U,Y) = (0,-1) with V=5, s=10, M=3, B=2 gives x=5,
		/// y=7, width 2, height 3. Any other (U,Y) yields null, so callers test IsAxisParallel
		/// first.
		/// </summary>
		private static NY ToRectangle(Ax box) {
			double x;
			double y;
			double width;
			double height;
			if (box.U == 0 && box.Y == -1) {
				x = box.V;
				y = box.s - box.M;
				height = box.M;
				width = box.B;
			}
			else if (box.U == 0 && box.Y == 1) {
				x = box.V - box.B;
				y = box.s;
				height = box.M;
				width = box.B;
			}
			else if (box.U == 1 && box.Y == 0) {
				x = box.V;
				y = box.s;
				height = box.B;
				width = box.M;
			}
			else if (box.U == -1 && box.Y == 0) {
				x = box.V - box.M;
				y = box.s - box.B;
				height = box.B;
				width = box.M;
			}
			else {
				return null;
			}
			return new NY(x, y, width, height);
		}
		/// <summary>
		/// Distance from a rectangle to a box in three tiers: the cheap rectangle-to-rectangle
		/// case, then 0 when Ax.G reports true with tolerance 0.001, and otherwise the smallest
		/// edge-to-edge distance against the corners returned by Ax.v.
		/// </summary>
		internal static double q(NY rect, Ax box) {
			if (IsAxisParallel(box)) {
				return i(rect, ToRectangle(box));
			}
			else if (Ax.G(box, rect, .001)) {
				return 0d;
			}
			else {
				return DistanceToPolygon(rect, Ax.v(box));
			}
		}
		/// <summary>
		/// Rectangle-to-rectangle distance: 0 when NY.y reports true; otherwise the per-axis gaps
		/// are squared and summed before xe.o, e.g. gaps 3 and 4 pass 25.
		/// </summary>
		internal static double i(NY first, NY second) {
			if (NY.y(first, second)) {
				return 0d;
			}
			double verticalGap = GetAxisGap(first, second, false);
			double horizontalGap = GetAxisGap(first, second, true);
			return xe.o(verticalGap * verticalGap + horizontalGap * horizontalGap, '\u01D8', 384);
		}
		/// <summary>
		/// The far edge on each axis is the origin (H or f) plus the same-named member reached
		/// through the Nk cast, so each interval is [origin, origin + extent].
		/// </summary>
		private static double GetAxisGap(NY first, NY second, bool horizontal) {
			double firstMin;
			double firstMax;
			double secondMin;
			double secondMax;
			if (horizontal) {
				firstMin = first.H;
				firstMax = first.H + ((Nk)first).H;
				secondMin = second.H;
				secondMax = second.H + ((Nk)second).H;
			}
			else {
				firstMin = first.f;
				firstMax = first.f + ((Nk)first).f;
				secondMin = second.f;
				secondMax = second.f + ((Nk)second).f;
			}
			return GetGap(firstMin, firstMax, secondMin, secondMax);
		}
		/// <summary>
		/// Returns a signed gap: negative when the second interval lies wholly before the first,
		/// positive when it lies wholly after, 0 when they overlap or touch. First [0,10] with
		/// second [12,15] gives 2; second [-5,-2] gives -2. The sign is harmless because i squares
		/// it.
		/// </summary>
		private static double GetGap(double firstMin, double firstMax, double secondMin, double secondMax) {
			if (secondMax < firstMin)
				return secondMax - firstMin;
			else if (firstMax < secondMin)
				return secondMin - firstMax;
			else
				return 0d;
		}
		/// <summary>
		/// Segments that NC.O reports as crossing are 0 apart; otherwise the closest pair of two
		/// non-crossing segments always involves an endpoint, so the four endpoint-to-segment
		/// distances are enough.
		/// </summary>
		private static double SegmentDistance(NC first, NC second) {
			if (NC.O(first, second) != null) {
				return 0d;
			}
			double result = v(first, second.a);
			// The running result is folded with each candidate through Nv.Ub.H; the last candidate
			// goes through System.Math.Min.
			result = Nv.Ub.H(result, v(first, second.S), 357, '\u0144');
			result = Nv.Ub.H(result, v(second, first.a), 871, '\u0346');
			result = System.Math.Min(result, v(second, first.S));
			return result;
		}
		/// <summary>
		/// Builds the rectangle's four sides from its corner r and its Nk extents (f added to bf, H
		/// added to be), then compares every polygon edge with every side. An empty polygon leaves
		/// the result at double.MaxValue.
		/// </summary>
		private static double DistanceToPolygon(NY rect, NH[] polygon) {
			NH topLeft = rect.r;
			NH bottomLeft = new NH(topLeft.be, topLeft.bf + ((Nk)rect).f);
			NH bottomRight = new NH(bottomLeft.be + ((Nk)rect).H, bottomLeft.bf);
			NH topRight = new NH(bottomRight.be, topLeft.bf);
			NC[] sides = new NC[] {new NC(topLeft, bottomLeft), new NC(topRight, bottomRight), new NC(topLeft, topRight), new NC(bottomLeft, bottomRight)};
			double result = double.MaxValue;
			for (int index = 0; index < polygon.Length; index++) {
				// The modulo wraps the last corner back to the first so the polygon is closed.
				NC edge = new NC(polygon[index], polygon[(index + 1) % polygon.Length]);
				for (int side = 0; side < sides.Length; side++) {
					result = Nv.Ub.H(result, SegmentDistance(edge, sides[side]), 987, '\u03FA');
				}
			}
			return result;
		}
		/// <summary>
		/// Box-to-point distance, with the same three tiers as q: the rectangle shortcut, 0 when
		/// Ax.P reports true with tolerance 0.001, else the minimum distance from the point to each
		/// closed edge of the corners from Ax.v.
		/// </summary>
		internal static double C(Ax box, NH point) {
			if (IsAxisParallel(box)) {
				return RectanglePointDistance(ToRectangle(box), point);
			}
			else if (Ax.P(box, point, .001)) {
				return 0d;
			}
			else {
				NH[] corners = Ax.v(box);
				double result = double.MaxValue;
				for (int index = 0; index < corners.Length; index++) {
					NC edge = new NC(corners[index], corners[(index + 1) % corners.Length]);
					result = Nv.Ub.H(result, v(edge, point), 272, '\u0131');
				}
				return result;
			}
		}
		/// <summary>
		/// 0 when rect.NA reports true for the point; otherwise the smallest distance to the four
		/// sides, built from corner r and the Nk extents as in DistanceToPolygon.
		/// </summary>
		private static double RectanglePointDistance(NY rect, NH point) {
			if (rect.NA(point)) {
				return 0d;
			}
			NH topLeft = rect.r;
			NH bottomLeft = new NH(topLeft.be, topLeft.bf + ((Nk)rect).f);
			NH bottomRight = new NH(bottomLeft.be + ((Nk)rect).H, bottomLeft.bf);
			NH topRight = new NH(bottomRight.be, topLeft.bf);
			double result = double.MaxValue;
			NC left = new NC(topLeft, bottomLeft);
			result = Nv.Ub.H(result, v(left, point), 1015, '\u03D6');
			NC right = new NC(topRight, bottomRight);
			result = Nv.Ub.H(result, v(right, point), 931, '\u0382');
			NC top = new NC(topLeft, topRight);
			result = Nv.Ub.H(result, v(top, point), 928, '\u0381');
			NC bottom = new NC(bottomLeft, bottomRight);
			result = System.Math.Min(result, v(bottom, point));
			return result;
		}
		/// <summary>
		/// Point-to-segment distance. After moving the segment start to the origin, end is the
		/// direction d and point is p. If p·d &lt;= 0 the point lies behind the start and the
		/// distance is |p|. Otherwise p becomes d − p (the vector towards the end); if that dot
		/// with d is &lt;= 0 the point lies past the end, else the squared projection dot²/|d|² is
		/// subtracted. Segment (0,0)-(4,0), point (2,3): dot 8, p=(2,-3), dot 8, projection
		/// 64/16=4, so 4+9−4 = 9 goes to xe.o.
		/// </summary>
		internal static double v(NC segment, NH point) {
			double startX = segment.a.be;
			double endX = segment.S.be;
			double startY = segment.a.bf;
			double endY = segment.S.bf;
			double pointX = point.a_;
			double pointY = point.r;
			endX -= startX;
			endY -= startY;
			pointX -= startX;
			pointY -= startY;
			double projectedSquare = 0d;
			double dot = pointX * endX + pointY * endY;
			// A zero-length segment gives dot 0 here, so the division below is never reached with
			// |d|² = 0.
			if (dot > 0) {
				pointX = endX - pointX;
				pointY = endY - pointY;
				dot = pointX * endX + pointY * endY;
				if (dot <= 0) {
					projectedSquare = 0d;
				}
				else {
					projectedSquare = dot * dot / (endX * endX + endY * endY);
				}
			}
			double distanceSquare = pointX * pointX + pointY * pointY - projectedSquare;
			// Rounding can make the subtraction slightly negative for points on the segment; those
			// are clamped to 0.
			if (distanceSquare < 0) {
				return 0d;
			}
			return xe.o(distanceSquare, '\u026A', 562);
		}
		/// <summary>
		/// Runs Regex.Replace on the three arguments after casting each to string, so a non-string
		/// argument throws InvalidCastException and a null one makes Regex.Replace throw; seed and
		/// marker play no part in the result.
		/// </summary>
		internal static string t<T0, T1, T2>(T0 input, T1 pattern, T2 replacement, int seed, char marker) where T0:class where T1:class where T2:class {
			System.ICloneable result = System.Text.RegularExpressions.Regex.Replace((string)((System.Object)input), (string)((System.Object)pattern), (string)((System.Object)replacement));
			return result as string;
		}
	}
	/// <summary>
	/// Base for features added to a layouter (NgJ). AF runs the duplicate check a and then the
	/// extension hook v, and subclasses can call P to require another feature.
	/// </summary>
	internal abstract class NNb : Ngz {
		protected NNb() {
		}
		public virtual void AF(NgJ layouter) {
			a(layouter);
			v(layouter);
		}
		protected virtual void v(NgJ layouter) {
		}
		/// <summary>
		/// Throws if any feature already listed by layouter.ad() gives, through Af.wQ.P, a value
		/// equal to this instance's runtime type.
		/// </summary>
		protected virtual void a(NgJ layouter) {
			Ad features = layouter.ad();
			for (int index = 0; index < features.A; index++) {
				Ngz feature = (Ngz)features.F(index);
				if (Af.wQ.P<System.Object>(feature, 593, 592) == GetType()) {
					throw new System.InvalidOperationException(Lb.V<string, string>("This feature has already been added: ", MW.DD.C<System.Type>(YN.OTO.j<System.Object>(this, '\u033A', '\u0325'), 204, 147), 414, 491));
				}
			}
		}
		/// <summary>
		/// Returns as soon as one listed feature matches required, and otherwise throws naming both
		/// the required type and this feature's type.
		/// </summary>
		protected virtual void P(NgJ layouter, System.Type required) {
			Ad features = layouter.ad();
			for (int index = 0; index < features.A; index++) {
				Ngz feature = (Ngz)features.F(index);
				if (Af.wQ.P<System.Object>(feature, 315, 314) == required) {
					return;
				}
			}
			throw new System.InvalidOperationException("The feature " + MW.DD.C<System.Type>(required, 284, 323) + " must be added to the layouter before adding " + GetType().FullName);
		}
	}
	/// <summary>
	/// Collects changes from callers under one lock, the pendingUpdates list, which guards every
	/// pending collection, and later applies them to a graph in HV and Hc.
	/// </summary>
	internal abstract class NNJ : NNf {
		public abstract Ngv.OGT Iy(Ngv graph, System.Object item);
		public abstract Ngv.OaZ Io(Ngv graph, System.Object item);
		private readonly Ad pendingUpdates;
		public virtual void HQ(NNk update) {
			lock (pendingUpdates) {
				pendingUpdates.Add(update);
			}
		}
		/// <summary>
		/// Runs every queued NNk by calling pR while holding the lock, and returns early, skipping
		/// context.P().U(), when nothing is queued. A failing update is rethrown as a new
		/// System.Exception, and context.P().U() runs only after the lock is released.
		/// </summary>
		public virtual void HV(NgC context) {
			AP cursor;
			lock (pendingUpdates) {
				if (pendingUpdates.U) {
					return;
				}
				cursor = ((AC)pendingUpdates).I();
				while (cursor.X) {
					try {
						NNk update = (NNk)cursor.x();
						cursor.y();
						update.pR();
					}
					catch (System.Exception exception) {
						throw new System.Exception(Qs.vm.N<System.Exception>(exception, 386, '\u019C'));
					}
				}
			}
			context.P().U();
		}
		protected NgJ A;
		private At pendingEdgeValues;
		private At pendingNodeValues;
		private At pendingSecondNodeValues;
		private At pendingThirdNodeValues;
		private At pendingFourthNodeValues;
		private At pendingFifthNodeValues;
		private At pendingSixthNodeValues;
		private Ad pendingNodes;
		private At pendingNodeGeometries;
		private At pendingNodePairs;
		public NNJ() {
			pendingUpdates = new Av();
			pendingEdgeValues = new Ug();
			pendingNodeValues = new Ug();
			pendingSecondNodeValues = new Ug();
			pendingThirdNodeValues = new Ug();
			pendingFourthNodeValues = new Ug();
			pendingFifthNodeValues = new Ug();
			pendingSixthNodeValues = new Ug();
			pendingNodes = new Av();
			pendingNodeGeometries = new Ug();
			pendingNodePairs = new Ug();
		}
		/// <summary>
		/// Each setter checks for null and stores the value keyed by the edge or node inside the
		/// shared lock, so calls from several threads do not interleave with Hc.
		/// </summary>
		public virtual void II(Nz edge, double value) {
			lock (pendingUpdates) {
				if (edge == null) {
					throw new System.ArgumentNullException("Edge must not be null");
				}
				pendingEdgeValues.J(edge, value);
			}
		}
		public virtual void Ip(AW node, double value) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingNodeValues.J(node, value);
			}
		}
		public virtual void IW(AW node, double value) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingSecondNodeValues.J(node, value);
			}
		}
		public virtual void IB(AW node, double value) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingThirdNodeValues.J(node, value);
			}
		}
		public virtual void IL(AW node, double value) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingFourthNodeValues.J(node, value);
			}
		}
		public virtual void IE(AW node, double value) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingFifthNodeValues.J(node, value);
			}
		}
		public virtual void IA(AW node, double value) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingSixthNodeValues.J(node, value);
			}
		}
		public virtual void Hu(AW node) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingNodes.Add(node);
			}
		}
		public virtual void IH(AW node, Ngb geometry) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingNodeGeometries.J(node, geometry);
			}
		}
		public virtual void sT(AW node, double first, double second) {
			lock (pendingUpdates) {
				if (node == null) {
					throw new System.ArgumentNullException("Node must not be null");
				}
				pendingNodePairs.J(node, new Af.wQ(first, second));
			}
		}
		public virtual bool pk() {
			bool result;
			lock (pendingUpdates) {
				result = pendingUpdates.A > 0;
			}
			return result;
		}
		/// <summary>
		/// Reports whether any per-item store still holds entries; the pairs store is tested
		/// through Q, the others through ss() or A.
		/// </summary>
		public virtual bool ps() {
			bool result;
			lock (pendingUpdates) {
				result = (!pendingNodePairs.Q || pendingEdgeValues.ss() > 0 || pendingNodeValues.ss() > 0 || pendingSecondNodeValues.ss() > 0 || pendingThirdNodeValues.ss() > 0 || pendingFourthNodeValues.ss() > 0 || pendingFifthNodeValues.ss() > 0 || pendingSixthNodeValues.ss() > 0 || pendingNodes.A > 0 || pendingNodeGeometries.ss() > 0);
			}
			return result;
		}
		/// <summary>
		/// Applies each store to the data that Io or Iy return for the graph from context.P(), then
		/// clears that store with sR. Keys whose data is null are dropped. The order matters: the
		/// pairs store writes g after the third store and f before the fourth store, so for one
		/// node a pair overrides the third value and the fourth value overrides the pair's second
		/// number.
		/// </summary>
		public virtual void Hc(NgC context) {
			lock (pendingUpdates) {
				Ngv graph = context.P();
				if (!pendingNodeValues.Q) {
					AP cursor = ((AC)pendingNodeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.e(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingNodeValues.sR();
				}
				if (!pendingSecondNodeValues.Q) {
					AP cursor = ((AC)pendingSecondNodeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.d(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingSecondNodeValues.sR();
				}
				if (!pendingThirdNodeValues.Q) {
					AP cursor = ((AC)pendingThirdNodeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.g(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingThirdNodeValues.sR();
				}
				if (!pendingNodePairs.Q) {
					AP cursor = ((AC)pendingNodePairs.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							Af.wQ pair = (Af.wQ)entry.i;
							data.g(pair.i);
							data.f(pair.eg);
						}
					}
					pendingNodePairs.sR();
				}
				if (!pendingFourthNodeValues.Q) {
					AP cursor = ((AC)pendingFourthNodeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.f(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingFourthNodeValues.sR();
				}
				if (!pendingFifthNodeValues.Q) {
					AP cursor = ((AC)pendingFifthNodeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.b(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingFifthNodeValues.sR();
				}
				if (!pendingSixthNodeValues.Q) {
					AP cursor = ((AC)pendingSixthNodeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.a(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingSixthNodeValues.sR();
				}
				if (!pendingNodeGeometries.Q) {
					AP cursor = ((AC)pendingNodeGeometries.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Ngv.OaZ data = Io(graph, (AW)entry.E);
						if (data != null) {
							data.c((Ngb)entry.i);
						}
					}
					pendingNodeGeometries.sR();
				}
				if (!pendingEdgeValues.Q) {
					AP cursor = ((AC)pendingEdgeValues.sW()).I();
					while (cursor.X) {
						vs entry = (vs)cursor.x();
						Nz edge = (Nz)entry.E;
						Ngv.OGT data = Iy(graph, edge);
						if (data != null) {
							data.a(AM.O((System.IConvertible)(System.Object)(System.Nullable<double>)entry.i));
						}
					}
					pendingEdgeValues.sR();
				}
				// Queued nodes are handled last, calling U on each node's data before the list is
				// cleared.
				if (!pendingNodes.U) {
					AP cursor = ((AC)pendingNodes).I();
					while (cursor.X) {
						AW node = (AW)cursor.x();
						Ngv.OaZ data = Io(graph, node);
						if (data != null) {
							data.U();
						}
					}
					pendingNodes.Clear();
				}
			}
		}
	}
	/// <summary>
	/// Holds a list X and two settable references; yN refills X in place rather than replacing it,
	/// so the list object created in the constructor stays the same.
	/// </summary>
	internal abstract class NNz : NNe {
		protected Ad X;
		protected NNo j;
		protected NNt bxs;
		public abstract void HF(NgC context);
		[System.Runtime.CompilerServices.SpecialName]
		public virtual Ad e() {
			return UM.t(X);
		}
		public virtual void yN(Ad items) {
			X.Clear();
			X.k((AC)items);
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual NNo c() {
			return j;
		}
		public virtual void yg(NNo value) {
			j = value;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public virtual NNt d() {
			return bxs;
		}
		public virtual void ys(NNt value) {
			bxs = value;
		}
		public virtual void pI() {
		}
		public NNz() {
			X = new Av();
		}
	}
	/// <summary>
	/// Stretches a geometry result towards a target ratio of width to height, 0.2 by default.
	/// </summary>
	internal sealed class NAg : NNA {
		private double aspectRatio;
		internal NAg(double ratio) {
			aspectRatio = ratio;
		}
		internal NAg() : this(.2) {
		}
		/// <summary>
		/// Returns result untouched when the factor makes NLx.c true, is infinite, or is below
		/// 1e-7; otherwise geometry.Ik fills result and sJ gets the deltas that multiply ex by the
		/// factor and divide ez by it. With factor 2, ex 10 and ez 10, the deltas are 10 and -5.
		/// </summary>
		public Ngb ss(Ngf source, NgC context, Ngk result) {
			Ngb geometry = source.h0();
			double factor = a(context);
			if (NLx.c(factor, 'b', 106)) {
				return result;
			}
			else if (H(factor, '\u0186', 443)) {
				return result;
			}
			else if (factor < 1e-07) {
				return result;
			}
			else {
				geometry.Ik(context.d().dj(), result);
				result.sJ(result.ex() * factor - result.ex(), result.ez() / factor - result.ez(), 0d);
				return result;
			}
		}
		[System.Runtime.CompilerServices.SpecialName]
		public double a() {
			return aspectRatio;
		}
		[System.Runtime.CompilerServices.SpecialName]
		public void a(double value) {
			aspectRatio = value;
		}
		/// <summary>
		/// Target ratio over the current width/height ratio from context.d(); for example 0.2 with
		/// width 400 and height 200 passes 0.2/2 = 0.1 to xe.o.
		/// </summary>
		internal double a(NgC context) {
			double width = context.d().dg();
			double height = context.d().dh();
			double currentRatio = width / height;
			return xe.o(aspectRatio / currentRatio, '\u035A', 770);
		}
		/// <summary>
		/// Only the infinity test decides the result; marker and seed are not read.
		/// </summary>
		internal static bool H(double value, char marker, short seed) {
			return System.Double.IsInfinity(value);
		}
	}
	/// <summary>
	/// A feature that, after the base checks, sets layouter.s to false and registers an OnY through
	/// layouter.b.
	/// </summary>
	internal sealed class NAA : NNb {
		public override void AF(NgJ layouter) {
			base.AF(layouter);
			layouter.s = false;
			layouter.b((NgP)new NAA.OnY());
		}
		public NAA() {
		}
		internal sealed class OnY : NgP {
			internal static byte[] B;
			/// <summary>
			/// Does nothing unless Wo.KJ accepts the structure. Otherwise each node with KK true
			/// and a non-empty h list gets data.a(true), and each node whose G differs from
			/// grouping.x gets the graph data of that G node. The finally block calls grouping.n()
			/// even if the loop throws.
			/// </summary>
			public void Rs(NgC context, Ngv graph) {
				Ao structure = graph.@do();
				if (!Wo.KJ(structure)) {
					return;
				}
				Wo grouping = new Wo(structure);
				try {
					for (AU cursor = structure.wO(); cursor.U; cursor.u()) {
						AW node = cursor.I;
						Ngv.OaZ data = graph.AI(node);
						if (!(!grouping.KK(node) || grouping.h(node).A <= 0)) {
							data.a(true);
						}
						if (!(grouping.G(node) == grouping.x)) {
							data.a(graph.AW(grouping.G(node)));
						}
					}
				}
				finally {
					grouping.n();
				}
			}
			public OnY() {
			}
		}
	}
	internal sealed class NAH {
		private NAH() {
		}
		/// <summary>
		/// The exponent is checked only on the first pass, since halving a non-negative value never
		/// makes it negative. b(2, 12): 12 is even, so the value becomes 4 and the exponent 6, then
		/// 16 and 3, giving 4096. b(3, 7): 7 is odd and above 5, so the result is 3 · b(9, 3) =
		/// 2187.
		/// </summary>
		internal static double b(double value, int exponent) {
			// We basically can now use the following algorithm: (e >> 1) is e divided by 2
			// pow(v, e) =
			// 1, if e is 0, special case
			// v, if e is 1, terminal clause (in this case (3 >> 1) = 1)
			// pow(v * v, e >> 1), if e is divisible by 2 (e is even)
			// v * pow(v * v, e >> 1), otherwise (e is odd)
			while (true) {
				if (exponent < 0)
					throw new System.ArgumentException("Negative exponents not allowed");
				switch (exponent) {
					case 0:
						return 1d;
					case 1:
						return value;
					case 2:
						return value * value;
					case 3:
						return value * value * value;
					case 4:
						return value * value * value * value;
					case 5:
						return value * value * value * value * value;
				}
				if (!O(exponent)) {
					break;
				}
				value *= value;
				exponent >>= 1;
			}
			return value * b(value * value, (exponent - 1) >> 1);
		}
		/// <summary>
		/// Tests the low bit, which also classifies negative values correctly under two's
		/// complement.
		/// </summary>
		internal static bool O(long value) {
			return (value & 1L) == 0;
		}
		/// <summary>
		/// Works from running totals: n·Σx² − (Σx)² over n(n−1) is the unbiased sample variance,
		/// which goes through xe.o. For the values 2, 4, 6: n=3, Σ=12, Σx²=56, so (168−144)/6 = 4.
		/// Fewer than two samples or all-zero totals give 0.
		/// </summary>
		internal static double f(int count, double sum, double sumOfSquares) {
			if (count == 0) {
				return 0d;
			}
			else if (count == 1) {
				return 0d;
			}
			else if (sum == 0 && sumOfSquares == 0) {
				return 0d;
			}
			double variance = count * sumOfSquares - sum * sum;
			// Cancellation can make the numerator slightly negative when all samples are equal;
			// that case returns 0.
			if (variance < 0) {
				return 0d;
			}
			double deviation = xe.o(variance / ((double)count * (count - 1)), 'j', 50);
			// Results below 0.001 are reported as 0, and a result for which NLx.c reports true
			// throws.
			if (deviation < .001) {
				return 0d;
			}
			if (NLx.c(deviation, '\u018E', 390))
				throw new System.ArgumentException("deviation is NaN");
			return deviation;
		}
	}
}
