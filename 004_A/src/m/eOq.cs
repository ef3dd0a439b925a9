using System;
using System.Collections;

namespace m
{
	///<summary>
	/// Default ordering of the graph elements that is used for iterating over them.
	///</summary>	
	///<remarks>
	/// The ordering is the same as the Graph instance's internal order of nodes.
	/// See <seealso cref="zaldaNia.jalsaTro.Algorithms.Graph"/> for details.
	///</remarks>
	internal class eOq : eOB
	{
		internal eOq()
		{
		}
		
		internal eOq(zaldaNia.jalsaTro.Algorithms.Graph graph) : base(graph)
		{
		}
		
		protected override void Fu()
		{
		}
		
		/// <summary>
		/// This walks the adjacent edges from v.YV(). y() returns the current edge before
		/// advancing.
		/// </summary>
		private sealed class AdjacentIterator : Wq
		{
			internal Wm cursor;
			private readonly WC node;
			public AdjacentIterator(WC v)
			{
				node = v;
				cursor = v.YV();
			}
			public bool s
			{
				get { return cursor.Q; }
			}
			public object y()
			{
				Wv result = cursor.M;
				cursor.L();
				return result;
			}
			/// <summary>
			/// Removal is not supported and always throws.
			/// </summary>
			public void F()
			{
				//Cannot remove anything from the ordering!
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
		internal override Wq LB(WC v)
		{
			return new AdjacentIterator(v);
		}
		
		private sealed class NodeIterator : Wq
		{
			internal WB cursor;
			private readonly eOq owner;
			public NodeIterator(eOq enclosing)
			{
				owner = enclosing;
				cursor = owner.Y.VD();
			}
			public bool s
			{
				get { return cursor.Q; }
			}
			public object y()
			{
				WC result = cursor.f;
				cursor.L();
				return result;
			}
			public void F()
			{
				//Cannot remove anything from the ordering!
				throw new System.NotSupportedException("You cannot remove an element from a tree ordering!");
			}
		}
		internal override Wq FV()
		{
			return new NodeIterator(this);
		}
	}
	
	///<summary>
	/// Ordering of the nodes that follows a predefined sequence.
	///</summary>	
	///<remarks>
	/// Each instance of this class arranges a predefined nodeOrder.
	/// Without a sequence, the graph's internal order of nodes is used.
	///</remarks>
	internal sealed class eOG : eOq
	{
		internal WC[] L;
		
		public eOG()
		{
			L = null;
		}
		
		protected override void Fu()
		{
		}
		
		private sealed class SequenceIterator : Wq
		{
			internal int index;
			private readonly eOG owner;
			
			public SequenceIterator(eOG enclosing)
			{
				owner = enclosing;
				index = 0;
			}
			public bool s
			{
				// This needs L to be non-null. FV only creates this iterator in that case.
				get { return index < owner.L.Length; }
			}
			public object y()
			{
				// The index is advanced first, and the element before the new index is returned.
				++index;
				return owner.L[index - 1];
			}
			/// <summary>
			/// Removal does nothing here and does not throw.
			/// </summary>
			public void F()
			{
				//Remove not supported
			}
		}
		internal override Wq FV()
		{
			// Without a predefined sequence, the graph's own node order from the base class is
			// used.
			if (L == null)
				return base.FV();
			else
				return new SequenceIterator(this);
		}
	}
	
	internal sealed class eOz : System.Collections.IComparer
	{
		private TK graphInfo;
		private DT crossingEdges;
		
		public eOz(TK graphInfo, DT crossingEdges)
		{
			this.graphInfo = graphInfo;
			this.crossingEdges = crossingEdges;
		}
		public int Compare(object o1, object o2)
		{
			// The score of each edge is compared, not the edge itself. Edges touching a crossing
			// edge get strongly negative scores. For example, an edge whose source is in
			// crossingEdges starts at -128. If only its target is in it, it starts at -64.
			return WD.I(count((Wv) o1), count((Wv) o2));
		}
		
		private int count(Wv e)
		{
			int res = 0;
			// The source check wins. An edge with both ends in crossingEdges gets only -128, not
			// -192.
			if (crossingEdges.eT(e.c))
			{
				res += -128;
			}
			else if (crossingEdges.eT(e.M))
			{
				res += -64;
			}
			
			// Both directions of the edge, passed as true and false, add to the same score.
			res += countEdges(TG.C(graphInfo, e, true));
			res += countEdges(TG.C(graphInfo, e, false));
			return res;
		}
		
		private int countEdges(WG edges)
		{
			int res = 0;
			
			// A null or empty list adds nothing to the score.
			if (edges != null && !edges.k)
			{
				Wq it = edges.g();
				while (it.s)
				{
					DL ei = (DL) it.y();
					
					// The base weight is -16 when ei.L is set and -4 otherwise. Each flag that is
					// present adds 1. For example, ei.L together with two flags gives -16 + 2 =
					// -14.
					int weight = 0;
					if (ei.L)
						weight = -16;
					else
						weight = -4;
					if (ei.q(De.u))
						weight -= -1;
					if (ei.q(De.E))
						weight -= -1;
					if (ei.q(De.B))
						weight -= -1;
					if (ei.q(De.V))
						weight -= -1;
					
					res = eDJ.ROR.l(weight, res, 962, '\u03F6');
				}
			}
			return res;
		}
		
		internal static string K<T0>(T0 value, short key, char salt) where T0 : class
		{
			System.ICloneable result = default(System.ICloneable);
			int counter = 0;
			int low;
			int high;
			int state = 6;
			char[] first = eTq.RGY.O;
			char[] second = eHz.yh;
			int[] third = Bv.V;
			char[] fourth = JG.yO;
			
			while (true)
			{
				switch (state)
				{
					case 6:
						counter = 0;
						state = first[244] - 48765;
						break;
					case 0:
					case 7:
						counter++;
						low = 568;
						high = 822;
						if (2466 > high - low * 3)
							state = fourth[393] - 37792;
						else
							state = third[260] - 40299;
						break;
					case 1:
						state = first[345] - 47576;
						break;
					case 2:
					case 9:
						if (((salt ^ key) - 68 ^ counter) == 0)
							state = second[170] - 9738;
						else
							state = 3;
						break;
					case 3:
						result = null;
						state = 0;
						break;
					case 4:
						result = ((string) (object) value).ToLower();
						state = second[130] - 47974;
						break;
					case 8:
						return result as string;
					case 11:
						state = 2;
						break;
					default:
						state = 6;
						break;
				}
			}
		}
	}
	
	/// Comparator for edges, with respect to the given main node,
	/// that orders the edges by the direction and length of their first bend segments.
	internal sealed class emL : System.Collections.IComparer
	{
		/// the current graph structure
		internal TK graphInfo;
		/// the main node
		internal WC mainNode;
		
		public emL(TK graphInfo, WC anOrth)
		{
			this.graphInfo = graphInfo;
			mainNode = anOrth;
		}
		public int Compare(object o1, object o2)
		{
			int dim1, dim2, idx;
			double l1, l2;
			
			Wv n1 = (Wv) o1;
			Wv n2 = (Wv) o2;
			
			// fwd tells whether mainNode is the source. If so, the bends are read from index 0
			// upward; otherwise they are read from the last index downward, so b1 is always the
			// bend at mainNode.
			bool fwd1 = (object) mainNode == (object) n1.c;
			bool fwd2 = (object) mainNode == (object) n2.c;
			
			eB orthE1 = graphInfo.wo(n1);
			dim1 = orthE1.u;
			// With exactly two bends there is no third point, so the check on a third bend is
			// skipped and longer stays false.
			bool toEnd1 = (dim1 == 2);
			//bend indices
			idx = fwd1 ? 0 : dim1 - 1;
			
			ex b1 = (ex) orthE1.A(idx);
			idx += fwd1 ? 1 : -1;
			ex b2 = (ex) orthE1.A(idx);
			
			bool horizontal1 = isHorizontal(b1, b2);
			bool longer1 = false;
			ex b3;
			if (!toEnd1)
			{
				idx += fwd1 ? 1 : -1;
				b3 = (ex) orthE1.A(idx);
				longer1 = isLonger(b1, b2, b3);
			}
			
			eB orthE2 = graphInfo.wo(n2);
			dim2 = orthE2.u;
			bool toEnd2 = (dim2 == 2);
			
			idx = fwd2 ? 0 : dim2 - 1;
			
			ex c1 = (ex) orthE2.A(idx);
			idx += fwd2 ? 1 : -1;
			ex c2 = (ex) orthE2.A(idx);
			
			bool horizontal2 = isHorizontal(c1, c2);
			bool longer2 = false;
			if (!toEnd2)
			{
				idx += fwd2 ? 1 : -1;
				ex c3 = (ex) orthE2.A(idx);
				longer2 = isLonger(c1, c2, c3);
			}
			
			//system with "to end"s
			if (toEnd1 && toEnd2)
			{
				// Two direct edges with different orientations count as equal. Those with the same
				// orientation are ordered by the coordinate across their first segment.
				if (horizontal1 != horizontal2)
				{
					return 0;
				}
				double bCoord = horizontal1 ? b1.y : b1.w;
				double cCoord = horizontal2 ? c1.y : c1.w;
				if (bCoord < cCoord)
				{
					return -1;
				}
				else if (bCoord > cCoord)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			// When only one edge is direct, its place depends on whether the other edge is longer.
			if (toEnd1)
			{
				if (!longer2)
				{
					return -1;
				}
				else
				{
					return 1;
				}
			}
			if (toEnd2)
			{
				if (!longer1)
				{
					return 1;
				}
				else
				{
					return -1;
				}
			}
			
			//both bends are >2, long edges on the way
			if (longer1 && !longer2)
				return -1;
			if (!longer1)
				if (longer2)
					return 1;
			
			// This point is reached only when longer1 == longer2. Longer edges are ordered by
			// ascending distance from mainNode, the others by descending distance.
			l1 = lengthVectorTo(b2, horizontal1);
			l2 = lengthVectorTo(c2, horizontal2);
			
			if (longer1)
			{
				if (l1 < l2)
				{
					return -1;
				}
				else if (l1 > l2)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
			else
			{
				if (l2 < l1)
				{
					return -1;
				}
				else if (l2 > l1)
				{
					return 1;
				}
				else
				{
					return 0;
				}
			}
		}
		
		/// <summary>
		/// A horizontal first segment is measured along w from mainNode, a vertical one along y.
		/// </summary>
		private double lengthVectorTo(ex b, bool horizontal)
		{
			if (horizontal)
				return iB.Wj.W(b.w - graphInfo.m(mainNode), '\u038E', 999);
			else
				return System.Math.Abs(b.y - graphInfo.w(mainNode));
		}
		
		private bool isLonger(ex ne, ex f, ex t)
		{
			if (iB.Wj.W(ne.y - f.y, '\u01C6', 431) < iB.Wj.W(ne.w - f.w, '\u0380', 1001))
			{
				return t.y <= f.y;
			}
			else
			{
				return t.w <= f.w;
			}
		}
		
		private bool isHorizontal(ex ne, ex f)
		{
			return iB.Wj.W(ne.y - f.y, '\u02DC', 693) < System.Math.Abs(ne.w - f.w);
		}
	}
	
	/// A sweep line that holds the regular segments of edges, sorted by their main coordinates,
	/// as well as near segments and two sets of estimated coordinates (left and right).
	internal sealed class emW : xi
	{
		/// The set of regular line segments belonging to this segment sweep line.
		/// The regular segments are sorted in ascending order by their main coordinates.
		private eB regEdgeSegs;
		
		/// The estimated coordinates, set 0 is left and set 1 is right.
		private eB[] estimatedCoords;
		
		private bool marked;
		
		/// The near segments, sorted in ascending order by their main coordinates.
		private eB nearSegments;
		
		/// determines whether the set of near segments was created by this sweep line.
		private bool ownsNearSegments;
		
		private int cachedCoordCount = -1;
		
		public emW(double typeLow, double typeHigh, double constSegCoordLow, double constSegCoordHigh, bool orthDir) : base(typeLow, typeHigh, constSegCoordLow, constSegCoordHigh, orthDir)
		{
			estimatedCoords = new eB[2];
		}
		
		/// Insert the given regular segment (formed by its both ends and its owner edge) efficiently,
		/// sorted by its main coordinate.
		public void J(Wv e, double coord, double from, double to)
		{
			// Coordinates outside [z(), q()] are ignored silently, so a segment that lies off this
			// sweep line is never stored.
			if (coord < z() || coord > q())
			{
				return;
			}
			
			double low = eTi.m(from, to, '\u01DF', '\u01E3');
			to = eWG.L(from, to, 641, 748);
			from = low;
			// The ends are clamped to [u(), w()], so a stored segment never reaches past the
			// bounds of this sweep line.
			if (from < u())
			{
				from = u();
			}
			if (to > w())
			{
				to = w();
			}
			
			emW.RAh regSeg = null;
			if (regEdgeSegs == null)
			{
				regEdgeSegs = new eB();
				regSeg = new emW.RAh(e, coord, from, to);
				regEdgeSegs.Add(regSeg);
				return;
			}
			
			// The list stays sorted ascending by main coordinate. A new segment goes before the
			// first one with a larger coordinate. If the same edge already has a segment at the
			// same coordinate, nothing is added, so repeated calls leave one entry.
			bool done = false;
			eO cell = regEdgeSegs.L;
			while (cell != null && !done)
			{
				double current = ((emW.RAh) cell.E).i;
				if (current < coord)
				{
					cell = regEdgeSegs.m(cell);
				}
				else if (current != coord)
				{
					regSeg = new emW.RAh(e, coord, from, to);
					cell = regEdgeSegs.H(regSeg, cell);
					done = true;
				}
				else if ((object) ((emW.RAh) cell.E).j == (object) e)
				{
					done = true;
				}
				else
				{
					cell = regEdgeSegs.m(cell);
				}
			}
			// No larger coordinate was found, so the segment belongs at the tail.
			if (!done)
			{
				regSeg = new emW.RAh(e, coord, from, to);
				regEdgeSegs.Add(regSeg);
			}
		}
		
		/// Print all segments.
		public void A()
		{
			if (regEdgeSegs != null)
			{
				eOe.a(660, '\u02EA').WriteLine(yJ.RRz.V<object, object>("rp = ", this, 621, 610));
				eU c = regEdgeSegs.L();
				while (c.Q)
				{
					eDJ.u<string, System.IO.TextWriter>(eOe.a(880, '\u030E'), yJ.RRz.V<object, object>("  reg seg = ", (emW.RAh) c.F, 477, 466), '\u0223', 632);
					c.L();
				}
			}
		}
		
		/// Return a cursor over the regular segments of this sweep-line.
		public eU Vu()
		{
			if (regEdgeSegs != null)
			{
				return regEdgeSegs.L();
			}
			return null;
		}
		
		/// Remove an arbitrary regular segment (formed by its both ends and its line coordinate)
		/// on this sweep-line (efficient for all parameters to filter).
		public void Pd(double coord, bool coordOrth)
		{
			if (regEdgeSegs != null)
			{
				double fromO = u();
				double toO = w();
				bool done = false;
				for (eU c = regEdgeSegs.L(); c.Q && !done; c.L())
				{
					emW.RAh currRegSeg = (emW.RAh) c.F;
					// Only segments whose stored end equals the bound of this sweep line are
					// candidates. coordOrth selects the start (g against u()) or the end (N
					// against w()). At most one segment is removed.
					bool handle = coordOrth ? currRegSeg.g == fromO : currRegSeg.N == toO;
					
					if (handle)
					{
						if (coord == currRegSeg.i)
						{
							regEdgeSegs.RemoveAt(c);
							done = true;
						}
					}
				}
			}
		}
		
		/// Remove the given regular segment (formed by its both ends and its line coordinate)
		/// on this sweep-line (efficient).
		public void hO(Wv e, double coord, bool coordOrth)
		{
			if (regEdgeSegs != null)
			{
				double from = u();
				double to = w();
				bool done = false;
				for (eU c = regEdgeSegs.L(); c.Q && !done; c.L())
				{
					emW.RAh currRegSeg = (emW.RAh) c.F;
					bool handle = coordOrth ? currRegSeg.g == from : currRegSeg.N == to;
					if (handle)
					{
						if ((object) e == (object) currRegSeg.j)
						{
							if (coord == currRegSeg.i)
							{
								regEdgeSegs.RemoveAt(c);
								done = true;
							}
						}
					}
				}
			}
		}
		
		/// Remove the given regular segment claimed to be in this sweep-line.
		public void b(emW.RAh regSeg)
		{
			if (regEdgeSegs != null)
			{
				bool done = false;
				for (eU c = regEdgeSegs.L(); c.Q && !done; c.L())
				{
					emW.RAh currRegSeg = (emW.RAh) c.F;
					
					// Matching is by reference, so an equal copy is not removed.
					if (currRegSeg == regSeg)
					{
						regEdgeSegs.RemoveAt(c);
						done = true;
					}
				}
			}
		}
		
		/// Return the given regular segment (formed by its owner edge and one of its ends)
		/// on this sweep-line.
		public emW.RAh Pd(Wv e, bool coordOrth)
		{
			if (regEdgeSegs != null)
			{
				// The candidates are filtered the same way as in removal. The first match is
				// returned, or null.
				emW.RAh ret = null;
				double fromO = u();
				double toO = w();
				bool done = false;
				for (eU c = regEdgeSegs.L(); c.Q && !done; c.L())
				{
					emW.RAh currRegSeg = (emW.RAh) c.F;
					bool handle = coordOrth ? currRegSeg.g == fromO : currRegSeg.N == toO;
					
					if (handle)
					{
						if ((object) e == (object) currRegSeg.j)
						{
							ret = currRegSeg;
							done = true;
						}
					}
				}
				
				return ret;
			}
			return null;
		}
		
		/// Return the given regular segment (formed by its owner edge)
		/// on this sweep-line.
		public emW.RAh a(Wv e)
		{
			if (regEdgeSegs != null)
			{
				emW.RAh ret = null;
				u();
				w();
				// The scan has no early exit, so the last segment of e in list order is returned.
				for (eU c = regEdgeSegs.L(); c.Q; c.L())
				{
					emW.RAh currRegSeg = (emW.RAh) c.F;
					
					if ((object) e == (object) currRegSeg.j)
					{
						ret = currRegSeg;
					}
				}
				
				return ret;
			}
			return null;
		}
		
		/// Update the given regular segment (formed by its owner edge)
		/// on this sweep-line.
		public void hO(emW.RAh old, ex itFrom, ex itTo)
		{
			if (regEdgeSegs != null)
			{
				double main_Renamed_Even;
				double aux;
				// sr selects which axis of the two bend points gives the segment ends.
				if (!sr)
				{
					main_Renamed_Even = eTi.m(itFrom.y, itTo.y, '\u012C', '\u0110');
					aux = eWG.L(itFrom.y, itTo.y, 900, 1001);
				}
				else
				{
					main_Renamed_Even = eTi.m(itFrom.w, itTo.w, '\u0394', '\u03A8');
					aux = eWG.L(itFrom.w, itTo.w, 94, 51);
				}
				main_Renamed_Even = eWG.L(main_Renamed_Even, u(), 331, 294);
				aux = eTi.m(aux, w(), '\u02C2', '\u02FE');
				// The main coordinate is kept and the object is replaced in place, so the list
				// order stays valid without re-sorting.
				emW.RAh regSeg = new emW.RAh(old.j, old.i, main_Renamed_Even, aux);
				
				bool done = false;
				eO handle = regEdgeSegs.L;
				while (handle != null && !done)
				{
					if (handle.E == (object) old)
					{
						handle.E = regSeg;
						done = true;
					}
					else
					{
						handle = regEdgeSegs.m(handle);
					}
				}
			}
		}
		
		/// Move the given regular segment on this sweep-line to the new main coordinate,
		/// keeping the segments sorted.
		public void Pd(emW.RAh old, double newCoord)
		{
			if (regEdgeSegs == null)
			{
				return;
			}
			if (newCoord < z() || newCoord > q())
			{
				return;
			}
			if (newCoord == old.i)
			{
				return;
			}
			
			// Moving to a smaller coordinate inserts first and removes afterwards. The old cell
			// lies after the insertion point, so the second scan starts there and finds it.
			bool done = false;
			eO cell;
			if (newCoord < old.i)
			{
				cell = regEdgeSegs.L;
				while (cell != null && !done)
				{
					double current = ((emW.RAh) cell.E).i;
					if (current < newCoord)
					{
						cell = regEdgeSegs.m(cell);
					}
					else if (current != newCoord)
					{
						old.q(newCoord);
						regEdgeSegs.H(old, cell);
						done = true;
					}
					else if ((object) ((emW.RAh) cell.E).j == (object) old.j)
					{
						done = true;
					}
					else
					{
						cell = regEdgeSegs.m(cell);
					}
				}
				
				// This removes the segment's old cell, found by reference after the insertion
				// point.
				done = false;
				while (cell != null && !done)
				{
					emW.RAh currRegSeg = (emW.RAh) cell.E;
					if ((object) currRegSeg != (object) old)
					{
						cell = regEdgeSegs.m(cell);
					}
					else
					{
						regEdgeSegs.cS(cell);
						done = true;
					}
				}
			}
			else
			{
				cell = regEdgeSegs.L;
				while (cell != null && !done)
				{
					emW.RAh currRegSeg = (emW.RAh) cell.E;
					if (currRegSeg != old)
					{
						cell = regEdgeSegs.m(cell);
					}
					else
					{
						regEdgeSegs.cS(cell);
						done = true;
					}
				}
				
				done = false;
				while (cell != null && !done)
				{
					double current = ((emW.RAh) cell.E).i;
					if (current < newCoord)
					{
						cell = regEdgeSegs.m(cell);
					}
					else if (current != newCoord)
					{
						old.q(newCoord);
						cell = regEdgeSegs.H(old, cell);
						done = true;
					}
					else if ((object) ((emW.RAh) cell.E).j == (object) old.j)
					{
						done = true;
					}
					else
					{
						cell = regEdgeSegs.m(cell);
					}
				}
				// Every remaining coordinate is smaller, so the segment is appended at the tail.
				if (!done)
				{
					old.q(newCoord);
					regEdgeSegs.Add(old);
				}
			}
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double c()
		{
			// An empty or absent list gives NaN, so callers must test for NaN before comparing.
			if (regEdgeSegs == null || regEdgeSegs.k)
			{
				return System.Double.NaN;
			}
			// The list is sorted, so this end gives the smallest or largest main coordinate.
			emW.RAh seg = (emW.RAh) regEdgeSegs.V;
			return seg.i;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public double f()
		{
			if (regEdgeSegs == null || regEdgeSegs.k)
			{
				return System.Double.NaN;
			}
			emW.RAh seg = (emW.RAh) regEdgeSegs.S;
			return seg.i;
		}
		
		/// Return the number of estimated coordinates for the left or right set
		/// available in this sweep-line.
		public int d(bool left)
		{
			// Set index 0 is left and 1 is right. An absent set counts as 0.
			int set = left ? 0 : 1;
			
			if (estimatedCoords[set] == null)
			{
				return 0;
			}
			
			return estimatedCoords[set].u;
		}
		
		/// Create an estimated coordinate (for left or right).
		public emW.RAl hO(double coordValue, double length, bool left)
		{
			int set = left ? 0 : 1;
			
			if (estimatedCoords[set] == null)
			{
				estimatedCoords[set] = new eB();
			}
			emW.RAl est = new emW.RAl(coordValue, length);
			estimatedCoords[set].Add(est);
			return est;
		}
		
		/// Remove the first estimated coordinate with the given value from each set.
		public void a(double oldCoord)
		{
			for (int set = 0; set < 2; ++set)
			{
				if (estimatedCoords[set] == null)
				{
					continue;
				}
				// Only the first match in each set is removed, so duplicate values need repeated
				// calls.
				for (eU cIt = estimatedCoords[set].L(); cIt.Q; cIt.L())
				{
					emW.RAl estCoord = (emW.RAl) cIt.F;
					if (oldCoord == estCoord.f)
					{
						estimatedCoords[set].RemoveAt(cIt);
						break;
					}
				}
			}
		}
		
		/// Return the left or right set of estimated coordinates.
		public eB c(bool left)
		{
			int set = left ? 0 : 1;
			return estimatedCoords[set];
		}
		
		/// Print the left or right set of estimated coordinates.
		public void a(bool left)
		{
			eDJ.u<string, System.IO.TextWriter>(eOe.a(340, '\u012A'), "____DEBUG_printEstCoordsSpaceInfos()", '3', 104);
			int set = left ? 0 : 1;
			if (estimatedCoords[set] == null)
			{
				eDJ.u<string, System.IO.TextWriter>(eOe.a(186, '\u00C4'), eLf.RcF.D<object, object, object>("  no estimated coords[", (object) set, "] available", 464, 504), '\u00FC', 167);
				return;
			}
			System.IO.TextWriter writer = eOe.a(305, '\u014F');
			object[] parts = new object[4];
			parts[0] = "  estimated coords[";
			parts[1] = set;
			parts[2] = "] = ";
			parts[3] = estimatedCoords[set];
			writer.WriteLine(string.Concat(parts));
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public bool d()
		{
			return marked;
		}
		
		[System.Runtime.CompilerServices.SpecialName]
		public void e(bool value)
		{
			marked = value;
		}
		
		/// Clear the left or right set of estimated coordinates.
		public void b(bool left)
		{
			int set = left ? 0 : 1;
			if (estimatedCoords[set] != null)
			{
				estimatedCoords[set].Clear();
			}
		}
		
		/// Insert a copy of the given segment, clipped to this sweep-line, into the near segments,
		/// sorted by its main coordinate.
		public void a(emW.RAh regSeg)
		{
			// Segments whose coordinate lies outside [u(), w()], or that only touch [z(), q()] at
			// one end, are not copied.
			if (regSeg.i < u() || regSeg.i > w())
			{
				return;
			}
			if (regSeg.N <= z() || regSeg.g >= q())
			{
				return;
			}
			
			double from = eWG.L(z(), regSeg.g, 708, 681);
			double to = eTi.m(q(), regSeg.N, '\u0116', '\u012A');
			emW.RAh nearSeg = null;
			if (nearSegments == null)
			{
				nearSegments = new eB();
				nearSeg = new emW.RAh(regSeg.j, regSeg.i, from, to);
				nearSegments.Add(nearSeg);
				// Only a list created here is marked as owned, so VV clears it and leaves a shared
				// list alone.
				ownsNearSegments = true;
				return;
			}
			
			bool done = false;
			eO cell = nearSegments.L;
			while (cell != null && !done)
			{
				double current = ((emW.RAh) cell.E).i;
				if (current < regSeg.i)
				{
					cell = nearSegments.m(cell);
				}
				else if (current != regSeg.i)
				{
					nearSeg = new emW.RAh(regSeg.j, regSeg.i, from, to);
					cell = nearSegments.H(nearSeg, cell);
					done = true;
				}
				else if ((object) ((emW.RAh) cell.E).j == (object) regSeg.j)
				{
					done = true;
				}
				else
				{
					cell = nearSegments.m(cell);
				}
			}
			if (!done)
			{
				nearSeg = new emW.RAh(regSeg.j, regSeg.i, from, to);
				nearSegments.Add(nearSeg);
			}
		}
		
		/// Determine whether a near segment of another edge at the given main coordinate
		/// covers the given position.
		public bool hO(double position, double coord, Wv e)
		{
			if (nearSegments == null)
			{
				return false;
			}
			// nearSegments is sorted ascending by main coordinate, so the scan stops at the first
			// larger coordinate. Segments of e itself never count.
			bool stop = false;
			bool found = false;
			for (eU c = nearSegments.L(); c.Q && !stop; c.L())
			{
				emW.RAh seg = (emW.RAh) c.F;
				if (seg.i == coord && (object) seg.j != (object) e)
				{
					// Both ends are inclusive, so a position exactly at a segment end counts as
					// covered.
					if (position >= seg.g && position <= seg.N)
					{
						stop = true;
						found = true;
					}
				}
				else if (seg.i > coord)
				{
					stop = true;
				}
			}
			return found;
		}
		
		/// Clear the near segments if they were created by this sweep-line.
		public void VV()
		{
			if (nearSegments != null && ownsNearSegments)
			{
				nearSegments.Clear();
			}
		}
		
		/// Return the number of distinct main coordinates of the regular segments.
		public int Pd(WH first, WH second)
		{
			// The cached value is returned whenever it is not -1.
			if (cachedCoordCount != -1)
			{
				return cachedCoordCount;
			}
			int count = 0;
			// Counting relies on the ascending order. A coordinate counts only when it is larger
			// than the last one counted. For example, coordinates 1, 1, 3 give 2. The start value
			// below z() makes the first segment count.
			double last = z() - 1d;
			if (regEdgeSegs == null)
			{
				return count;
			}
			for (eU c = regEdgeSegs.L(); c.Q; c.L())
			{
				emW.RAh seg = (emW.RAh) c.F;
				if (seg.i > last)
				{
					count++;
					last = seg.i;
				}
			}
			return count;
		}
		
		/// An estimated coordinate on a sweep-line.
		internal sealed class RAl
		{
			/// the estimated coordinate on this sweep-line
			public double f;
			/// the estimated length
			public double k;
			public WC S;
			public bool Y;
			
			internal RAl(double intersection, double length)
			{
				f = intersection;
				k = length;
			}
			
			public override string ToString()
			{
				string str;
				object[] fs = new object[4];
				fs[0] = "c=";
				fs[1] = f;
				fs[2] = "/l=";
				fs[3] = k;
				str = Jy.E(fs, '\u01FA', '\u0190');
				return str;
			}
		}
		
		///Holds informations about an orthogonal edge segment within one segment sweep line.
		internal sealed class RAh
		{
			/// The edge belonging to the regular segment in the graph.
			public readonly Wv j;
			/// The current main coordinate of the regular segment, starting with the initial main coordinate.
			public double i;
			/// The start of the segment.
			public readonly double g;
			/// The end of the segment.
			public readonly double N;
			public eG M;
			internal RAh(Wv e, double aCoord, double from, double to)
			{
				j = e;
				i = aCoord;
				// g and N come from the same pair of arguments, so callers may pass the ends in
				// either order.
				double end = eWG.L(from, to, 165, 200);
				g = eTi.m(from, to, '\u032F', '\u0313');
				N = end;
			}
			
			/// Set the MainCoord of this segment.
			internal void q(double aCoord)
			{
				i = aCoord;
			}
			
			/// Return the current <tt>ListEl</tt> of the regular segment.
			[System.Runtime.CompilerServices.SpecialName]
			public eG a()
			{
				return M;
			}
			
			/// Set the current <tt>ListEl</tt> of the regular segment.
			[System.Runtime.CompilerServices.SpecialName]
			public void a(eG aMsList)
			{
				M = aMsList;
			}
			
			/// For debug.
			public override string ToString()
			{
				object[] at = new object[9];
				at[0] = "[e=";
				at[1] = j;
				at[2] = "; coord=";
				at[3] = i;
				at[4] = "; from=";
				at[5] = g;
				at[6] = "; to=";
				at[7] = N;
				at[8] = "]";
				return Jy.E(at, '\u02F6', '\u029C');
			}
		}
	}

	///<summary>
	/// A simple cache whose keys are list cells.
	///</summary>	
	internal sealed class emT : Tp
	{
		private TO cache;
		
		/// Create a new cache.
		public emT()
		{
			cache = new TO();
		}
		
		public override bool gh(object o)
		{
			// Only list cells of type eG are accepted as keys.
			if (o is eG)
				return true;
			return false;
		}
		
		/// Standard cache accessor.
		public override object U(object objKey)
		{
			return cache.Pz(objKey);
		}
		
		/// Store the given object for the given key.
		public void H(eG n, object anObject)
		{
			cache.V(n, anObject);
		}
	}
}
