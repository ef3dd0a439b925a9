/*
 * Reroutes edges whose two endpoints carry the same layer id. Y takes them out of graph H into
 * bsa. a(int) adds a one-by-one helper node a layer above and below each edge's source and grows
 * the layer list to fit. IO(eB) later removes those helpers, prunes empty layers and renumbers.
 * a(eB) gives every stored edge a track index per layer side. JN turns those indices into bend
 * points, and G puts the edges back into H. The calls depend on one another in that order, and RGG
 * sorts a node's edge lists by port side before routing.
 */
using System;
using System.Collections;
using Tuple = zaldaNia.jalsaTro.Algorithms.Util.Tuple;

namespace m
{
	internal sealed partial class eWm
	{
		/// <summary>
		/// Per-node port data: two ints, four ints and two WC slots. JN uses q[1] as a helper node
		/// whose position and width bound a track region, then removes it from the graph.
		/// </summary>
		internal sealed class RGF : av.KB
		{
			internal int[] j;

			internal int[] G;

			internal WC[] q;

			public RGF(DW layout)
				: base(layout)
			{
				j = new int[2];
				G = new int[4];
				q = new WC[2];
			}
		}

		/// <summary>
		/// Orders the edges meeting one node on one port side. H must be called first to set the
		/// node, side and orientation that Compare reads.
		/// </summary>
		internal sealed class RGG : IComparer, WD.pv
		{
			private WC node;

			private int side;

			private int rotation;

			private int nodeLayer;

			private bool swapped;

			private bool flipped;

			private WH layers;

			private readonly eWm owner;

			internal RGG(eWm owner, WH layers)
			{
				this.owner = owner;
				this.layers = layers;
			}

			/// <summary>
			/// The slot gives side = slot / 3, and slots 4 to 10 are flipped, with rotation 2. For
			/// example, slot 6 gives side 2, flipped, swapped. Slot 3 gives side 1, not flipped,
			/// not swapped. A slot missing from the switch keeps the previous swapped value.
			/// </summary>
			internal void H(WC target, int slot)
			{
				node = target;
				nodeLayer = layers.L(node);
				side = slot / 3;
				flipped = slot > 3 && slot < 11;
				rotation = flipped ? 2 : 0;
				switch (slot)
				{
				case 2:
				case 6:
				case 9:
				case 11:
					swapped = true;
					break;
				case 0:
				case 3:
				case 5:
				case 8:
					swapped = false;
					break;
				}
			}

			public int Compare(object first, object second)
			{
				// Swapping the arguments up front reverses the whole ordering for the swapped
				// slots.
				if (swapped)
				{
					object temp = second;
					second = first;
					first = temp;
				}
				Wv edge1 = (Wv)first;
				Wv edge2 = (Wv)second;
				WC other1;
				int direction1;
				ex point1;
				bool crossing1;
				// When the node is the edge's source (c), the far end is M and the constraint
				// comes from m. Otherwise the far end is c and the constraint comes from r, and
				// the end can be marked crossing.
				if (edge1.c == node)
				{
					other1 = edge1.M;
					xW constraint1 = owner.m(edge1);
					direction1 = av.X((sbyte)constraint1.x, rotation);
					point1 = owner.H.wa(edge1);
					crossing1 = false;
				}
				else
				{
					other1 = edge1.c;
					xW constraint1 = owner.r(edge1);
					direction1 = av.X((sbyte)constraint1.x, rotation);
					point1 = owner.H.ws(edge1);
					// Crossing holds only when one of side and direction is 0 and the other is 2.
					// The pair (2, 2) fails the XOR test.
					crossing1 = (side ^ direction1) == 2 && (side | direction1) == 2;
				}
				WC other2;
				int direction2;
				ex point2;
				bool crossing2;
				if (edge2.c == node)
				{
					other2 = edge2.M;
					xW constraint2 = owner.m(edge2);
					point2 = owner.H.wa(edge2);
					direction2 = av.X((sbyte)constraint2.x, rotation);
					crossing2 = false;
				}
				else
				{
					other2 = edge2.c;
					xW constraint2 = owner.r(edge2);
					direction2 = av.X((sbyte)constraint2.x, rotation);
					point2 = owner.H.ws(edge2);
					crossing2 = (side ^ direction2) == 2 && (side | direction2) == 2;
				}
				int layer1 = layers.L(other1);
				int layer2 = layers.L(other2);
				// When WD.I reports the far-end layers as different, edges with equal crossing
				// flags are ordered by distance from nodeLayer. Layers at or beyond it map to
				// int.MaxValue - layer, and layers before it map to nodeLayer - layer. With
				// nodeLayer 5, layer 3 maps to 2 and layer 7 maps to MaxValue - 7.
				if (WD.I(layer2, layer1) != 0)
				{
					if (crossing2 == crossing1)
					{
						layer1 = (layer1 >= nodeLayer) ? (int.MaxValue - layer1) : (nodeLayer - layer1);
						layer2 = (layer2 >= nodeLayer) ? (int.MaxValue - layer2) : (nodeLayer - layer2);
						return WD.I(layer1, layer2);
					}
					// A crossing edge is placed first when crossing1 differs from swapped. XOR
					// with swapped makes this branch keep its place, whatever the argument swap
					// did.
					return (crossing1 ^ swapped) ? -1 : 1;
				}
				if (crossing2 != crossing1)
				{
					return (crossing1 ^ swapped) ? -1 : 1;
				}
				// Picks the wrap point for the direction comparison: 1 or 2 when the far end is
				// past nodeLayer, depending on flipped, otherwise 3.
				int limit = (layer1 > nodeLayer) ? (flipped ? 1 : 2) : 3;
				return CompareByDirection(limit, direction1, direction2, flipped, point1, point2);
			}

			/// <summary>
			/// Directions are wrapped around the limit so that they form one run. For example, with
			/// limit 2 and not reversed, direction 1 becomes 5 and 3 stays 3, so WD.I(3, 5)
			/// decides. Ties fall back to a point coordinate chosen by (4 + direction) &amp; 3,
			/// which maps -1 to 3 and 5 to 1.
			/// </summary>
			private int CompareByDirection(int limit, int direction1, int direction2, bool reverse, ex point1, ex point2)
			{
				if (reverse)
				{
					if (direction1 > limit)
					{
						direction1 -= 4;
					}
					if (direction2 > limit)
					{
						direction2 -= 4;
					}
					int order = WD.I(direction1, direction2);
					if (order != 0)
					{
						return order;
					}
					int result;
					switch ((4 + direction1) & 3)
					{
					case 2:
						result = WD.u(point1.y, point2.y);
						break;
					case 1:
						result = WD.u(point2.w, point1.w);
						break;
					case 0:
						result = WD.u(point2.y, point1.y);
						break;
					default:
						result = WD.u(point1.w, point2.w);
						break;
					}
					// In the reversed case the tie-break result is negated, so its coordinate
					// order runs opposite to the plain case.
					return -result;
				}
				if (direction1 < limit)
				{
					direction1 += 4;
				}
				if (direction2 < limit)
				{
					direction2 += 4;
				}
				int reverseOrder = WD.I(direction2, direction1);
				if (reverseOrder != 0)
				{
					return reverseOrder;
				}
				switch ((4 + direction1) & 3)
				{
				case 0:
					return WD.u(point2.y, point1.y);
				case 1:
					return WD.u(point2.w, point1.w);
				case 2:
					return WD.u(point1.y, point2.y);
				default:
					return WD.u(point1.w, point2.w);
				}
			}
		}

		/// <summary>
		/// Routing state for one stored edge. q[0] and q[1] hold its track index on the lower and
		/// upper side. g and M are port offsets at its source and target. K keeps its NaN default
		/// unless y assigns it.
		/// </summary>
		internal sealed class RGM
		{
			internal int[] q;

			internal double g;

			internal double M;

			internal double K = double.NaN;

			public RGM()
			{
				q = new int[2];
			}
		}

		/// <summary>
		/// Maps each edge to its growing bend-point list (see JT). It is cleared per layer in JN.
		/// </summary>
		private TH M;

		/// <summary>
		/// Edges removed by Y, kept so they can be routed and restored later.
		/// </summary>
		private Ws bsa;

		/// <summary>
		/// Helper nodes created by a(int). IO(eB) deletes them.
		/// </summary>
		private Wp bsb;

		private TK H;

		private WR V;

		private WR B;

		private WR bsc;

		private WR J;

		private WR bsd;

		private TH L;

		/// <summary>
		/// Comparer used by A for every port list.
		/// </summary>
		private RGG U;

		private eB bse;

		/// <summary>
		/// Spacing unit. Track counts are multiplied by it to size a layer's margins and to place
		/// bends.
		/// </summary>
		internal double bsf = 20.0;

		private WR bsg;

		private WO bsh;

		private WH bsi;

		private WH bsj;

		/// <summary>
		/// Tags written into bsg for the helper nodes, paired with the edge's bsj value.
		/// </summary>
		internal static readonly string bsk = "LowerSameLayerEdgeSupport";

		internal static readonly string R = "UpperSameLayerEdgeSupport";

		private double bsl;

		private WO I;

		private WO bsm;

		private bool bsn;

		internal eWm(TK graph, WR nodeTypes, WR layerIds, eB layerList, WR nodeData, WO unusedProvider, WO sourceConstraints, WO targetConstraints)
		{
			M = new TO();
			bsd = nodeTypes;
			H = graph;
			bse = layerList;
			V = layerIds;
			B = nodeData;
			I = sourceConstraints;
			bsm = targetConstraints;
		}

		public void a(bool value)
		{
			bsn = value;
		}

		/// <summary>
		/// Sets the tagging maps. A null groupMap makes a(int) skip tagging.
		/// </summary>
		public void o(WR groupMap, WH sourceMap, WO provider, WH idMap)
		{
			bsg = groupMap;
			bsh = provider;
			bsi = sourceMap;
			bsj = idMap;
		}

		public void b(double value)
		{
			bsf = value;
		}

		public bool d()
		{
			return bsa != null && bsa.u > 0;
		}

		/// <summary>
		/// Only edges whose two ends have equal V layer ids are moved into bsa. H.PB takes each of
		/// them out of the graph.
		/// </summary>
		public void Y()
		{
			bsa = new Ws();
			for (Wm cursor = H.VA(); cursor.Q; cursor.L())
			{
				Wv edge = cursor.M;
				if (V.L(edge.c) == V.L(edge.M))
				{
					bsa.K(edge);
					H.PB(edge);
				}
			}
		}

		/// <summary>
		/// Puts each stored edge back and clears its bend points, ready for JN's paths to be
		/// written.
		/// </summary>
		public void G()
		{
			if (!d())
			{
				return;
			}
			for (eO cell = bsa.L; cell != null; cell = cell.m())
			{
				H.Py((Wv)cell.E);
				H.PK(cell.E).gL();
			}
		}

		public Ws b()
		{
			return bsa;
		}

		/// <summary>
		/// Returns the new layer count. When there is nothing stored, the count passes through
		/// unchanged.
		/// </summary>
		public int a(int layerCount)
		{
			if (!d())
			{
				return layerCount;
			}
			bsb = new Wp();
			int minLayer = 0;
			int maxLayer = layerCount - 1;
			for (eO cell = bsa.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				xW sourceConstraint = r(edge);
				xW targetConstraint = m(edge);
				WC source = edge.c;
				WC target = edge.M;
				// The bool result of E is not used here.
				E(sourceConstraint, targetConstraint);
				// The lower helper sits at layer + 1 and gets edges from both source and target.
				// The upper helper sits at layer - 1 and gets edges to both.
				WC lowerNode = H.w();
				if (bsg != null)
				{
					bsg.U(lowerNode, Tuple.H(bsk, bsj.U(edge)));
				}
				bsd.U(lowerNode, sJ.I);
				H.R(lowerNode, 1.0, 1.0);
				int layer = V.L(source);
				V.L(lowerNode, layer + 1);
				H.x(source, lowerNode);
				H.x(target, lowerNode);
				bsb.Add(lowerNode);
				WC upperNode = H.w();
				bsd.U(upperNode, sJ.I);
				if (bsg != null)
				{
					bsg.U(upperNode, Tuple.H(R, bsj.U(edge)));
				}
				H.R(upperNode, 1.0, 1.0);
				V.L(upperNode, layer - 1);
				H.x(upperNode, source);
				H.x(upperNode, target);
				bsb.Add(upperNode);
				minLayer = eDJ.ROR.l(minLayer, layer - 1, 299, 'ğ');
				maxLayer = Ji.Sj.J(maxLayer, layer + 1, '°', 199);
			}
			// An upper helper on layer 0 lands at -1. Every node is then shifted by -minLayer, so
			// that -1 becomes 0, and maxLayer grows by the same amount. One bse entry is added for
			// each index from -1 down to minLayer.
			if (minLayer < 0)
			{
				for (int index = -1; index >= minLayer; index--)
				{
					bse.x(Tuple.H("UpperSameLayerEdgeLayer", -index));
				}
				for (WB nodeCursor = H.VD(); nodeCursor.Q; nodeCursor.L())
				{
					int shifted = V.L(nodeCursor.f) - minLayer;
					V.L(nodeCursor.f, shifted);
				}
				maxLayer -= minLayer;
			}
			int result = maxLayer + 1;
			int count = 1;
			// Extra lower layers are added until bse holds maxLayer + 1 entries. For example,
			// maxLayer 4 with three entries adds entries numbered 1 and 2.
			while (bse.u < result)
			{
				bse.Y(Tuple.H("LowerSameLayerEdgeLayer", count++));
			}
			return result;
		}

		/// <summary>
		/// Returns true when the source constraint has s set, or when it has M, K or q set and the
		/// target constraint has s set.
		/// </summary>
		private bool E(xW source, xW target)
		{
			if (source.s)
			{
				return true;
			}
			if (source.M || source.K || source.q)
			{
				return target.s;
			}
			return false;
		}

		/// <summary>
		/// A provider set in the constructor takes precedence. If it has no entry for the edge, the
		/// default xW.D(xT.J, false) is returned without consulting the graph map under xa.m.
		/// </summary>
		internal xW r(Wv edge)
		{
			if (I != null)
			{
				xW constraint = (xW)I.U(edge);
				if (constraint != null)
				{
					return constraint;
				}
				return xW.D(xT.J, false);
			}
			WH map = H.Pt(xa.m);
			if (map != null)
			{
				xW constraint = (xW)map.U(edge);
				if (constraint != null)
				{
					return constraint;
				}
			}
			return xW.D(xT.J, false);
		}

		/// <summary>
		/// Same lookup as r, for the other edge end, using bsm and the graph map under xa.u.
		/// </summary>
		internal xW m(Wv edge)
		{
			if (bsm != null)
			{
				xW constraint = (xW)bsm.U(edge);
				if (constraint != null)
				{
					return constraint;
				}
				return xW.D(xT.J, false);
			}
			WH map = H.Pt(xa.u);
			if (map != null)
			{
				xW constraint = (xW)map.U(edge);
				if (constraint != null)
				{
					return constraint;
				}
			}
			return xW.D(xT.J, false);
		}

		public void IO(eB layers)
		{
			if (!d())
			{
				return;
			}
			// Nothing to undo when a(int) made no helper nodes.
			if (bsb == null || bsb.k)
			{
				return;
			}
			for (eO cell = bsb.L; cell != null; cell = cell.m())
			{
				H.r((WC)cell.E);
			}
			// Each layer list drops the nodes that H.Pa rejects, which include the helper nodes
			// just removed.
			for (eO layerCell = layers.L; layerCell != null; layerCell = layerCell.m())
			{
				Wp nodes = (Wp)layerCell.E;
				for (eO nodeCell = nodes.L; nodeCell != null; nodeCell = nodeCell.m())
				{
					if (!H.Pa((WC)nodeCell.E))
					{
						nodes.cS(nodeCell);
					}
				}
			}
			// Empty outer layers are removed from layers and from bse together, so both lists stay
			// aligned.
			if (((eB)layers.V).k)
			{
				layers.cS(layers.d);
				bse.cS(bse.d);
			}
			if (!((eB)layers.S).k)
			{
				return;
			}
			// Removing the L cell shifts every later layer down by one, so every node's V id is
			// rewritten to its new position.
			layers.cS(layers.L);
			bse.cS(bse.L);
			int index = 0;
			for (eO layerCell = layers.L; layerCell != null; layerCell = layerCell.m())
			{
				Wp nodes = (Wp)layerCell.E;
				int? layerIndex = index;
				for (eO nodeCell = nodes.L; nodeCell != null; nodeCell = nodeCell.m())
				{
					V.U(nodeCell.E, layerIndex);
				}
				index++;
			}
		}

		/// <summary>
		/// Sorts the eight corner lists of a node. The Y list of side i uses slot 3i and the r list
		/// uses slot 3i + 2, so slots 1, 4, 7 and 10 never reach RGG.
		/// </summary>
		internal void A(WC node, RGF data)
		{
			U.H(node, 0);
			data.Y(0).x.cG(U);
			U.H(node, 2);
			data.r(0).x.cG(U);
			U.H(node, 3);
			data.Y(1).x.cG(U);
			U.H(node, 5);
			data.r(1).x.cG(U);
			U.H(node, 6);
			data.Y(2).x.cG(U);
			U.H(node, 8);
			data.r(2).x.cG(U);
			U.H(node, 9);
			data.Y(3).x.cG(U);
			U.H(node, 11);
			data.r(3).x.cG(U);
			data.p(3).x.p();
		}

		/// <summary>
		/// Middle edges go straight to p(side). Otherwise sides 1 and 3 follow swapVertical and
		/// sides 0 and 2 follow swapHorizontal. Without a swap, sides 0 and 3 use r while sides 1
		/// and 2 use Y. Any other side value adds nothing.
		/// </summary>
		private void T(RGF data, Wv edge, int side, bool middle, bool swapVertical, bool swapHorizontal)
		{
			if (middle)
			{
				data.p(side).x.Add(edge);
				return;
			}
			switch (side)
			{
			case 1:
				if (swapVertical)
				{
					data.r(1).x.Add(edge);
				}
				else
				{
					data.Y(1).x.Add(edge);
				}
				break;
			case 0:
				if (swapHorizontal)
				{
					data.Y(0).x.Add(edge);
				}
				else
				{
					data.r(0).x.Add(edge);
				}
				break;
			case 2:
				if (swapHorizontal)
				{
					data.r(2).x.Add(edge);
				}
				else
				{
					data.Y(2).x.Add(edge);
				}
				break;
			case 3:
				if (swapVertical)
				{
					data.Y(3).x.Add(edge);
				}
				else
				{
					data.r(3).x.Add(edge);
				}
				break;
			}
		}

		/// <summary>
		/// Starts from 0.0, so an empty list yields 0.0.
		/// </summary>
		private double p(Ws edges)
		{
			double maximum = 0.0;
			for (Wm cursor = edges.m(); cursor.Q; cursor.L())
			{
				maximum = eWG.L(maximum, q(cursor.M), 121, 20);
			}
			return maximum;
		}

		/// <summary>
		/// Returns null when the graph holds no Kv.c map.
		/// </summary>
		private KH[] Z(Wv edge)
		{
			WH map = H.Pt(Kv.c);
			if (map == null)
			{
				return null;
			}
			return (KH[])map.U(edge);
		}

		internal bool IO(WC node)
		{
			if (bsc == null)
			{
				return false;
			}
			return bsc.O(node);
		}

		internal bool b(WC node)
		{
			if (J != null)
			{
				return J.U(node) != null;
			}
			return false;
		}

		internal RGF a(WC node)
		{
			if (J == null)
			{
				return null;
			}
			return (RGF)J.U(node);
		}

		/// <summary>
		/// Creates an edge's RGM on first use. It needs L, which a(eB) creates.
		/// </summary>
		private RGM JE(Wv edge)
		{
			RGM data = (RGM)L.Pz(edge);
			if (data == null)
			{
				data = new RGM();
				L.V(edge, data);
			}
			return data;
		}

		/// <summary>
		/// The first pass over a layer's nodes records start points in sourcePoints. The second
		/// pass reads them to add each edge's interval, so a start point stored at any node of the
		/// layer is available whatever the node order.
		/// </summary>
		public void a(eB layers)
		{
			if (!d())
			{
				return;
			}
			L = new TO();
			xq lowerIntervals = new xq(0.0, 0.0);
			xq upperIntervals = new xq(0.0, 0.0);
			for (eO layerCell = layers.L; layerCell != null; layerCell = layerCell.m())
			{
				av.KW layer = (av.KW)layerCell.E;
				Wp nodes = layer.L;
				// Each interval set is seeded with a range from 100000 to 90000 units below W and
				// one from 90000 to 100000 units past y, tagged xG.A.
				lowerIntervals.I(layer.W - 100000.0, layer.W - 90000.0, xG.A);
				upperIntervals.I(layer.y + 90000.0, layer.y + 100000.0, xG.A);
				TH sourcePoints = new TO();
				for (eO nodeCell = nodes.L; nodeCell != null; nodeCell = nodeCell.m())
				{
					WC node = (WC)nodeCell.E;
					RGF data = a(node);
					if (data == null)
					{
						continue;
					}
					data.FW(H.PW(node));
					D(node, data.Y(1), sourcePoints);
					D(node, data.r(1), sourcePoints);
					D(node, data.Y(3), sourcePoints);
					D(node, data.r(3), sourcePoints);
					T(node, data.Y(0), sourcePoints);
					T(node, data.p(0), sourcePoints);
					T(node, data.r(0), sourcePoints);
					T(node, data.Y(2), sourcePoints);
					T(node, data.p(2), sourcePoints);
					T(node, data.r(2), sourcePoints);
				}
				for (eO nodeCell = nodes.L; nodeCell != null; nodeCell = nodeCell.m())
				{
					WC node = (WC)nodeCell.E;
					RGF data = a(node);
					if (data == null)
					{
						continue;
					}
					DW layout = H.PW(node);
					s(node, data.Y(1), sourcePoints, lowerIntervals);
					s(node, data.r(1), sourcePoints, upperIntervals);
					s(node, data.Y(3), sourcePoints, upperIntervals);
					s(node, data.r(3), sourcePoints, lowerIntervals);
					y(node, data, data.Y(0), sourcePoints, lowerIntervals, upperIntervals, 2, 3, layout);
					y(node, data, data.p(0), sourcePoints, lowerIntervals, upperIntervals, 2, 1, layout);
					y(node, data, data.r(0), sourcePoints, lowerIntervals, upperIntervals, 2, 1, layout);
					y(node, data, data.Y(2), sourcePoints, upperIntervals, lowerIntervals, 1, 1, layout);
					y(node, data, data.p(2), sourcePoints, upperIntervals, lowerIntervals, 1, 1, layout);
					y(node, data, data.r(2), sourcePoints, upperIntervals, lowerIntervals, 1, 3, layout);
				}
				// After G, q is the track count. With 3 lower tracks and bsf 20, layer.h becomes
				// 60.
				lowerIntervals.G();
				upperIntervals.G();
				if (lowerIntervals.q > 0)
				{
					layer.h = bsf * lowerIntervals.q;
				}
				if (upperIntervals.q > 0)
				{
					layer.u = bsf * upperIntervals.q;
				}
				// Each routed edge's track index is stored in q[0] for the lower side and q[1] for
				// the upper side. JN reads them as data.q[side].
				Wq cursor = lowerIntervals.q();
				while (cursor.s)
				{
					Wv edge = (Wv)cursor.y();
					RGM edgeData = (RGM)L.Pz(edge);
					edgeData.q[0] = lowerIntervals.p(edge);
				}
				cursor = upperIntervals.q();
				while (cursor.s)
				{
					Wv edge = (Wv)cursor.y();
					RGM edgeData = (RGM)L.Pz(edge);
					edgeData.q[1] = upperIntervals.p(edge);
				}
			}
		}

		private void T(WC node, av.KS list, TH sourcePoints)
		{
			for (eO cell = list.x.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				JE(edge);
				if (node != edge.M)
				{
					sourcePoints.V(edge, H.wG(edge));
				}
			}
		}

		/// <summary>
		/// At the edge's target node, only the port offset M is stored. At any other node, g is
		/// stored and the start point becomes the port position paired with the source's w
		/// coordinate.
		/// </summary>
		private void D(WC node, av.KS list, TH sourcePoints)
		{
			for (eO cell = list.x.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				RGM data = JE(edge);
				if (node == edge.M)
				{
					data.M = list.o();
				}
				else
				{
					double position = list.Y(0.0, data.g = list.o());
					ex source = H.wG(edge);
					sourcePoints.V(edge, new ex(position, source.w));
				}
			}
		}

		/// <summary>
		/// An interval is added only where the node is not the edge's source, and it ends at the
		/// target port on the target layout's C.
		/// </summary>
		private void s(WC node, av.KS list, TH sourcePoints, xq intervals)
		{
			for (eO cell = list.x.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				if (node != edge.c)
				{
					RGM data = (RGM)L.Pz(edge);
					H.wT(edge);
					ex start = (ex)sourcePoints.Pz(edge);
					r(edge);
					DW targetLayout = H.PW(edge.M);
					ex end = new ex(list.Y(0.0, data.M), targetLayout.C);
					intervals.K(edge, start, end);
				}
			}
		}

		private void y(WC node, RGF nodeData, av.KS list, TH sourcePoints, xq intervals, xq otherIntervals, sbyte direction, int slot, DW layout)
		{
			for (eO cell = list.x.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				if (node != edge.c)
				{
					RGM data = (RGM)L.Pz(edge);
					ex target = H.wT(edge);
					ex start = (ex)sourcePoints.Pz(edge);
					xW constraint = r(edge);
					// When the source constraint matches the direction, the edge ends at the
					// node's own port in the given slot. Its offset from layout.q goes to K, and
					// the interval goes to the opposite side. Otherwise it runs to its target
					// point.
					if ((sbyte)constraint.x == direction)
					{
						ex end = new ex(nodeData.p(slot).Y(0.0, nodeData.FW(slot)), layout.C);
						data.K = end.y - layout.q;
						data.M = list.o();
						otherIntervals.K(edge, start, end);
					}
					else
					{
						intervals.K(edge, start, target);
					}
				}
			}
		}

		private eB JT(Wv edge)
		{
			eB path = (eB)M.Pz(edge);
			if (path == null)
			{
				path = new eB();
				M.V(edge, path);
			}
			return path;
		}

		/// <summary>
		/// Builds paths from the track indices. The lower base is W - h. The upper base is y + bsf.
		/// </summary>
		internal void JN(eB layers)
		{
			if (!d())
			{
				return;
			}
			xq intervals = new xq(0.0, 0.0);
			for (eO layerCell = layers.L; layerCell != null; layerCell = layerCell.m())
			{
				av.KW layer = (av.KW)layerCell.E;
				Wp nodes = layer.L;
				double lowerLevel = layer.W - layer.h;
				double upperLevel = layer.y + bsf;
				M.gg();
				for (eO nodeCell = nodes.L; nodeCell != null; nodeCell = nodeCell.m())
				{
					WC node = (WC)nodeCell.E;
					RGF data = a(node);
					if (data == null)
					{
						continue;
					}
					data.FW(H.PW(node));
					E(node, data.Y(1), lowerLevel, 0);
					E(node, data.r(1), upperLevel, 1);
					E(node, data.Y(3), upperLevel, 1);
					E(node, data.r(3), lowerLevel, 0);
					K(node, data.Y(0), 2, lowerLevel, 0);
					K(node, data.p(0), 2, lowerLevel, 0);
					K(node, data.r(0), 2, lowerLevel, 0);
					K(node, data.Y(2), 1, upperLevel, 1);
					K(node, data.p(2), 1, upperLevel, 1);
					K(node, data.r(2), 1, upperLevel, 1);
				}
				// Every path gathered for this layer replaces its edge's bend points.
				Wq cursor = ((WG)M.gR()).g();
				while (cursor.s)
				{
					JN entry = (JN)cursor.y();
					Ds points = H.PK(entry.J);
					points.gL();
					for (eO pointCell = ((eB)entry.u).L; pointCell != null; pointCell = pointCell.m())
					{
						ex point = (ex)pointCell.E;
						points.PO(point.y, point.w);
					}
				}
				for (eO nodeCell = nodes.L; nodeCell != null; nodeCell = nodeCell.m())
				{
					WC node = (WC)nodeCell.E;
					RGF data = a(node);
					if (data == null || data.q[1] == null)
					{
						continue;
					}
					// The track region is the q[1] node's span, inset by bsf at both ends. Edges
					// in p(3) whose end points differ in a_ each get one position there and two
					// bends at that position. The helper node is then deleted from the graph and
					// the layer list.
					double start = H.wy(data.q[1]) + bsf;
					double length = H.wd(data.q[1]) - 2.0 * bsf;
					intervals.I(start, start + length, xG.K);
					for (eO edgeCell = data.p(3).x.L; edgeCell != null; edgeCell = edgeCell.m())
					{
						Wv edge = (Wv)edgeCell.E;
						ex sourcePoint = H.wG(edge);
						ex targetPoint = H.wT(edge);
						if (sourcePoint.a_ != targetPoint.a_)
						{
							intervals.K(edge, sourcePoint, targetPoint);
						}
					}
					intervals.G();
					for (eO edgeCell = data.p(3).x.L; edgeCell != null; edgeCell = edgeCell.m())
					{
						Wv edge = (Wv)edgeCell.E;
						ex sourcePoint = H.wG(edge);
						ex targetPoint = H.wT(edge);
						if (sourcePoint.a_ != targetPoint.a_)
						{
							double position = intervals.w(edge);
							H.PK(edge).PO(position, sourcePoint.a_);
							H.PK(edge).PO(position, targetPoint.a_);
						}
					}
					H.r(data.q[1]);
					nodes.cS(nodeCell.q());
				}
			}
			M.gg();
		}

		/// <summary>
		/// Track level is base + index × bsf. For example, base 100, index 2 and bsf 20 give 140.
		/// When K is set, a bend at the target's q + K comes first. At the target end it also
		/// replaces level with list.A(0, M).
		/// </summary>
		private void K(WC node, av.KS list, sbyte direction, double baseLevel, int side)
		{
			for (eO cell = list.x.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				RGM data = (RGM)L.Pz(edge);
				eB path = JT(edge);
				double level = baseLevel + data.q[side] * bsf;
				if (edge.c == node)
				{
					ex source = H.wG(edge);
					if (!eDJ.ROT.O(data.K, 'α', 'κ'))
					{
						double position = H.PW(edge.M).q + data.K;
						path.x(new ex(position, level));
					}
					path.x(new ex(source.y, level));
				}
				else
				{
					ex target = H.wT(edge);
					if (!eDJ.ROT.O(data.K, '\b', '\u0003'))
					{
						double position = H.PW(edge.M).q + data.K;
						level = list.A(0.0, data.M);
						path.Add(new ex(position, level));
					}
					path.Add(new ex(target.y, level));
				}
			}
		}

		/// <summary>
		/// Side-port edges get two bends at the port offset, one on the track level and one on the
		/// endpoint's w. Source ends use path.x, and target ends use path.Y.
		/// </summary>
		private void E(WC node, av.KS list, double baseLevel, int side)
		{
			for (eO cell = list.x.L; cell != null; cell = cell.m())
			{
				Wv edge = (Wv)cell.E;
				RGM data = (RGM)L.Pz(edge);
				eB path = JT(edge);
				double level = baseLevel + data.q[side] * bsf;
				if (edge.c != node)
				{
					double position = list.Y(0.0, data.M);
					ex target = H.wT(edge);
					path.Y(new ex(position, level));
					path.Y(new ex(position, target.w));
				}
				else
				{
					double position = list.Y(0.0, data.g);
					ex source = H.wG(edge);
					path.x(new ex(position, level));
					path.x(new ex(position, source.w));
				}
			}
		}

		/// <summary>
		/// Drops per-run references and removes the J and bsc maps from the graph. Each loop runs
		/// once.
		/// </summary>
		internal void r()
		{
			U = null;
			L = null;
			bsj = null;
			bsi = null;
			bsg = null;
			bsh = null;
			I = null;
			bsm = null;
			while (J != null)
			{
				H.ra(J);
				J = null;
			}
			while (bsc != null)
			{
				H.ra(bsc);
				bsc = null;
			}
		}

		public void a(double value)
		{
			bsl = value;
		}
	}
}
