/*
 * Static helpers over a graph layout object (FZE) that work on edge point sequences, node boxes
 * and free sets of rectangles. Edge routines read points through S.YN, S.ON and bend lists, then
 * write back through setters such as QN, GN, WN, HN and UN. Bounds routines fold minimum and
 * maximum coordinates into a JY, using width -1 for an empty input. The packing routines (T, GE
 * with PackRow, and YE) reposition caller-supplied JY rectangles and report the number of rows
 * used plus an optional enclosing box. Cursor-taking overloads advance the cursors they receive,
 * so the label-aware bounds call BE on them before a second pass.
 */
using System;
using System.Collections;
using System.Text;

namespace A {
	public class EJE {
		/// <summary>
		/// The private constructor keeps EJE from being instantiated; all of its own members are
		/// static.
		/// </summary>
		private EJE() {
		}
		/// <summary>
		/// This one shared VY instance is handed to QN for every edge that O and G clear.
		/// </summary>
		private static readonly VY EmptyPath = new VY();
		private static readonly RY OriginPoint = RY.L;
		public const sbyte S = 0;
		public const sbyte P = 1;
		public const sbyte L = 2;
		private const double HalfFactor = 0.5;
		private const double RoundingScale = 100d;
		private const double Epsilon = 0.0001;
		private const sbyte FirstMode = 0;
		private const sbyte SecondMode = 1;
		/// <summary>
		/// Votes on a dominant direction over the edges that pass the optional filter P; a null P
		/// lets every edge through. segmentCount adds the path's point count minus one per edge,
		/// while CountDirection can add two votes for one segment, one on each axis. The 30% test
		/// in DominantDirection therefore weighs votes against segments. The result is the winning
		/// index 0 to 3, or -1, cast to IME.
		/// </summary>
		public static IME Q(FZE S, OBE P) {
			int segmentCount = 0;
			// Indexes 1 and 3 count segments whose S coordinate rises or falls; indexes 0 and 2
			// count segments whose P coordinate rises or falls.
			int[] directionCounts = new int[4];
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				if (P != null && !P.M(edge))
					continue;
				VY path = S.AN(edge);
				segmentCount += path.Q() - 1;
				for (DU segments = path.D(); segments.O; segments.G()) {
					CY segment = segments.U;
					CountDirection(segment, directionCounts);
				}
			}
			return (IME) DominantDirection(directionCounts, segmentCount);
		}
		/// <summary>
		/// M accepts only segments with one delta within 0.0001 of zero. D (mode 0) also accepts
		/// segments whose two deltas differ by at most 0.0001.
		/// </summary>
		public static bool M(FZE S, OBE P) {
			return UsesAllowedSegments(S, P, (sbyte) 1);
		}
		public static bool D(FZE S, OBE P) {
			return UsesAllowedSegments(S, P, (sbyte) 0);
		}
		/// <summary>
		/// An edge matches when none of its segments fails the mode test. The result is true when
		/// every filtered edge matches, which includes the case where no edge passes the filter,
		/// since 0 equals 0. It is false when the matches do not exceed the number of two-point
		/// paths, and otherwise true only for a strict majority. Example: 10 edges, 4 two-point
		/// paths and 6 matches give 6 &gt; 4 and 6 &gt; 5, so true.
		/// </summary>
		private static bool UsesAllowedSegments(FZE graph, OBE edgeFilter, sbyte mode) {
			int edgeCount = 0;
			int matchingCount = 0;
			int straightCount = 0;
			for (YBE edges = graph.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				if (edgeFilter != null && !edgeFilter.M(edge))
					continue;
				edgeCount++;
				VY path = graph.AN(edge);
				if (path.Q() == 2)
					straightCount++;
				bool matches = true;
				for (DU segments = path.D(); segments.O; segments.G()) {
					CY segment = segments.U;
					double dx = Math.Abs(segment.FE);
					double dy = Math.Abs(segment.VE);
					// A segment whose S or P delta is at most 0.0001 passes in both modes; only
					// segments with both deltas larger can reach the rejection below.
					if (!(dx > 0.0001))
						continue;
					if (!(dy > 0.0001))
						continue;
					// In mode 0 a segment whose deltas are equal within 0.0001 is also let
					// through; in mode 1 this test is skipped.
					if (mode != 1 && !(Math.Abs(dx - dy) > 0.0001))
						continue;
					matches = false;
					break;
				}
				if (matches)
					matchingCount++;
			}
			if (matchingCount == edgeCount)
				return true;
			if (matchingCount <= straightCount)
				return false;
			return matchingCount > 0.5 * edgeCount;
		}
		/// <summary>
		/// Picks the largest of the four direction counts (opposite) and checks it against the count
		/// of its reverse direction (minIndex). That direction is reported only if it holds more than
		/// 30% of all segments and more than five times the reverse count. Otherwise it returns -1.
		/// </summary>
		private static sbyte DominantDirection(int[] counts, int segmentCount) {
			// Index 0 starts as the candidate with 2 as its reverse. A later index replaces the
			// candidate only when its count is strictly larger, so ties keep the earlier one.
			// Example: counts {2, 10, 3, 1} over 12 segments make 1 the winner with reverse 3; 10
			// > 3.6 and 10 > 5, so 1 is returned.
			sbyte minIndex = 2;
			sbyte opposite = 0;
			if (counts[minIndex] > counts[0]) {
				minIndex = 0;
				opposite = 2;
			}
			if (counts[1] > counts[opposite]) {
				minIndex = 3;
				opposite = 1;
			}
			if (counts[3] > counts[opposite]) {
				minIndex = 1;
				opposite = 3;
			}
			if (counts[opposite] > 0.3 * segmentCount && counts[opposite] > 5 * counts[minIndex])
				return opposite;
			return -1;
		}
		private static bool IsAxisParallel(CY segment) {
			RY start = segment.W;
			RY end = segment.BE;
			return start.S == end.S || start.P == end.P;
		}
		/// <summary>
		/// A segment that changes both coordinates adds one vote on each axis; a segment with equal
		/// endpoints adds none.
		/// </summary>
		private static void CountDirection(CY segment, int[] counts) {
			RY start = segment.W;
			RY end = segment.BE;
			if (start.S < end.S)
				counts[1]++;
			else if (start.S > end.S)
				counts[3]++;
			if (start.P < end.P)
				counts[0]++;
			else if (start.P > end.P)
				counts[2]++;
		}
		/// <summary>
		/// Applies RY.F to the YC and OC values of node P and node L.
		/// </summary>
		public static double J(FZE S, KSE P, KSE L) {
			return RY.F(S.YC(P), S.OC(P), S.YC(L), S.OC(L));
		}
		/// <summary>
		/// Sums RY.F over consecutive points, starting at S.YN(P), passing each bend from S.JC(P)
		/// in order and ending at S.ON(P). With no bends it is a single RY.F between the two end
		/// points.
		/// </summary>
		public static double H(FZE S, ABE P) {
			RY source = S.YN(P);
			double x = source.S;
			double y = source.P;
			NQE bends = S.JC(P);
			double length = 0d;
			for (int i = 0; i < bends.T(); i++) {
				RY bend = bends.R(i);
				double nextX = bend.S;
				double nextY = bend.P;
				length += RY.F(x, y, nextX, nextY);
				x = nextX;
				y = nextY;
			}
			RY target = S.ON(P);
			length += RY.F(x, y, target.S, target.P);
			return length;
		}
		public static void U(NQE S) {
			if (S.T() > 0) {
				DBE reversed = new IES(S.T());
				for (int i = S.T() - 1; i >= 0; i--)
					reversed.M((object) S.R(i));
				S.V();
				for (int i = 0; i < reversed.Count; i++) {
					RY point = (RY) reversed.NS(i);
					S.F(point.T, point.R);
				}
			}
			RY sourceOffset = S.I;
			S.I = S.Z;
			S.Z = sourceOffset;
		}
		public static void O(FZE S) {
			O(S, true);
		}
		/// <summary>
		/// With P false, only the bend paths are replaced by EmptyPath. With P true, HN and UN also
		/// set OriginPoint on every edge.
		/// </summary>
		public static void O(FZE S, bool P) {
			if (!P) {
				for (YBE edges = S.ZS(); edges.O; edges.G()) {
					S.QN(edges.PE, EJE.EmptyPath);
				}
			}
			else {
				for (YBE edges = S.ZS(); edges.O; edges.G()) {
					ABE edge = edges.PE;
					S.HN(edge, EJE.OriginPoint);
					S.UN(edge, EJE.OriginPoint);
					S.QN(edge, EJE.EmptyPath);
				}
			}
		}
		public static void G(FZE S, ABE P) {
			G(S, P, true);
		}
		/// <summary>
		/// Does the same reset as O for one edge; L decides whether HN and UN are reset along with
		/// the path.
		/// </summary>
		public static void G(FZE S, ABE P, bool L) {
			if (L) {
				S.HN(P, EJE.OriginPoint);
				S.UN(P, EJE.OriginPoint);
			}
			S.QN(P, EJE.EmptyPath);
		}
		public static void W(FZE S) {
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				EJE.W(S, edges.PE);
			}
		}
		/// <summary>
		/// Does nothing for an edge without bends. Otherwise it scans from S.YN(P) through the
		/// bends for a point equal to its predecessor, and also compares the last bend with
		/// S.ON(P). Only when one of these holds does it walk the list from S.IN(P), drop each cell
		/// equal to the point before it, and store the list back with ZN.
		/// </summary>
		public static void W(FZE S, ABE P) {
			NQE bends = S.ZC(P);
			bool hasDuplicates = false;
			RY previous = S.YN(P);
			if (bends.T() > 0) {
				for (int i = 0; i < bends.T(); i++) {
					RY bend = bends.R(i);
					if (previous.Equals((object) bend)) {
						hasDuplicates = true;
						break;
					}
					previous = bend;
				}
				if (hasDuplicates || previous.Equals((object) S.ON(P))) {
					MBE points = S.IN(P);
					RY last = (RY) points.LE.K;
					QEE cell = points.LE.T();
					while (cell != null) {
						// The Count > 2 guard keeps at least two points, even when all of them are
						// equal.
						if (cell.K.Equals((object) last) && points.Count > 2)
							points.ME(cell);
						// last takes the current cell's value whether or not that cell was
						// removed, so a run of equal points collapses to its first point.
						last = (RY) cell.K;
						cell = cell.T();
					}
					S.ZN(P, points);
				}
			}
		}
		/// <summary>
		/// Shifts each bend of edge P by (L, T) through K; the end points from YN and ON are not
		/// touched.
		/// </summary>
		public static void BE(FZE S, ABE P, double L, double T) {
			NQE bends = S.ZC(P);
			for (int i = bends.T() - 1; i >= 0; i--) {
				RY bend = bends.R(i);
				bends.K(i, bend.S + L, bend.P + T);
			}
		}
		/// <summary>
		/// Applies the same bend shift to every edge left in cursor P, and advances P to its end.
		/// </summary>
		public static void EE(FZE S, YBE P, double L, double T) {
			while (P.O) {
				NQE bends = S.ZC(P.PE);
				for (int i = bends.T() - 1; i >= 0; i--) {
					RY bend = bends.R(i);
					bends.K(i, bend.S + L, bend.P + T);
				}
				P.G();
			}
		}
		public static void SE(FZE S, KSE P, double L, double T) {
			FQE layout = S.IC(P);
			layout.I(layout.R + L, layout.K + T);
		}
		public static void CE(FZE S, REE P, double L, double T) {
			while (P.O) {
				FQE layout = S.IC(P.RE);
				layout.I(layout.R + L, layout.K + T);
				P.G();
			}
		}
		/// <summary>
		/// Moves the edges from P: their bends shift through BE, edge.O and edge.G go into a
		/// collection, and SE then shifts each node the collection yields. Edges outside P that
		/// touch those nodes keep their bends.
		/// </summary>
		public static void NE(FZE S, YBE P, double L, double T) {
			QVC nodes = new IAC();
			while (P.O) {
				ABE edge = P.PE;
				nodes.M(edge.O);
				nodes.M(edge.G);
				BE(S, edge, L, T);
				P.G();
			}
			HG cursor = nodes.HE();
			while (cursor.I) {
				KSE node = (KSE) cursor.Z();
				SE(S, node, L, T);
			}
		}
		/// <summary>
		/// Moves each node from P, then shifts the bends of those edges in the whole graph whose
		/// two end nodes were both moved. Edges with only one moved end keep their bends.
		/// </summary>
		public static void NE(FZE S, REE P, double L, double T) {
			QVC nodes = new IAC();
			while (P.O) {
				SE(S, P.RE, L, T);
				nodes.M(P.RE);
				P.G();
			}
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				if (!nodes.Contains(edge.O) || !nodes.Contains(edge.G))
					continue;
				BE(S, edge, L, T);
			}
		}
		/// <summary>
		/// Combines node bounds and edge bounds. An input whose bounds have a negative W, which is
		/// the empty-cursor result, is ignored. If both are empty, the edge result with W of -1 is
		/// returned.
		/// </summary>
		public static JY PE(FZE S, REE P, YBE L) {
			JY nodeBounds = PE(S, P);
			JY edgeBounds = PE(S, L);
			if (nodeBounds.W < 0d)
				return edgeBounds;
			if (edgeBounds.W < 0d)
				return nodeBounds;
			nodeBounds.U(edgeBounds);
			return nodeBounds;
		}
		public static JY PE(FZE S, KSE P) {
			FQE layout = S.JC(P);
			return new JY.DY(layout.R, layout.K, layout.F, layout.V);
		}
		/// <summary>
		/// Returns (0, 0, -1, -1) for an empty cursor so callers can tell it apart from a real box.
		/// Otherwise the box spans every node's R to R + F and K to K + V. Example: nodes at (0, 0)
		/// and (20, 5), each 10 by 10, give (0, 0, 30, 15).
		/// </summary>
		public static JY PE(FZE S, REE P) {
			double minX;
			double minY;
			double maxX;
			double maxY;
			if (P.O) {
				minX = double.MaxValue;
				minY = double.MaxValue;
				maxX = double.MinValue;
				maxY = double.MinValue;
			}
			else
				return new JY.DY(0d, 0d, -1d, -1d);
			while (P.O) {
				FQE layout = S.JC(P.RE);
				minX = Math.Min(minX, layout.R);
				minY = Math.Min(minY, layout.K);
				maxX = Math.Max(maxX, layout.R + layout.F);
				maxY = Math.Max(maxY, layout.K + layout.V);
				P.G();
			}
			return new JY.DY(minX, minY, maxX - minX, maxY - minY);
		}
		/// <summary>
		/// Builds the box through the edge's two end points and all of its bends. With no bends it
		/// is the box of YN and ON alone, which can have zero width or height.
		/// </summary>
		public static JY PE(FZE S, ABE P) {
			RY point = S.YN(P);
			double minX = point.S;
			double maxX = point.S;
			double minY = point.P;
			double maxY = point.P;
			point = S.ON(P);
			minX = Math.Min(minX, point.S);
			maxX = Math.Max(maxX, point.S);
			minY = Math.Min(minY, point.P);
			maxY = Math.Max(maxY, point.P);
			NQE bends = S.JC(P);
			for (int i = bends.T() - 1; i >= 0; i--) {
				point = bends.R(i);
				minX = Math.Min(minX, point.S);
				maxX = Math.Max(maxX, point.S);
				minY = Math.Min(minY, point.P);
				maxY = Math.Max(maxY, point.P);
			}
			return new JY.DY(minX, minY, maxX - minX, maxY - minY);
		}
		/// <summary>
		/// Seeds the box with the first edge's YN point so no sentinel values are needed. It then
		/// folds in the bends and both end points of every edge in P. An empty cursor yields W of
		/// -1, as the node version does.
		/// </summary>
		public static JY PE(FZE S, YBE P) {
			RY point;
			double minX;
			double maxX;
			double minY;
			double maxY;
			if (P.O) {
				point = S.YN(P.PE);
				minX = point.S;
				maxX = point.S;
				minY = point.P;
				maxY = point.P;
				while (P.O) {
					ABE edge = P.PE;
					NQE bends = S.JC(edge);
					for (int i = bends.T() - 1; i >= 0; i--) {
						point = bends.R(i);
						minX = Math.Min(minX, point.S);
						maxX = Math.Max(maxX, point.S);
						minY = Math.Min(minY, point.P);
						maxY = Math.Max(maxY, point.P);
					}
					point = S.YN(edge);
					minX = Math.Min(minX, point.S);
					maxX = Math.Max(maxX, point.S);
					minY = Math.Min(minY, point.P);
					maxY = Math.Max(maxY, point.P);
					point = S.ON(edge);
					minX = Math.Min(minX, point.S);
					maxX = Math.Max(maxX, point.S);
					minY = Math.Min(minY, point.P);
					maxY = Math.Max(maxY, point.P);
					P.G();
				}
			}
			else
				return new JY.DY(0d, 0d, -1d, -1d);
			return new JY.DY(minX, minY, maxX - minX, maxY - minY);
		}
		public static JY PE(FZE S, REE P, YBE L, bool T) {
			return PE(S, P, L, T, T);
		}
		/// <summary>
		/// Extends the combined bounds by label boxes: T adds node labels and R adds edge labels.
		/// PE(S, P, L) ran both cursors to their end, so BE is called on each one before its second
		/// pass. Each label box contributes two corners to U: (S, P) and (S + LY.S, P + LY.P), read
		/// through an LY cast.
		/// </summary>
		public static JY PE(FZE S, REE P, YBE L, bool T, bool R) {
			JY bounds = PE(S, P, L);
			if (T) {
				P.BE();
				while (P.O) {
					RQE[] labels = S.QC(P.RE);
					FQE layout = S.JC(P.RE);
					if (labels != null && labels.Length > 0) {
						for (int i = 0; i < labels.Length; i++) {
							QQE model = labels[i].V;
							AY box = model.I(labels[i].K.DE, layout, labels[i].F).U;
							bounds.U(box.S, box.P);
							bounds.U(box.S + ((LY) box).S, box.P + ((LY) box).P);
						}
					}
					P.G();
				}
			}
			if (R) {
				L.BE();
				while (L.O) {
					ABE edge = L.PE;
					UQE[] labels = S.MC(edge);
					NQE bends = S.ZC(edge);
					FQE sourceLayout = S.IC(edge.O);
					FQE targetLayout = S.IC(edge.G);
					if (labels != null && labels.Length > 0) {
						for (int i = 0; i < labels.Length; i++) {
							IQE model = labels[i].V;
							AY box = model.U(labels[i].K.DE, bends, sourceLayout, targetLayout, labels[i].F).U;
							bounds.U(box.S, box.P);
							bounds.U(box.S + ((LY) box).S, box.P + ((LY) box).P);
						}
					}
					L.G();
				}
			}
			return bounds;
		}
		/// <summary>
		/// When K is set and CJE.I(S) holds, also widens the box by each node's insets from CJE.Z,
		/// skipping insets equal to CJE.P. The low corner uses R - insets.T and K - insets.L; the
		/// high corner uses R + F + insets.K and K + V + insets.R.
		/// </summary>
		public static JY PE(FZE S, REE P, YBE L, bool T, bool R, bool K) {
			JY bounds = PE(S, P, L, T, R);
			if (K && CJE.I(S)) {
				P.BE();
				while (P.O) {
					KSE node = P.RE;
					CJE insets = CJE.Z(S, node);
					if (!CJE.P.Equals((object) insets)) {
						FQE layout = S.JC(node);
						bounds.U(layout.R - insets.T, layout.K - insets.L);
						bounds.U(layout.R + layout.F + insets.K, layout.K + layout.V + insets.R);
					}
					P.G();
				}
			}
			return bounds;
		}
		public static RY LE(QQE S, LY P, FQE L, object T) {
			return S.I(P, L, T).U.RS;
		}
		public static RY LE(IQE S, LY P, NQE L, FQE T, FQE R, object K) {
			return S.U(P, L, T, R, K).U.RS;
		}
		/// <summary>
		/// Resets only HN and UN to RY.L on every edge; unlike O(S), it leaves the bend paths in
		/// place.
		/// </summary>
		public static void TE(FZE S) {
			RY origin = RY.L;
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				S.HN(edge, origin);
				S.UN(edge, origin);
			}
		}
		public static VY RE(NQE S, FQE P, FQE L) {
			return RE(S, P, L, 0d);
		}
		public static VY RE(FZE S, ABE P) {
			return RE(S.JC(P), S.JC(P.O), S.JC(P.G));
		}
		/// <summary>
		/// Builds the edge's full point list (source anchor, bends, target anchor) and clips it
		/// against the two node boxes, each grown by T on every side. The anchors are each box's
		/// center shifted by S.I and S.Z. Leading points inside the source box and trailing points
		/// inside the target box are dropped, and each boundary becomes the point where the
		/// crossing segment meets the box. If every point lies in the source box, an empty VY is
		/// returned.
		/// </summary>
		public static VY RE(NQE S, FQE P, FQE L, double T) {
			RY sourceLocation = new RY(P.R - T, P.K - T);
			LY sourceSize = new LY(P.F + 2d * T, P.V + 2d * T);
			RY targetLocation = new RY(L.R - T, L.K - T);
			LY targetSize = new LY(L.F + 2d * T, L.V + 2d * T);
			IES points = new IES(S.T() + 2);
			RY sourcePoint = new RY(S.I.T + sourceLocation.T + sourceSize.HE / 2d, S.I.R + sourceLocation.R + sourceSize.UE / 2d);
			points.M(sourcePoint);
			for (int i = 0; i < S.T(); i++) {
				points.M(S.R(i));
			}
			RY targetPoint = new RY(S.Z.T + targetLocation.T + targetSize.HE / 2d, S.Z.R + targetLocation.R + targetSize.UE / 2d);
			points.M(targetPoint);
			IES clipped = new IES();
			int first = 0;
			// first stops at the first point outside the source box; the point before it lies
			// inside, as ClipSegment requires.
			while (IsInside(sourceLocation, sourceSize, (RY) points.NS(first))) {
				first++;
				if (first == points.Count)
					return new VY();
			}
			if (first > 0)
				clipped.M(ClipSegment(sourceLocation, sourceSize, (RY) points.NS(first - 1), (RY) points.NS(first)));
			int last = points.Count - 1;
			// The trailing scan stops at first, so the two trimmed ranges never overlap.
			while (last >= first && IsInside(targetLocation, targetSize, (RY) points.NS(last)))
				last--;
			for (int i = first; i <= last; i++)
				clipped.M(points.NS(i));
			// When trailing points were trimmed and clipped.G holds, the unclipped list is used
			// instead. Otherwise the target crossing is computed from points[last + 1], which lies
			// inside the target box, toward the last kept point.
			if (last != points.Count - 1) {
				if (clipped.G)
					clipped = points;
				else
					clipped.M(ClipSegment(targetLocation, targetSize, (RY) points.NS(last + 1), (RY) clipped.NS(clipped.Count - 1)));
			}
			return new VY((DBE) clipped);
		}
		public static bool KE(FZE S, ABE P) {
			return KE(S.JC(P), S.JC(P.O), S.JC(P.G), 0d);
		}
		/// <summary>
		/// Builds the same point list and grown boxes as RE. It adds the source box center at the
		/// front when the first point lies outside the source box, and the target center at the end
		/// when the last point lies outside the target box. It returns true only when at least one
		/// point lies outside the source box and at least one lies outside the target box. Example:
		/// if every point sits inside the target box, the result is false.
		/// </summary>
		public static bool KE(NQE S, FQE P, FQE L, double T) {
			RY sourceLocation = new RY(P.R - T, P.K - T);
			LY sourceSize = new LY(P.F + 2d * T, P.V + 2d * T);
			RY targetLocation = new RY(L.R - T, L.K - T);
			LY targetSize = new LY(L.F + 2d * T, L.V + 2d * T);
			IES points = new IES(S.T() + 2);
			RY sourcePoint = new RY(S.I.T + sourceLocation.T + sourceSize.HE / 2d, S.I.R + sourceLocation.R + sourceSize.UE / 2d);
			points.M(sourcePoint);
			for (int i = 0; i < S.T(); i++) {
				points.M(S.R(i));
			}
			RY targetPoint = new RY(S.Z.T + targetLocation.T + targetSize.HE / 2d, S.Z.R + targetLocation.R + targetSize.UE / 2d);
			points.M(targetPoint);
			RY firstPoint = (RY) points.NS(0);
			RY lastPoint = (RY) points.NS(points.Count - 1);
			if (!IsInside(sourceLocation, sourceSize, firstPoint))
				points.M(0, (object) new RY(sourceLocation.T + sourceSize.HE / 2d, sourceLocation.R + sourceSize.UE / 2d));
			if (!IsInside(targetLocation, targetSize, lastPoint))
				points.M(new RY(targetLocation.T + targetSize.HE / 2d, targetLocation.R + targetSize.UE / 2d));
			bool leavesSource = false;
			bool leavesTarget = false;
			for (int i = 0; i < points.Count; i++) {
				RY point = (RY) points.NS(i);
				if (!IsInside(sourceLocation, sourceSize, point))
					leavesSource = true;
				if (!IsInside(targetLocation, targetSize, point))
					leavesTarget = true;
			}
			if (!leavesTarget)
				return false;
			return leavesSource;
		}
		public static void FE(FZE S) {
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				VE(S, edge);
			}
		}
		/// <summary>
		/// Replaces the edge's stored geometry with the RE clip result. The first clipped point
		/// goes to GN, the last goes to WN, and the points between become the bend path. When
		/// points.G holds, the edge is left as it was.
		/// </summary>
		public static void VE(FZE S, ABE P) {
			VY path = RE(S, P);
			DBE points = path.V();
			if (!points.G) {
				S.GN(P, (RY) points.NS(0));
				S.WN(P, (RY) points.NS(points.Count - 1));
				points.CS(points.Count - 1);
				points.CS(0);
				S.QN(P, new VY(points));
			}
		}
		/// <summary>
		/// Writes one line per point of S.FN(P), as "X: " followed by T, then " Y: " followed by R.
		/// </summary>
		public static string AE(FZE S, ABE P) {
			StringBuilder builder = new StringBuilder();
			for (JU cursor = S.FN(P).L(); cursor.O; cursor.G()) {
				RY point = (RY) cursor.SE;
				builder.Append("X: " + point.T + " Y: " + point.R + "\n");
			}
			return builder.ToString();
		}
		/// <summary>
		/// Rounds the node's size before its location; both go through Round, which maps v to
		/// Math.Floor(v + 0.5).
		/// </summary>
		public static void IE(FZE S, KSE P) {
			LY size = S.NN(P);
			S.TN(P, Round(size));
			RY location = S.EN(P);
			S.RN(P, Round(location));
		}
		/// <summary>
		/// Rounds every point of S.FN(P) into a new VY stored through QN, then rounds the values
		/// from DN and JN back through HN and UN.
		/// </summary>
		public static void ZE(FZE S, ABE P) {
			DBE points = S.FN(P).V();
			IES rounded = new IES(points.Count);
			for (int i = 0; i < points.Count; i++) {
				rounded.M(Round((RY) points.NS(i)));
			}
			S.QN(P, new VY((DBE) rounded));
			S.HN(P, Round(S.DN(P)));
			S.UN(P, Round(S.JN(P)));
		}
		/// <summary>
		/// Edges are rounded before nodes.
		/// </summary>
		public static void QE(FZE S) {
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				EJE.ZE(S, edges.PE);
			}
			for (REE nodes = S.IS(); nodes.O; nodes.G()) {
				EJE.IE(S, nodes.RE);
			}
		}
		public static void ME(FZE S, ABE P, ABE L, double T) {
			EJE.ME(S, P, L, T, false, 0d, 0d);
		}
		/// <summary>
		/// Rebuilds edge L as a copy of edge P's path displaced by distance T. P's points are
		/// cleaned first: repeated consecutive points are skipped, and when MU.T holds for the last
		/// two kept points and the new one, the new point overwrites the last kept point. Each
		/// segment is moved by its IY.M offset scaled by T, and neighbouring moved segments meet at
		/// their MU.I crossing, which becomes a bend. With R set, the ends stay at P's own end
		/// points and an extra bend goes along the first and last segment; otherwise the ends move
		/// too.
		/// </summary>
		public static void ME(FZE S, ABE P, ABE L, double T, bool R, double K, double F) {
			int pointCount = S.AN(P).Q();
			RY[] points = new RY[pointCount];
			RY sourcePoint;
			RY targetPoint;
			int count = 0;
			for (JU cursor = S.AN(P).L(); cursor.O; cursor.G()) {
				RY point = (RY) cursor.SE;
				if (count > 0 && point.Equals((object) points[count - 1]))
					continue;
				if (count > 1 && MU.T(points[count - 2], points[count - 1], point)) {
					points[count - 1] = new RY(point.T, point.R);
				}
				else {
					points[count] = new RY(point.T, point.R);
					count++;
				}
			}
			pointCount = count;
			// Fewer than two distinct points, or two points with RY.F below 0.0001, leave no path
			// to follow, so L is only reset through G(S, L).
			if (pointCount < 2 || (pointCount == 2 && RY.F(points[0], points[1]) < 0.0001)) {
				G(S, L);
				return;
			}
			MBE bends = new MBE();
			IY firstSegment = new IY(points[1], points[0]);
			IY firstOffset = IY.M(firstSegment);
			firstOffset.V(T);
			RY segmentEnd = IY.F(points[1], firstOffset);
			if (R) {
				IY startShift = new IY(firstSegment);
				bool addStartBend = true;
				double startLength = startShift.I();
				// Example: a first segment with I() of 100, F = 0.1 and K = 20 gives (10 + 20) /
				// 100 = 0.3. For a two-point path, values above 0.5 are capped at 0.5.
				double startRatio = (F * startLength + K) / startLength;
				if (pointCount == 2 && startRatio > 0.5)
					startRatio = 0.5;
				startShift.V(startRatio);
				startShift.F(firstOffset);
				if (pointCount > 2) {
					IY secondOffset = IY.M(new IY(points[2], points[1]));
					secondOffset.V(T);
					RY crossing = MU.I(IY.F(points[1], firstOffset), IY.F(points[0], firstOffset), IY.F(points[2], secondOffset), IY.F(points[1], secondOffset));
					// When the first two moved segments cross closer to points[0] than the start
					// bend would sit, that bend is dropped and the crossing becomes the end of the
					// first moved segment.
					if (crossing != null && startShift.I() > new IY(crossing, points[0]).I()) {
						addStartBend = false;
						segmentEnd = crossing;
					}
				}
				if (addStartBend)
					bends.M((object) IY.F(points[0], startShift));
				sourcePoint = points[0];
			}
			else
				sourcePoint = IY.F(points[0], firstOffset);
			RY previousStart = sourcePoint;
			RY previousEnd = segmentEnd;
			for (int i = 1; i < pointCount - 1; i++) {
				IY offset = IY.M(new IY(points[i + 1], points[i]));
				offset.V(T);
				RY start = IY.F(points[i], offset);
				RY end = IY.F(points[i + 1], offset);
				RY crossing = MU.I(previousStart, previousEnd, start, end);
				// A null result from MU.I adds no bend at this corner.
				if (crossing != null)
					bends.M((object) crossing);
				previousStart = start;
				previousEnd = end;
			}
			IY lastSegment = new IY(points[pointCount - 1], points[pointCount - 2]);
			IY lastOffset = IY.M(lastSegment);
			lastOffset.V(T);
			if (R) {
				IY endShift = new IY(lastSegment);
				bool addEndBend = true;
				double endLength = endShift.I();
				double endRatio = (F * endLength + K) / endLength;
				// For a two-point path, an end ratio above 0.5 is capped and the end bend is then
				// left out; the start side keeps its bend in the same case.
				if (pointCount == 2 && endRatio > 0.5) {
					endRatio = 0.5;
					addEndBend = false;
				}
				endShift.V(-endRatio);
				endShift.F(lastOffset);
				if (pointCount > 2) {
					IY previousOffset = IY.M(new IY(points[pointCount - 2], points[pointCount - 3]));
					previousOffset.V(T);
					RY crossing = MU.I(IY.F(points[pointCount - 2], previousOffset), IY.F(points[pointCount - 3], previousOffset), IY.F(points[pointCount - 1], lastOffset), IY.F(points[pointCount - 2], lastOffset));
					if (crossing != null && endShift.I() > new IY(crossing, points[pointCount - 1]).I())
						addEndBend = false;
				}
				if (addEndBend)
					bends.M((object) IY.F(points[pointCount - 1], endShift));
				targetPoint = points[pointCount - 1];
			}
			else
				targetPoint = IY.F(points[pointCount - 1], lastOffset);
			// When L has the same O as P, the bends and ends are stored in computed order.
			// Otherwise the bend list goes through WE and MN gets the target and source points
			// swapped.
			if (P.O.Equals((object) L.O)) {
				S.QN(L, bends);
				S.MN(L, sourcePoint, targetPoint);
			}
			else {
				bends.WE();
				S.QN(L, bends);
				S.MN(L, targetPoint, sourcePoint);
			}
		}
		public static void ME(FZE S, ABE P, UBE L, double T) {
			EJE.ME(S, P, L, T, false, false, 0d, 0d);
		}
		/// <summary>
		/// Offsets each edge of L from P by alternating distances T, -T, 2T, -2T, 3T and so on.
		/// With R set and an odd edge count, every offset moves by -T/2 and P itself is moved by
		/// -T/2. Example: T = 10, three edges and R set give 5, -15 and 15 for the edges and -5 for
		/// P, so the four paths sit 10 apart.
		/// </summary>
		public static void ME(FZE S, ABE P, UBE L, double T, bool R, bool K, double F, double V) {
			double distance = T;
			double shift = 0d;
			if (R && L.Count % 2 == 1)
				shift -= T * 0.5;
			for (YBE edges = L.DS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				EJE.ME(S, P, edge, distance + shift, K, F, V);
				// The sign flips every step and the magnitude grows after each negative step,
				// giving T, -T, 2T, -2T.
				if (distance < 0d)
					distance -= T;
				distance = -distance;
			}
			if (R && L.Count % 2 == 1)
				EJE.ME(S, P, P, -T * 0.5, K, F, V);
		}
		/// <summary>
		/// Removes, in place, every middle point that IsCollinear with the last kept point and the
		/// following point, then returns the same list. Lists with fewer than three cells come back
		/// unchanged. first only advances when a point is kept, so a long straight run collapses to
		/// its two ends.
		/// </summary>
		internal static MBE K(MBE S) {
			if (S.Count < 3)
				return S;
			QEE firstCell = S.LE;
			RY first = (RY) firstCell.K;
			QEE middleCell = firstCell.T();
			RY middle = (RY) middleCell.K;
			QEE cell = middleCell.T();
			while (cell != null) {
				RY point = (RY) cell.K;
				if (IsCollinear(first, middle, point))
					S.ME(middleCell);
				else
					first = middle;
				middleCell = cell;
				middle = point;
				cell = cell.T();
			}
			return S;
		}
		/// <summary>
		/// Each coordinate is scaled by 100, passed through MAC.I and divided by 100 before MU.S,
		/// so the test works on values at steps of one hundredth. MU.S must return exactly 0.
		/// </summary>
		private static bool IsCollinear(RY first, RY second, RY third) {
			double firstX = MAC.I(first.S * 100d) / 100d;
			double firstY = MAC.I(first.P * 100d) / 100d;
			double secondX = MAC.I(second.S * 100d) / 100d;
			double secondY = MAC.I(second.P * 100d) / 100d;
			double thirdX = MAC.I(third.S * 100d) / 100d;
			double thirdY = MAC.I(third.P * 100d) / 100d;
			return MU.S(firstX, firstY, secondX, secondY, thirdX, thirdY) == 0;
		}
		/// <summary>
		/// Gives edge P a fixed path built from its O node's location and size; edge.G is not read.
		/// Both ports sit at location plus a quarter of the size. The three bends run from the
		/// port's T at R - 20, to the corner at T - 20 and R - 20, to T - 20 at the port's R.
		/// </summary>
		public static void DE(FZE S, ABE P) {
			IES bends = new IES();
			RY location = S.EN(P.O);
			LY size = S.NN(P.O);
			RY port = new RY(location.T + size.HE / 4d, location.R + size.UE / 4d);
			bends.M((object) new RY(location.T + size.HE / 4d, location.R - 20d));
			bends.M((object) new RY(location.T - 20d, location.R - 20d));
			bends.M((object) new RY(location.T - 20d, location.R + size.UE / 4d));
			S.QN(P, new VY((DBE) bends));
			S.GN(P, port);
			S.WN(P, port);
		}
		/// <summary>
		/// Makes P follow L's geometry in the opposite direction: P's GN gets L's ON point, its WN
		/// gets L's YN point, and its path is S.FN(L).Z().
		/// </summary>
		public static void JE(FZE S, ABE P, ABE L) {
			S.GN(P, S.ON(L));
			S.WN(P, S.YN(L));
			S.QN(P, S.FN(L).Z());
		}
		public static string HE(FZE S) {
			StringBuilder builder = new StringBuilder("Node Positions:\n");
			for (REE nodes = S.IS(); nodes.O; nodes.G()) {
				builder.Append(nodes.RE + " " + S.EN(nodes.RE) + "\n");
			}
			return builder.ToString();
		}
		/// <summary>
		/// Moves every node location to (0, 0), then clears all edge paths and the HN and UN values
		/// through O(S).
		/// </summary>
		public static void UE(FZE S) {
			for (REE nodes = S.IS(); nodes.O; nodes.G()) {
				S.RN(nodes.RE, new RY(0d, 0d));
			}
			EJE.O(S);
		}
		private static bool IsInside(RY location, LY size, RY point) {
			return point.S >= location.S && point.P >= location.P && point.S <= location.S + size.HE && point.P <= location.P + size.UE;
		}
		/// <summary>
		/// Passes the points to ClipToRectangle as plain coordinates and wraps the result in a new
		/// RY.
		/// </summary>
		private static RY ClipSegment(RY location, LY size, RY inside, RY outside) {
			QY.ZY result = ClipToRectangle(location.S, location.P, size.HE, size.UE, inside.S, inside.P, outside.S, outside.P, (QY.ZY) null);
			return new RY(result.S, result.P);
		}
		/// <summary>
		/// Returns where the line from the inside point toward the outside point leaves the
		/// rectangle. If the inside point is not actually inside, it comes back unchanged. Vertical
		/// and horizontal directions are handled first, so the slope never divides by zero.
		/// Example: box (0, 0, 10, 10), inside (5, 5) and outside (15, 20) give slope 1.5; the
		/// right side is reached at y 12.5, past top + height of 10, so the result is (5 + 5 / 1.5,
		/// 10), about (8.33, 10).
		/// </summary>
		private static QY.ZY ClipToRectangle(double left, double top, double width, double height, double insideX, double insideY, double outsideX, double outsideY, QY.ZY result) {
			if (result == null)
				result = new QY.ZY();
			if (!(insideX >= left && insideY >= top && insideX <= left + width && insideY <= top + height)) {
				result.S = insideX;
				result.P = insideY;
				return result;
			}
			double dx = outsideX - insideX;
			double dy = outsideY - insideY;
			if (dx == 0d) {
				result.S = insideX;
				result.P = dy < 0d ? top : top + height;
				return result;
			}
			if (dy == 0d) {
				result.S = dx < 0d ? left : left + width;
				result.P = insideY;
				return result;
			}
			double slope = dy / dx;
			// borderY is the line's y value at the side it heads toward: the right side for
			// positive dx, the left side otherwise.
			double borderY = dx > 0d ? insideY + slope * (left + width - insideX) : insideY + slope * (left - insideX);
			if (borderY < top) {
				result.S = insideX + (top - insideY) / slope;
				result.P = top;
			}
			else if (borderY <= top + height) {
				result.S = dx > 0d ? left + width : left;
				result.P = borderY;
			}
			else {
				result.S = insideX + (top + height - insideY) / slope;
				result.P = top + height;
			}
			return result;
		}
		private static RY Round(RY point) {
			return new RY(Round(point.T), Round(point.R));
		}
		private static LY Round(LY size) {
			return new LY(Round(size.HE), Round(size.UE));
		}
		/// <summary>
		/// Halves round upward: 2.5 gives 3 and -2.5 gives -2.
		/// </summary>
		private static double Round(double value) {
			return Math.Floor(value + 0.5);
		}
		public static int YE(JY[] S, JY P, double L) {
			return YE(S, P, L, AME.S);
		}
		/// <summary>
		/// Lays S out as a uniform grid whose cells use the largest width and largest height found,
		/// with a column count that brings the grid near ratio L. Rows go to T[0] and columns to
		/// T[1]. P, when given, becomes (0, 0, right, bottom) of the placed rectangles. Null or
		/// empty input zeroes both outputs.
		/// </summary>
		internal static void T(JY[] S, JY P, double L, int[] T) {
			if (S == null || S.Length < 1) {
				if (P != null)
					P.V(0d, 0d, 0d, 0d);
				T[0] = T[1] = 0;
				return;
			}
			double maxWidth = 0d;
			double maxHeight = 0d;
			for (int i = 0; i < S.Length; i++) {
				JY rect = S[i];
				maxWidth = Math.Max(maxWidth, rect.W);
				maxHeight = Math.Max(maxHeight, rect.BE);
			}
			// area / height equals L * height, so width / height equals L. Example: ten 30 by 20
			// items with L = 1.5 give area 6000, height 63.2 and width 94.9, so 3 or 4 columns.
			double area = maxWidth * maxHeight * S.Length;
			double height = Math.Sqrt(area / L);
			double width = area / height;
			int fewerColumns = Math.Max(1, MAC.S(Math.Floor(width / maxWidth)));
			int moreColumns = MAC.S(Math.Ceiling(width / maxWidth));
			int rowsForFewer = MAC.S(Math.Ceiling((double) S.Length / (double) fewerColumns));
			int rowsForMore = MAC.S(Math.Ceiling((double) S.Length / (double) moreColumns));
			int columns;
			int rows;
			// Picks the option with fewer grid cells, and ties go to more columns. In the example,
			// 3 columns need 4 rows and 4 columns need 3 rows; 12 equals 12, so the grid is 4
			// columns by 3 rows.
			if (fewerColumns * rowsForFewer >= moreColumns * rowsForMore) {
				columns = moreColumns;
				rows = rowsForMore;
			}
			else {
				columns = fewerColumns;
				rows = rowsForFewer;
			}
			int row = 0;
			int column = 0;
			double right = 0d;
			double bottom = 0d;
			// When the cells are wider than tall they fill row by row, otherwise column by column.
			// Each rectangle keeps its own W and BE inside its cell.
			if (maxWidth > maxHeight) {
				for (int i = 0; i < S.Length; i++) {
					S[i].V(column * maxWidth, row * maxHeight, S[i].W, S[i].BE);
					right = Math.Max(right, S[i].NE);
					bottom = Math.Max(bottom, S[i].PE);
					column++;
					if (column >= columns) {
						row++;
						column = 0;
					}
				}
			}
			else {
				for (int i = 0; i < S.Length; i++) {
					S[i].V(column * maxWidth, row * maxHeight, S[i].W, S[i].BE);
					right = Math.Max(right, S[i].NE);
					bottom = Math.Max(bottom, S[i].PE);
					row++;
					if (row >= rows) {
						column++;
						row = 0;
					}
				}
			}
			if (P != null)
				P.V(0d, 0d, right, bottom);
			T[0] = rows;
			T[1] = columns;
		}
		/// <summary>
		/// Returns the grid as an LY built from the row count first and the column count second.
		/// </summary>
		public static LY OE(JY[] S, JY P, double L) {
			int[] gridSize = new int[2];
			T(S, P, L, gridSize);
			return new LY(gridSize[0], gridSize[1]);
		}
		public static int GE(JY[] S, JY P, double L, double T, bool R, sbyte K) {
			return GE(S, P, L, T, R, K, 1);
		}
		/// <summary>
		/// Packs rectangles into rows, repositions each one and returns rowCount. K picks the goal:
		/// 2 fixes the row width at L, 1 limits the total height to T, and any other value aims at
		/// width / height = L / T. F is the alignment passed to PackRow. R asks for a narrower
		/// final layout and also selects the widening search when K is 1. P, when given, receives
		/// (0, 0, right, bottom).
		/// </summary>
		public static int GE(JY[] S, JY P, double L, double T, bool R, sbyte K, int F) {
			if (S == null || S.Length < 1) {
				if (P != null)
					P.V(0d, 0d, 0d, 0d);
				return 0;
			}
			int count = S.Length;
			double totalArea = 0d;
			double maxWidth = 0d;
			double minWidth = double.MaxValue;
			JY[] sorted = new JY[count];
			for (int i = 0; i < count; i++) {
				JY rect = S[i];
				sorted[i] = rect;
				double width = rect.W;
				double height = rect.BE;
				totalArea += width * height;
				maxWidth = Math.Max(maxWidth, width);
				minWidth = Math.Min(minWidth, width);
			}
			JVC.P((Array) sorted, 0, count, (IComparer) new EJE.DescendingSizeComparer());
			// xs, ys and the best arrays are indexed by position in sorted, not in S.
			double[] xs = new double[count];
			double[] ys = new double[count];
			double[] bestXs = new double[count];
			double[] bestYs = new double[count];
			double[] rowSize = new double[2];
			double totalHeight = 0d;
			double usedWidth = 0d;
			double bestWidth = 0d;
			double bestHeight = 0d;
			int rowCount = 0;
			int maxIterations = 50;
			// When a pass is kept, xs/ys and bestXs/bestYs are swapped instead of copied. The next
			// pass then overwrites the old buffers while the kept positions stay in the best pair.
			double[] swap;
			if (K == 2) {
				int index = 0;
				int rows = 0;
				while (index < count) {
					// Each row gets width L and the height of its first item. When nothing fits,
					// so rowSize[0] is 0 (for example an item wider than L), that item sits alone
					// at x 0 on a row of its own.
					index = PackRow(rowSize, sorted, xs, ys, new LY(L, 0d), 0d, totalHeight, index, F);
					if (rowSize[0] != 0d) {
						usedWidth = Math.Max(usedWidth, rowSize[0]);
						totalHeight += rowSize[1];
					}
					else {
						JY rect = sorted[index];
						xs[index] = 0d;
						ys[index] = totalHeight;
						index++;
						totalHeight += rect.BE;
					}
					rows++;
				}
				swap = bestXs;
				bestXs = xs;
				xs = swap;
				swap = bestYs;
				bestYs = ys;
				ys = swap;
				bestWidth = usedWidth;
				bestHeight = totalHeight;
				rowCount = rows;
			}
			else if (K == 1) {
				// Only sorted[0], the first item under DescendingSizeComparer, is checked against
				// T.
				bool hasTallItems = sorted[0].BE > T;
				if (R || hasTallItems) {
					double width = maxWidth;
					int firstRegular = 0;
					double tallWidth = 0d;
					if (hasTallItems) {
						// Items taller than T stand side by side at y 0, starting from x 0. The
						// loop stops at the first item that is not taller, and also adds that
						// item's width. startX takes that width back off, so regular rows begin
						// right after the tall items.
						for (int i = 0; i < count; i++) {
							JY rect = sorted[i];
							if (!(rect.BE > T)) {
								tallWidth += rect.W;
								break;
							}
							xs[i] = tallWidth;
							ys[i] = 0d;
							tallWidth += rect.W;
							firstRegular++;
						}
						width = tallWidth;
					}
					if (firstRegular < sorted.Length) {
						double startX = tallWidth == 0d ? 0d : tallWidth - sorted[firstRegular].W;
						int attempts = maxIterations;
						// Runs up to 50 tries: rows of fixed height T are packed into the current
						// width. The first layout that places every item within height T is kept;
						// otherwise the width grows to at least 1.1 times its value. With tall
						// items, only one row is tried per pass.
						while (attempts-- > 0) {
							totalHeight = usedWidth = 0d;
							int index = firstRegular;
							int rows = 0;
							double narrowestRow = double.MaxValue;
							LY space = new LY(width, T);
							while (index < count) {
								index = PackRow(rowSize, sorted, xs, ys, space, startX, totalHeight, index, F);
								narrowestRow = Math.Min(narrowestRow, rowSize[0]);
								usedWidth = Math.Max(usedWidth, rowSize[0]);
								totalHeight += rowSize[1];
								rows++;
								if (hasTallItems)
									break;
							}
							if (index == count && !(totalHeight > T)) {
								swap = bestXs;
								bestXs = xs;
								xs = swap;
								swap = bestYs;
								bestYs = ys;
								ys = swap;
								bestWidth = usedWidth;
								bestHeight = totalHeight;
								rowCount = rows;
								break;
							}
							if (narrowestRow < double.MaxValue)
								width = Math.Max(1.1 * width, narrowestRow);
							else
								width *= 1.1;
						}
					}
					else {
						// Every item is taller than T, so the side-by-side positions are the
						// result, as a single row.
						bestXs = xs;
						bestYs = ys;
						rowCount = 1;
					}
				}
				else {
					// Binary search on width between minWidth and maxWidth * count. A result that
					// is too tall raises the lower bound; a fitting result is kept and lowers the
					// upper bound. The search stops when high / width drops below 1.1 or after 50
					// tries.
					int attempts = maxIterations;
					double low = minWidth;
					double high = maxWidth * count;
					while (attempts-- > 0) {
						double width = (high + low) / 2d;
						totalHeight = usedWidth = 0d;
						int index = 0;
						int rows = 0;
						LY space = new LY(width, 0d);
						while (index < count) {
							index = PackRow(rowSize, sorted, xs, ys, space, 0d, totalHeight, index, F);
							if (rowSize[0] != 0d) {
								usedWidth = Math.Max(usedWidth, rowSize[0]);
								totalHeight += rowSize[1];
							}
							else {
								JY rect = sorted[index];
								xs[index] = 0d;
								ys[index] = totalHeight;
								index++;
								totalHeight += rect.BE;
							}
							rows++;
						}
						if (!(totalHeight <= T)) {
							low = width;
							continue;
						}
						swap = bestXs;
						bestXs = xs;
						xs = swap;
						swap = bestYs;
						bestYs = ys;
						ys = swap;
						bestHeight = totalHeight;
						bestWidth = usedWidth;
						rowCount = rows;
						if (high / width < 1.1)
							break;
						high = width;
					}
				}
			}
			else {
				// The start width is 0.9 * sqrt(totalArea * ratio), or maxWidth if that is larger;
				// for example, totalArea 10000 with L / T = 4 gives 180. Each pass scores max(r,
				// ratio) / min(r, ratio), where r is the packed width over height, and keeps the
				// best score. It widens by at least 10% while the result is taller than the ratio
				// wants and has more than one row.
				double ratio = L / T;
				double width = Math.Max(maxWidth, 0.9 * (ratio * Math.Sqrt(totalArea / ratio)));
				double bestDeviation = double.MaxValue;
				int attempts = maxIterations;
				bool done = false;
				while (!done && attempts-- > 0) {
					totalHeight = usedWidth = 0d;
					int index = 0;
					int rows = 0;
					double narrowestRow = double.MaxValue;
					LY space = new LY(width, 0d);
					do {
						index = PackRow(rowSize, sorted, xs, ys, space, 0d, totalHeight, index, F);
						narrowestRow = Math.Min(narrowestRow, rowSize[0]);
						usedWidth = Math.Max(usedWidth, rowSize[0]);
						totalHeight += rowSize[1];
						rows++;
					} while (index < count);
					double currentRatio = usedWidth / totalHeight;
					if (currentRatio > 0d) {
						double deviation = Math.Max(currentRatio, ratio) / Math.Min(currentRatio, ratio);
						if (deviation < bestDeviation) {
							swap = bestXs;
							bestXs = xs;
							xs = swap;
							swap = bestYs;
							bestYs = ys;
							ys = swap;
							bestDeviation = deviation;
							bestWidth = usedWidth;
							bestHeight = totalHeight;
							rowCount = rows;
						}
					}
					done = true;
					if (ratio * totalHeight > usedWidth && rows > 1) {
						done = false;
						if (narrowestRow < double.MaxValue)
							width = Math.Max(1.1 * width, narrowestRow);
						else
							width *= 1.1;
					}
				}
			}
			// Compaction bisects widths between maxWidth and bestWidth, keeping any layout no
			// taller than bestHeight. It stops when the interval is at most minWidth or after 50
			// steps; rowCount and bestWidth are not updated here.
			if (R && K != 1) {
				double upper = bestWidth;
				double lower = maxWidth;
				double width = (upper + lower) / 2d;
				for (int step = 0; step < maxIterations && upper - lower > minWidth; step++) {
					int index = 0;
					totalHeight = 0d;
					LY space = new LY(width, 0d);
					while (index < count) {
						index = PackRow(rowSize, sorted, xs, ys, space, 0d, totalHeight, index, F);
						totalHeight += rowSize[1];
					}
					if (totalHeight > bestHeight)
						lower = width;
					else {
						upper = width;
						swap = bestXs;
						bestXs = xs;
						xs = swap;
						swap = bestYs;
						bestYs = ys;
						ys = swap;
					}
					width = (upper + lower) / 2d;
				}
			}
			double right = 0d;
			double bottom = 0d;
			// Writes the kept positions; each rectangle keeps its W and BE.
			for (int i = 0; i < count; i++) {
				JY rect = sorted[i];
				double x = bestXs[i];
				double y = bestYs[i];
				rect.V(x, y, rect.W, rect.BE);
				right = Math.Max(right, x + rect.W);
				bottom = Math.Max(bottom, y + rect.BE);
			}
			if (P != null)
				P.V(0d, 0d, right, bottom);
			return rowCount;
		}
		/// <summary>
		/// Places rects from index onward into one row of width space.HE starting at (x, y), and
		/// returns the index of the first rect not placed. The row height is space.UE, or the first
		/// rect's BE when UE is 0. result[0] receives the width used and result[1] the row height,
		/// or 0 when nothing was placed. A zero width returns at once without writing result.
		/// </summary>
		private static int PackRow(double[] result, JY[] rects, double[] xs, double[] ys, LY space, double x, double y, int index, int alignment) {
			double remaining = space.HE;
			if (remaining == 0d)
				return index;
			int startIndex = index;
			JY first = rects[index];
			double rowHeight = space.UE == 0d ? first.BE : space.UE;
			while (index < rects.Length) {
				JY rect = rects[index];
				// The row stops at the first rect that is wider than the space left or taller than
				// the row; smaller rects after it are not tried.
				if (!(remaining - rect.W >= 0d) || !(rect.BE <= rowHeight))
					break;
				// If the next rect would fit on top of this one within rowHeight, the space is
				// filled as a column of sub-rows, each packed by a recursive call. The first
				// sub-row is as tall as this rect, and further sub-rows follow below it while they
				// fit. The widest sub-row's width is then taken off remaining.
				if (index < rects.Length - 1 && rects[index + 1].BE + rect.BE <= rowHeight) {
					double[] stack = new double[2];
					int stackStart = index;
					index = PackRow(stack, rects, xs, ys, new LY(remaining, rect.BE), x, y, index, alignment);
					double stackHeight = stack[1];
					double stackWidth = stack[0];
					while (index < rects.Length && stackHeight + rects[index].BE <= rowHeight) {
						double stackY = y + stackHeight;
						// Alignment 1 lets a lower sub-row reach left over earlier items of this
						// row that end above stackY; x moves back and their widths are added to
						// remaining.
						if (alignment == 1) {
							double reclaimed = 0d;
							for (int i = stackStart - 1; i > startIndex; i--) {
								if (xs[i] < x && ys[i] + rects[i].BE < stackY) {
									x = xs[i];
									reclaimed += rects[i].W;
								}
							}
							remaining += reclaimed;
						}
						index = PackRow(stack, rects, xs, ys, new LY(remaining, rects[index].BE), x, stackY, index, alignment);
						// A sub-row that placed nothing ends the column.
						if (stack[0] == 0d)
							break;
						stackWidth = Math.Max(stackWidth, stack[0]);
						stackHeight += stack[1];
					}
					remaining -= stackWidth;
				}
				else {
					xs[index] = x;
					ys[index] = y;
					// A rect shorter than the row is shifted by the whole height gap for alignment
					// 2 and by half of it for alignment 4; other values keep it at y.
					if (rect.BE < rowHeight) {
						if (alignment == 2)
							ys[index] += rowHeight - rect.BE;
						else if (alignment == 4)
							ys[index] += (rowHeight - rect.BE) / 2d;
					}
					index++;
					remaining -= rect.W;
					x += rect.W;
				}
			}
			double usedWidth = space.HE - remaining;
			result[0] = usedWidth;
			result[1] = usedWidth == 0d ? 0d : rowHeight;
			return index;
		}
		/// <summary>
		/// Row-packs rectangles toward a width/height ratio L, aligns the rows according to T and
		/// returns the number of rows. When all widths and all heights are above 95% of their
		/// maximum, the uniform grid of EJE.T is used instead and its row count is returned. Null
		/// or empty input gives 0 and a zero box.
		/// </summary>
		public static int YE(JY[] S, JY P, double L, AME T) {
			if (S == null || S.Length < 1) {
				if (P != null)
					P.V(0d, 0d, 0d, 0d);
				return 0;
			}
			double minWidth = S[0].W;
			double maxWidth = minWidth;
			double minHeight = S[0].BE;
			double maxHeight = minHeight;
			for (int i = 1; i < S.Length; i++) {
				double width = S[i].W;
				minWidth = Math.Min(minWidth, width);
				maxWidth = Math.Max(maxWidth, width);
				double height = S[i].BE;
				minHeight = Math.Min(minHeight, height);
				maxHeight = Math.Max(maxHeight, height);
			}
			if (minHeight / maxHeight > 0.95 && minWidth / maxWidth > 0.95) {
				int[] gridSize = new int[2];
				EJE.T(S, P, L, gridSize);
				return gridSize[0];
			}
			MBE items = new MBE();
			double totalArea = 0d;
			for (int i = 0; i < S.Length; i++) {
				JY rect = S[i];
				items.M((object) S[i]);
				totalArea += rect.W * rect.BE;
			}
			// DescendingRoundedSizeComparer compares MAC.S of BE first, then MAC.S of W.
			items.XE((IComparer) new EJE.DescendingRoundedSizeComparer());
			double layoutWidth = 0d;
			double layoutHeight = 0d;
			// rowLimit starts at 0.9 * sqrt(totalArea * L), or maxWidth if that is larger, as in
			// the aspect mode of GE.
			double rowLimit = Math.Max(maxWidth, 0.9 * (L * Math.Sqrt(totalArea / L)));
			double bestDeviation = double.MaxValue;
			MBE bestRows = null;
			MBE rows = new MBE();
			bool done = false;
			int iteration = 0;
			do {
				iteration++;
				double smallestOverflow = double.MaxValue;
				MBE row = new MBE();
				rows.M((object) row);
				double height = 0d;
				double width = 0d;
				double currentWidth = 0d;
				for (QEE cell = items.LE; cell != null; cell = cell.T()) {
					JY rect = (JY) cell.K;
					// A rect that would push the row past rowLimit starts a new row, unless the
					// row is still empty. smallestOverflow keeps the smallest overshooting width
					// for the next widening.
					if (currentWidth + rect.W > rowLimit && row.Count > 0) {
						smallestOverflow = Math.Min(currentWidth + rect.W, smallestOverflow);
						width = Math.Max(width, currentWidth);
						row = new MBE();
						row.M((object) rect);
						rows.M((object) row);
						currentWidth = rect.W;
					}
					else {
						row.M((object) rect);
						currentWidth += rect.W;
					}
					// row.Count is 1 right after a row opens, so height grows once per row, by the
					// BE of row.W.
					if (row.Count == 1)
						height += ((JY) row.W).BE;
					width = Math.Max(width, currentWidth);
				}
				int rowCount = rows.Count;
				double ratio = width / height;
				if (ratio > 0d) {
					double deviation = Math.Max(ratio, L) / Math.Min(ratio, L);
					if (deviation < bestDeviation) {
						bestDeviation = deviation;
						bestRows = rows;
						// A fresh list replaces rows once they become the best, so the rows.Clear
						// below cannot empty bestRows.
						rows = new MBE();
					}
				}
				done = true;
				// The loop widens while the layout is too tall for L and has more than one row.
				// Once iteration passes 50 it ends regardless, so at most 51 passes run.
				if (L * height > width && rowCount > 1) {
					done = false;
					rows.Clear();
					if (smallestOverflow < double.MaxValue)
						rowLimit = Math.Max(1.1 * rowLimit, smallestOverflow);
					else
						rowLimit *= 1.1;
				}
				if (iteration > 50)
					done = true;
			} while (!done);
			if (bestRows != null)
				rows = bestRows;
			double rowY = 0d;
			for (JU rowCursor = rows.JE(); rowCursor.O; rowCursor.G()) {
				double x = 0d;
				MBE row = (MBE) rowCursor.SE;
				for (JU cursor = row.JE(); cursor.O; cursor.G()) {
					JY rect = (JY) cursor.SE;
					rect.V(x, rowY, rect.W, rect.BE);
					x += rect.W;
				}
				layoutWidth = Math.Max(layoutWidth, x);
				// Each row is as tall as its tallest item, and rows stack in order from y 0.
				rowY += MaxHeight(row);
				layoutHeight = Math.Max(layoutHeight, rowY);
			}
			// Aligns rows according to T: 3 spreads a row's items so the row spans layoutWidth, 2
			// shifts the whole row by its slack, and 4 shifts it by half the slack. Other values
			// leave rows packed from x 0. Example for 3: layoutWidth 100 and items of 20, 30 and
			// 10 give a gap of 20 and x values 0, 40 and 90.
			switch ((int) T) {
				case 3:
					for (JU rowCursor = rows.JE(); rowCursor.O; rowCursor.G()) {
						double x = 0d;
						MBE row = (MBE) rowCursor.SE;
						// A one-item row has no gaps to spread, and Count - 1 would be zero there.
						if (row.Count <= 1)
							continue;
						double gap = (layoutWidth - TotalWidth(row)) / (row.Count - 1);
						for (QEE cell = row.LE; cell != null; cell = cell.T()) {
							JY rect = (JY) cell.K;
							rect.V(x, rect.G, rect.W, rect.BE);
							x += rect.W + gap;
						}
					}
					break;
				case 2:
					for (JU rowCursor = rows.JE(); rowCursor.O; rowCursor.G()) {
						MBE row = (MBE) rowCursor.SE;
						double offset = layoutWidth - TotalWidth(row);
						for (QEE cell = row.LE; cell != null; cell = cell.T()) {
							JY rect = (JY) cell.K;
							rect.V(rect.O + offset, rect.G, rect.W, rect.BE);
						}
					}
					break;
				case 4:
					for (JU rowCursor = rows.JE(); rowCursor.O; rowCursor.G()) {
						MBE row = (MBE) rowCursor.SE;
						double offset = (layoutWidth - TotalWidth(row)) / 2d;
						for (QEE cell = row.LE; cell != null; cell = cell.T()) {
							JY rect = (JY) cell.K;
							rect.V(rect.O + offset, rect.G, rect.W, rect.BE);
						}
					}
					break;
			}
			if (P != null)
				P.V(0d, 0d, layoutWidth, layoutHeight);
			return rows.Count;
		}
		private static double MaxHeight(MBE row) {
			double height = 0d;
			for (QEE cell = row.LE; cell != null; cell = cell.T())
				height = Math.Max(((JY) cell.K).BE, height);
			return height;
		}
		private static double TotalWidth(MBE row) {
			double width = 0d;
			for (QEE cell = row.LE; cell != null; cell = cell.T())
				width += ((JY) cell.K).W;
			return width;
		}
		/// <summary>
		/// Takes points from S.IN(P) with BE until points.G holds. It returns true at the first
		/// consecutive pair for which L.D holds, and false when every pair fails.
		/// </summary>
		public static bool WE(FZE S, ABE P, JY L) {
			MBE points = S.IN(P);
			RY previous = (RY) points.BE();
			while (!points.G) {
				RY current = (RY) points.BE();
				if (L.D(previous.S, previous.P, current.S, current.P))
					return true;
				previous = current;
			}
			return false;
		}
		public static void XE(FZE S, KZE P) {
			for (REE nodes = S.IS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				FQE layout = P.IC(node);
				if (layout != null) {
					S.IC(node);
					S.TN(node, layout.F, layout.V);
					S.RN(node, layout.R, layout.K);
				}
				RQE[] sourceLabels = P.QC(node);
				RQE[] targetLabels = S.QC(node);
				if (sourceLabels == null || targetLabels == null)
					continue;
				// Only the first min(sourceLabels.Length, targetLabels.Length) labels are copied.
				for (int i = 0; i < sourceLabels.Length && i < targetLabels.Length; i++) {
					targetLabels[i].F = sourceLabels[i].F;
					targetLabels[i].K.NS(sourceLabels[i].K);
				}
			}
			for (YBE edges = S.ZS(); edges.O; edges.G()) {
				ABE edge = edges.PE;
				NQE sourcePath = P.ZC(edge);
				if (sourcePath != null) {
					NQE targetPath = S.ZC(edge);
					targetPath.I = sourcePath.I;
					targetPath.Z = sourcePath.Z;
					// With a different bend count, the target is cleared through V and refilled
					// through F; with the same count, each bend is overwritten in place through K.
					if (targetPath.T() != sourcePath.T()) {
						targetPath.V();
						for (int i = 0; i < sourcePath.T(); i++) {
							RY bend = sourcePath.R(i);
							targetPath.F(bend.T, bend.R);
						}
					}
					else {
						for (int i = 0; i < sourcePath.T(); i++) {
							RY bend = sourcePath.R(i);
							targetPath.K(i, bend.T, bend.R);
						}
					}
				}
				UQE[] sourceLabels = P.MC(edge);
				UQE[] targetLabels = S.MC(edge);
				if (sourceLabels == null || targetLabels == null)
					continue;
				for (int i = 0; i < sourceLabels.Length && i < targetLabels.Length; i++) {
					targetLabels[i].F = sourceLabels[i].F;
					targetLabels[i].K.NS(sourceLabels[i].K);
				}
			}
		}
		/// <summary>
		/// Aligns the nodes in P along one axis: with T set it works on the K and V values,
		/// otherwise on R and F. min, max and totalSize cover the group. The reference node L, when
		/// given, replaces the group extent for the end (1), center (0) and start (-1) cases; case
		/// 2 ignores L. Groups of one node or none are left alone.
		/// </summary>
		public static void BS(FZE S, VSE P, KSE L, bool T, ZME R) {
			if (P.Count <= 1)
				return;
			double min = double.MaxValue;
			double max = double.MinValue;
			double totalSize = 0d;
			for (REE nodes = P.OS(); nodes.O; nodes.G()) {
				KSE node = nodes.RE;
				FQE layout = S.IC(node);
				if (T) {
					totalSize += layout.V;
					min = Math.Min(min, layout.K);
					max = Math.Max(max, layout.K + layout.V);
				}
				else {
					totalSize += layout.F;
					min = Math.Min(min, layout.R);
					max = Math.Max(max, layout.R + layout.F);
				}
			}
			FQE reference = L != null ? S.IC(L) : null;
			switch ((sbyte) R) {
				case 1:
				{
					if (T) {
						double bottom = reference != null ? reference.K + reference.V : max;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(layout.R, bottom - layout.V);
						}
					}
					else {
						double right = reference != null ? reference.R + reference.F : max;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(right - layout.F, layout.K);
						}
					}
					break;
				}
				case 2:
				{
					// Case 2 sorts P by node center, starts at the position of S.IC(P.GS()) and
					// places each node after the previous one plus an equal gap. Example: a group
					// spanning 0 to 100 with sizes 10, 20 and 10 leaves 60 free, so the gap is 30.
					// When the sizes fill or exceed the extent, the gap is 0.
					P.XE((IComparer) new EJE.CenterComparer(S, T));
					double freeSpace = max - min - totalSize;
					double gap = freeSpace <= 0d ? 0d : freeSpace / (P.Count - 1);
					if (T) {
						double y = S.IC(P.GS()).K;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(layout.R, y);
							y += layout.V + gap;
						}
					}
					else {
						double x = S.IC(P.GS()).R;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(x, layout.K);
							x += layout.F + gap;
						}
					}
					break;
				}
				case 0:
				{
					if (T) {
						double center = reference != null ? reference.K + reference.V * 0.5 : (min + max) * 0.5;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(layout.R, center - layout.V * 0.5);
						}
					}
					else {
						double center = reference != null ? reference.R + reference.F * 0.5 : (min + max) * 0.5;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(center - layout.F * 0.5, layout.K);
						}
					}
					break;
				}
				case -1:
				{
					if (T) {
						double top = reference != null ? reference.K : min;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(layout.R, top);
						}
					}
					else {
						double left = reference != null ? reference.R : min;
						for (REE nodes = P.OS(); nodes.O; nodes.G()) {
							FQE layout = S.IC(nodes.RE);
							layout.I(left, layout.K);
						}
					}
					break;
				}
			}
		}
		/// <summary>
		/// Returns true if any of the six values QE, ME, HE, UE, OE or GE of S is NaN.
		/// </summary>
		internal static bool T(TY S) {
			return double.IsNaN(S.QE) || double.IsNaN(S.ME) || double.IsNaN(S.HE) || double.IsNaN(S.UE) || double.IsNaN(S.OE) || double.IsNaN(S.GE);
		}
		/// <summary>
		/// When S.GE is positive, calls S.YE with the negated OE and GE values, restores BS to its
		/// earlier value and returns true. Otherwise S is left alone and false is returned.
		/// </summary>
		public static bool ES(TY S) {
			double height = S.GE;
			if (height > 0d) {
				RY anchor = S.BS;
				S.YE(-S.OE, -height);
				S.BS = anchor;
				return true;
			}
			return false;
		}
		/// <summary>
		/// Orders by BE, then by W, each time comparing the second argument against the first.
		/// </summary>
		private sealed class DescendingSizeComparer : IComparer {
			public int Compare(object o1, object o2) {
				JY first = (JY) o1;
				JY second = (JY) o2;
				int result = TLE.I(second.BE, first.BE);
				if (result == 0)
					return TLE.I(second.W, first.W);
				return result;
			}
		}
		private sealed class DescendingRoundedSizeComparer : IComparer {
			public int Compare(object a, object b) {
				JY first = (JY) a;
				JY second = (JY) b;
				int result = TLE.I(MAC.S(second.BE), MAC.S(first.BE));
				if (result == 0)
					return TLE.I(MAC.S(second.W), MAC.S(first.W));
				return result;
			}
		}
		/// <summary>
		/// Orders nodes by the center of their layout on the chosen axis: K + V / 2 when vertical,
		/// otherwise R + F / 2.
		/// </summary>
		private sealed class CenterComparer : IComparer {
			private readonly FZE graph;
			private readonly bool vertical;
			public CenterComparer(FZE graph, bool vertical) {
				this.graph = graph;
				this.vertical = vertical;
			}
			public int Compare(object o1, object o2) {
				FQE first = graph.IC(o1);
				FQE second = graph.IC(o2);
				if (vertical)
					return TLE.I(first.K + first.V * 0.5, second.K + second.V * 0.5);
				return TLE.I(first.R + first.F * 0.5, second.R + second.F * 0.5);
			}
		}
	}
}
