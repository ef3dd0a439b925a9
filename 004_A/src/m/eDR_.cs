/*
 * Builds an auxiliary grid graph v from the embedded graph held by H and later maps grid
 * coordinates back onto that graph's layout. U must run first: Y gives each node four corner grid
 * nodes (RMS) or one shared grid node (RMW), s() gives every edge a start and end grid node, and
 * the per-node loop chains these with side edges from T while copying each edge into v and
 * registering it in S. Constraints, faces, per-face turn values and node size constraints follow.
 * s(WR, TK) then scales grid coordinates by bvq to size and place nodes and route edge ends.
 */
using m;
using System;
using System.Runtime.CompilerServices;
using zaldaNia.jalsaTro.Algorithms;

namespace m
{
	internal sealed partial class eDR
	{
		/// <summary>
		/// Four grid-node accessors per original node; Y fills FF, FJ, Fy, FB in clockwise corner
		/// order (top-left, top-right, bottom-right, bottom-left), which U relies on when it
		/// indexes corners by side.
		/// </summary>
		internal interface RMB
		{
			WC FF();
			WC FB();
			WC Fy();
			WC FJ();
		}

		/// <summary>
		/// Holds four distinct corner grid nodes, set one by one through r, w, m and p during Y.
		/// </summary>
		internal sealed class RMS : RMB
		{
			public WC FF()
			{
				return B;
			}

			public WC FB()
			{
				return v;
			}

			public WC Fy()
			{
				return bvt;
			}

			public WC FJ()
			{
				return M;
			}

			internal WC B;

			internal WC v;

			internal WC bvt;

			internal WC M;

			internal void r(WC node)
			{
				B = node;
			}

			internal void p(WC node)
			{
				v = node;
			}

			internal void m(WC node)
			{
				bvt = node;
			}

			internal void w(WC node)
			{
				M = node;
			}
		}

		/// <summary>
		/// Answers every accessor with the same grid node, so callers such as p(eDG) can treat
		/// single-node and corner-expanded nodes alike.
		/// </summary>
		internal sealed class RMW : RMB
		{
			public WC FF()
			{
				return u;
			}

			public WC FB()
			{
				return u;
			}

			public WC Fy()
			{
				return u;
			}

			public WC FJ()
			{
				return u;
			}

			internal WC u;

			internal RMW(WC node)
			{
				u = node;
			}
		}

		/// <summary>
		/// B and u are static and set together by a(bool); B is stamped as the mode on every side
		/// edge T creates, u gates creating bvo and the labelling pass in s(WR, TK).
		/// </summary>
		private static int B;

		private static bool u;

		protected Graph bvn;

		protected eDp H;

		protected eHi I;

		/// <summary>
		/// Grid graph built by U; its nodes are the ones whose coordinates s(WR, TK) reads.
		/// </summary>
		protected Graph v;

		protected UN bvo;

		protected eDa S;

		protected eB bvp;

		protected int bvq;

		private bool bvr;

		/// <summary>
		/// Maps each original node to its RMB (RMS or RMW); filled by Y and read by nearly every
		/// later step.
		/// </summary>
		protected WR bvs;

		/// <summary>
		/// w maps each original edge to its start grid node, N to its end grid node, x to its
		/// offset from the centre line (0 until r runs).
		/// </summary>
		protected WO w;

		protected WO N;

		protected WO x;

		protected int t;

		/// <summary>
		/// Taken from I.a9(); when true s(WR, TK) resizes nodes to their grid box, when false edge
		/// ends are snapped to node borders instead.
		/// </summary>
		protected bool V = true;

		/// <summary>
		/// M and Q hold width and height in grid units and stay -1 until s(WR, TK) has run.
		/// </summary>
		protected int M = (-1);

		protected int Q = (-1);

		/// <summary>
		/// bvq is stored before eP is called because three of the node models receive it; a grid
		/// distance below 1 or a model code outside 0 to 4 throws.
		/// </summary>
		public eDR(eDp c, short d, int e)
		{
			bvn = c.p();
			H = c;
			bvq = e;
			if (bvq < 1)
			{
				throw new ArgumentException("Invalid grid distance !");
			}
			I = eP(d);
			if (I == null)
			{
				throw new ArgumentException("Invalid node model !");
			}
			V = I.a9();
		}

		/// <summary>
		/// Returns null for any code other than 0 to 4, which the constructor turns into an
		/// exception.
		/// </summary>
		protected eHi eP(short nodeModel)
		{
			switch (nodeModel)
			{
				case 0:
					return new eHz(bvq);
				case 1:
					return new eHU(bvq);
				case 2:
					return new eHN(bvq);
				case 3:
					return new eHy();
				case 4:
					return new eHG();
				default:
					return null;
			}
		}

		/// <summary>
		/// Changes the static mode for every instance, including ones already built.
		/// </summary>
		[SpecialName]
		public static void a(bool c)
		{
			if (c)
			{
				B = 1;
				u = true;
			}
			else
			{
				B = 0;
				u = false;
			}
		}

		[SpecialName]
		public bool i()
		{
			return bvr;
		}

		[SpecialName]
		public void b(bool c)
		{
			bvr = c;
		}

		[SpecialName]
		public eDa g()
		{
			return S;
		}

		[SpecialName]
		public eB h()
		{
			return bvp;
		}

		/// <summary>
		/// Width in grid units; -1 until s(WR, TK) has run.
		/// </summary>
		[SpecialName]
		public int k()
		{
			return M;
		}

		[SpecialName]
		public int m()
		{
			return Q;
		}

		[SpecialName]
		public int l()
		{
			return t;
		}

		/// <summary>
		/// Runs the whole grid construction; afterwards v, S, bvs, w, N, x and bvp are ready for
		/// s(WR, TK).
		/// </summary>
		public void U()
		{
			I.a8(H);
			WR nodeEdges = bvn.VP();
			exT outerFace = H.y();
			Wv outerEdge = outerFace.w().M;
			// Passed as the weight to every T call, so all side edges share it.
			double weight = 30.0;
			// Maps each original edge to its copy in v; used to link reverse copies and to locate
			// the outer face.
			WO edgeMap = bvn.Vn();
			v = new Graph();
			if (u)
			{
				bvo = new UN();
			}
			S = new eDa(v);
			bvs = bvn.VP();
			// Y must precede s() and o(), since both read the RMB entries it stores in bvs.
			Y();
			w = bvn.Vn();
			N = bvn.Vn();
			s();
			o(H, S);
			bool[] marked = H.vX();
			WJ.Q(this, 3, "-----> Create edges for nodes:");
			WB nodeCursor = bvn.VD();
			while (nodeCursor.Q)
			{
				Wm edgeCursor = null;
				WC node = nodeCursor.f;
				// Ordered so that corners[side] starts a side and corners[side + 1] ends it; side
				// 3 wraps back to corners[0].
				WC[] corners = new WC[4];
				eDR.RMB ports = (eDR.RMB)bvs.U(node);
				corners[0] = ports.FF();
				corners[1] = ports.FJ();
				corners[2] = ports.Fy();
				corners[3] = ports.FB();
				Wv firstEdge = eP(node);
				if (firstEdge != null)
				{
					edgeCursor = node.A(firstEdge);
				}
				Wv edge = firstEdge;
				for (int side = 0; side < 4; side++)
				{
					// A node without edges gets only the four corner-to-corner side edges.
					bool proceed = firstEdge != null;
					WC previous = corners[side];
					int mode = B;
					while (proceed)
					{
						// Stops at the first edge on another side, leaving edge pointing at it for
						// the next side; this relies on the edges around the node being grouped by
						// side starting at eP(node).
						if (H.Io(edge) != side)
						{
							proceed = false;
							continue;
						}
						WC source = (WC)w.U(edge);
						WC target = (WC)N.U(edge);
						Wv cornerEdge = T(node, previous, source, side, weight, mode);
						nodeEdges.U(node, cornerEdge);
						// The next side edge starts at this edge's start grid node, chaining the
						// side in edge order.
						previous = (WC)w.U(edge);
						Wv newEdge = v.x(source, target);
						if (marked[edge.t])
						{
							S.eg(newEdge);
						}
						S.RK(newEdge, H.IS(edge));
						S.RK(newEdge, 1.0);
						if (!H.Iz(edge))
						{
							S.RK(newEdge, 1);
						}
						else
						{
							S.RK(newEdge, Ji.Sj.J(H.Ix(edge), 1, 'C', 52));
						}
						S.N(newEdge, H.Iq(edge));
						S.G(newEdge, H.Is(edge));
						edgeMap.U(edge, newEdge);
						// Advances cyclically; reaching firstEdge again ends the walk, and later
						// sides then stop at once because firstEdge belongs to the first side.
						edgeCursor.Pn();
						edge = edgeCursor.M;
						if (edge == firstEdge)
						{
							proceed = false;
						}
					}
					if (side == 3)
					{
						// For a node without edges the closing edge is the only one recorded in
						// nodeEdges.
						Wv closingEdge = T(node, previous, corners[0], 3, weight, B);
						if (firstEdge == null)
						{
							nodeEdges.U(node, closingEdge);
						}
					}
					else
					{
						T(node, previous, corners[side + 1], side, weight, B);
					}
				}
				nodeCursor.L();
			}
			Wm edges = bvn.VA();
			while (edges.Q)
			{
				Wv edge = edges.M;
				// The index test picks one edge of each pair, so each pair of copies is linked
				// once.
				if (edge.M.s < edge.c.s)
				{
					Wv reverse = H.IM(edge);
					S.RK((Wv)edgeMap.U(edge), (Wv)edgeMap.U(reverse));
				}
				edges.L();
			}
			WJ.Q(this, 3, "Create Faces:");
			// Faces exist only after S.G(), so p() and the outer-face lookup must follow it.
			S.G();
			p();
			Wv outerGridEdge = (Wv)edgeMap.U(outerEdge);
			S.a(S.Y(outerGridEdge));
			bvp = new eB();
			WB nodes = bvn.VD();
			// For each corner-expanded node, collects the face lying inside its four corners into
			// bvp.
			while (nodes.Q)
			{
				WC node = nodes.f;
				if (I.tM(node))
				{
					Wv nodeEdge = (Wv)nodeEdges.U(node);
					exT face = S.Y(nodeEdge);
					bvp.Add(face);
				}
				nodes.L();
			}
			q();
			Wm gridEdges = v.VA();
			while (gridEdges.Q)
			{
				Wv gridEdge = gridEdges.M;
				if (S.Ic(gridEdge.c) && S.Ic(gridEdge.M) && !S.Iz(gridEdge))
				{
					S.RK(gridEdge, 0);
				}
				gridEdges.L();
			}
			WJ.Q(this, 3, "-----> Center Edges:");
			// Every original edge starts with offset 0; r then either centres edges or adds
			// ordering constraints through Z.
			x = bvn.Vn();
			Wm allEdges = bvn.VA();
			while (allEdges.Q)
			{
				x.i(allEdges.M, 0.0);
				allEdges.L();
			}
			r();
			bvn.rD(edgeMap);
			bvn.ra(nodeEdges);
		}

		/// <summary>
		/// Corner-expanded nodes get four new grid nodes, each registered with S.eg; other nodes
		/// get one grid node carrying H's flags, with IK and Iu both mapping to S.IW and Ic to
		/// S.IM.
		/// </summary>
		private void Y()
		{
			WB nodes = bvn.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				if (I.tM(node))
				{
					eDR.RMS corners = new eDR.RMS();
					WC topLeft = v.w();
					S.eg(topLeft);
					corners.r(topLeft);
					WC topRight = v.w();
					S.eg(topRight);
					corners.w(topRight);
					WC bottomRight = v.w();
					S.eg(bottomRight);
					corners.m(bottomRight);
					WC bottomLeft = v.w();
					S.eg(bottomLeft);
					corners.p(bottomLeft);
					bvs.U(node, corners);
				}
				else
				{
					WC gridNode = v.w();
					if (H.IK(node))
					{
						S.IW(gridNode);
					}
					if (H.Ic(node))
					{
						S.IM(gridNode);
					}
					if (H.Iu(node))
					{
						S.IW(gridNode);
					}
					bvs.U(node, new eDR.RMW(gridNode));
				}
				nodes.L();
			}
		}

		/// <summary>
		/// Copies every constraint of source into target after rewriting its end nodes through
		/// p(eDG).
		/// </summary>
		private void o(eDp source, eDp target)
		{
			eU constraints = source.i();
			while (constraints.Q)
			{
				eDG constraint = (eDG)constraints.F;
				target.a(p(constraint));
				constraints.L();
			}
		}

		/// <summary>
		/// Chooses which corner of each end the constraint binds, by direction: G uses first's FB
		/// and second's FF, J the reverse, bvx first's FJ and second's FF, any other direction
		/// first's FF and second's FJ. With RMW ends all choices give the same node.
		/// </summary>
		private eDG p(eDG constraint)
		{
			WC first = constraint.e();
			WC second = constraint.b();
			eDR.RMB firstPorts = (eDR.RMB)bvs.U(first);
			eDR.RMB secondPorts = (eDR.RMB)bvs.U(second);
			eDU direction = constraint.c();
			eDG result;
			if (direction == eDU.G)
			{
				result = new eDG(firstPorts.FB(), secondPorts.FF(), constraint.d(), constraint.a(), direction);
			}
			else if (direction == eDU.J)
			{
				result = new eDG(firstPorts.FF(), secondPorts.FB(), constraint.d(), constraint.a(), direction);
			}
			else if (direction == eDU.bvx)
			{
				result = new eDG(firstPorts.FJ(), secondPorts.FF(), constraint.d(), constraint.a(), direction);
			}
			else
			{
				result = new eDG(firstPorts.FF(), secondPorts.FJ(), constraint.d(), constraint.a(), direction);
			}
			return result;
		}

		/// <summary>
		/// I.Ft() decides between aK and Z, the only place x offsets or side-order constraints get
		/// set.
		/// </summary>
		protected void r()
		{
			if (I.Ft())
			{
				this.aK();
			}
			else
			{
				Z();
			}
		}

		/// <summary>
		/// Creates a side edge from to to and its reverse, labelled with the side's two directions,
		/// weight and mode, and links them in S. When to already has outgoing edges, the reverse is
		/// inserted relative to the second one so the embedding stays ordered; otherwise it is
		/// simply appended. Returns the reverse, not the forward edge.
		/// </summary>
		private Wv T(WC node, WC from, WC to, int side, double weight, int mode)
		{
			if (vH.l<object, object>(from, to, 759, '\u028D'))
			{
				return null;
			}
			eDU forward = eDU.w(side).c();
			eDU backward = eDU.w(side).h();
			Wv edge = v.x(from, to);
			S.RK(edge, evH.i<object>(forward, 925, 921));
			S.RK(edge, weight);
			S.RK(edge, mode);
			Wv reverse;
			Wm outgoing = to.Yg();
			if (outgoing.Q)
			{
				outgoing.L();
				Wv next = outgoing.M;
				reverse = v.y(to, next, from, (Wv)null, Wa.l, Wa.H);
			}
			else
			{
				reverse = v.x(to, from);
			}
			S.RK(reverse, evH.i<object>(backward, 317, 313));
			S.RK(reverse, weight);
			S.RK(reverse, mode);
			S.RK(edge, reverse);
			return reverse;
		}

		/// <summary>
		/// Walks each node's edges from eP(node), taking counts[side] edges per side, and gives
		/// each a start grid node; an edge's end grid node is then its reverse's start, which needs
		/// H.IM to pair every edge.
		/// </summary>
		private void s()
		{
			WB nodes = bvn.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				int[] counts = H.Iz(node);
				Wv edge = eP(node);
				for (int side = 0; side < 4; side++)
				{
					for (int index = 0; index < counts[side]; index++)
					{
						WC gridNode = q(edge);
						w.U(edge, gridNode);
						edge = H.o().QQ(edge);
					}
				}
				nodes.L();
			}
			Wm edges = bvn.VA();
			while (edges.Q)
			{
				Wv edge = edges.M;
				Wv reverse = H.IM(edge);
				N.U(edge, w.U(reverse));
				N.U(reverse, w.U(edge));
				edges.L();
			}
		}

		/// <summary>
		/// Corner-expanded sources get a fresh grid node per edge; other sources share their single
		/// grid node.
		/// </summary>
		private WC q(Wv edge)
		{
			WC gridNode;
			if (I.tM(edge.c))
			{
				gridNode = v.w();
				S.In(gridNode);
			}
			else
			{
				eDR.RMB ports = (eDR.RMB)bvs.U(edge.c);
				gridNode = ports.FF();
			}
			return gridNode;
		}

		/// <summary>
		/// Adds two constraints per corner-expanded node between its FF and Fy corners, along bvx
		/// with I.tV(node) and along G with I.tW(node); the flag is 0 when I.tu(node) holds, else
		/// 1.
		/// </summary>
		private void q()
		{
			WB nodes = bvn.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				if (I.tM(node))
				{
					eDR.RMB ports = (eDR.RMB)bvs.U(node);
					WC topLeft = ports.FF();
					WC bottomRight = ports.Fy();
					int fixedSize = I.tu(node) ? 0 : 1;
					eDG widthConstraint = new eDG(topLeft, bottomRight, I.tV(node), fixedSize, eDU.bvx);
					S.a(widthConstraint);
					eDG heightConstraint = new eDG(topLeft, bottomRight, I.tW(node), fixedSize, eDU.G);
					S.a(heightConstraint);
				}
				nodes.L();
			}
		}

		/// <summary>
		/// Rewrites each face edge's S.Io value relative to the direction of the edge before it;
		/// the loop starts at the second edge, so the first edge is handled last with the face's
		/// final edge as its predecessor.
		/// </summary>
		private void p()
		{
			exW faces = S.Y();
			while (faces.Q)
			{
				exT face = faces.hd();
				Wm edges = face.w();
				Wv previous = edges.M;
				edges.L();
				Wv start = edges.M;
				do
				{
					Wv current = edges.M;
					eDU direction = S.Ip(previous).d();
					int turn = direction.p();
					int angle = S.Io(current);
					S.Rn(current, eDU.w(angle - turn).p());
					previous = current;
					edges.Pn();
				}
				while (edges.M != start);
				faces.L();
			}
		}

		/// <summary>
		/// For each side of a corner-expanded node with edges, orders them as before, middle, after
		/// (T) and chains consecutive start grid nodes with distance-1 constraints, using
		/// direction.g() to pick the constraint direction.
		/// </summary>
		private void Z()
		{
			WJ.Q(this, 1, "Do not center edges !");
			WB nodes = bvn.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				if (I.tM(node))
				{
					int[][] counts = H.IS(node);
					for (int side = 0; side < 4; side++)
					{
						eDU direction = eDU.w(side);
						int[] sideCounts = counts[side];
						int total = sideCounts[0] + sideCounts[1] + sideCounts[2];
						if (total != 0)
						{
							Ws before = new Ws();
							Ws after = new Ws();
							Wv middle = T(node, direction, before, after, sideCounts);
							Ws ordered = new Ws();
							ordered.g((eU)before.m());
							ordered.Add(middle);
							ordered.g((eU)after.m());
							char symbol = direction.g() ? '>' : '_';
							Wv previous = null;
							Wm cursor = ordered.m();
							while (cursor.Q)
							{
								Wv last = previous;
								previous = cursor.M;
								if (last != null)
								{
									WC from = (WC)w.U(last);
									WC to = (WC)w.U(previous);
									eDG constraint = new eDG(from, to, 1, 1, eDU.Y(symbol));
									S.a(constraint);
								}
								cursor.L();
							}
						}
					}
				}
				nodes.L();
			}
		}

		/// <summary>
		/// c maps grid nodes to grid coordinates and d receives the final layout; U must have run.
		/// Example with bvq 10, corners at (2,3) and (5,7) and V true: box 30 by 40, node size 35
		/// by 45, left 20 + (30 - 35) / 2 = 17.5, top 30 + (40 - 45) / 2 = 27.5.
		/// </summary>
		public void s(WR c, TK d)
		{
			WJ.Y(this, yJ.RRz.V<object, object>("Grid: ", bvq, 496, 511));
			double scaleX = bvq;
			double scaleY = bvq;
			int minX = int.MaxValue;
			int maxX = int.MinValue;
			int minY = int.MaxValue;
			int maxY = int.MinValue;
			WB gridNodes = v.VD();
			while (gridNodes.Q)
			{
				WC gridNode = gridNodes.f;
				ex point = (ex)c.U(gridNode);
				minX = eDJ.ROR.l(minX, Wi.yE(point.f), 770, '\u0336');
				maxX = Ji.Sj.J(maxX, Wi.yE(point.f), '\u025E', 553);
				minY = eDJ.ROR.l(minY, Wi.yE(point.a_), 58, '\u000E');
				maxY = Ji.Sj.J(maxY, Wi.yE(point.a_), '\u00C4', 179);
				gridNodes.L();
			}
			M = maxX - minX;
			Q = maxY - minY;
			// Sums, in grid units, the bvx extent and G extent of each original edge; the int cast
			// truncates at every step.
			t = 0;
			Wm edges = bvn.VA();
			while (edges.Q)
			{
				Wv edge = edges.M;
				ex start = (ex)c.U(w.U(edge));
				ex end = (ex)c.U(N.U(edge));
				if (H.Ip(edge).ed(eDU.bvx))
				{
					t = (int)(t + (end.f - start.f));
				}
				if (H.Ip(edge).ed(eDU.G))
				{
					t = (int)(t + (end.a_ - start.a_));
				}
				edges.L();
			}
			// Only when the static mode is set: records a 20 by 20 box per grid node at its scaled
			// position in bvo and labels grid nodes with their index.
			if (u)
			{
				WR labels = v.VP();
				WB cursor = v.VD();
				while (cursor.Q)
				{
					WC gridNode = cursor.f;
					ex point = (ex)c.U(gridNode);
					ex scaled = new ex(point.f * scaleX, point.a_ * scaleY);
					Ka box = new Ka();
					box.x(20.0, 20.0);
					box.w(scaled.f, scaled.a_);
					bvo.o(gridNode, box);
					labels.U(gridNode, yJ.RRz.V<object, object>(string.Empty, gridNode.s, 790, 793));
					cursor.L();
				}
				v.ra(labels);
			}
			WJ.Q(this, 3, "Merging nodes:");
			WB nodes = bvn.VD();
			while (nodes.Q)
			{
				WC node = nodes.f;
				eDR.RMB ports = (eDR.RMB)bvs.U(node);
				ex topLeft = (ex)c.U(ports.FF());
				ex bottomRight = (ex)c.U(ports.Fy());
				double width = (bottomRight.f - topLeft.f) * scaleX;
				double height = (bottomRight.a_ - topLeft.a_) * scaleY;
				if (!H.IK(node))
				{
					d.R(node, 0.0, 0.0);
				}
				if (V)
				{
					d.E(node, new WT(width + scaleX / 2.0, height + scaleY / 2.0));
				}
				WT size = d.wm(node);
				double nodeWidth = size.L;
				double nodeHeight = size.a;
				double left = topLeft.f * scaleX + (width - nodeWidth) / 2.0;
				double top = topLeft.a_ * scaleY + (height - nodeHeight) / 2.0;
				d.m(node, new ex(left, top));
				nodes.L();
			}
			if (bvr)
			{
				this.eL(d);
			}
			edges = bvn.VA();
			while (edges.Q)
			{
				Wv edge = edges.M;
				WC source = edge.c;
				WC target = edge.M;
				double offsetX = 0.0;
				double offsetY = 0.0;
				if (H.Ip(edge).g())
				{
					// Shifts the whole edge sideways by its x offset scaled from grid units,
					// across the edge's axis.
					offsetX = x.i(edge) * bvq / I.bg();
				}
				else
				{
					offsetY = x.i(edge) * bvq / I.bg();
				}
				ex startGrid = (ex)c.U(w.U(edge));
				ex start = new ex(startGrid.f * scaleX + offsetX, startGrid.a_ * scaleY + offsetY);
				ex endGrid = (ex)c.U(N.U(edge));
				ex end = new ex(endGrid.f * scaleX + offsetX, endGrid.a_ * scaleY + offsetY);
				// Without resizing, the coordinate along the edge's axis is moved onto the source
				// and target borders taken from d, adding the extent on the side the direction
				// faces.
				if (!V)
				{
					if (H.Ip(edge).ed(eDU.bvy))
					{
						start = new ex(d.wy(source), start.a_);
						end = new ex(d.wy(target) + d.wd(target), end.a_);
					}
					if (H.Ip(edge).ed(eDU.bvx))
					{
						start = new ex(d.wy(source) + d.wd(source), start.a_);
						end = new ex(d.wy(target), end.a_);
					}
					if (H.Ip(edge).ed(eDU.J))
					{
						start = new ex(start.f, d.ww(source));
						end = new ex(end.f, d.ww(target) + d.wu(target));
					}
					if (H.Ip(edge).ed(eDU.G))
					{
						start = new ex(start.f, d.ww(source) + d.wu(source));
						end = new ex(end.f, d.ww(target));
					}
				}
				// Ends at nodes flagged by H.IK are set on the edge; other ends move the node
				// itself.
				if (H.IK(source))
				{
					d.D(edge, start);
				}
				else
				{
					d.V(source, start);
				}
				if (H.IK(target))
				{
					d.A(edge, end);
				}
				else
				{
					d.V(target, end);
				}
				edges.L();
			}
			bvn.ra(bvs);
			bvn.rD(x);
			bvn.rD(w);
			bvn.rD(N);
			I.FL();
		}

		/// <summary>
		/// Collects edges whose ends sit at the same layout position and pass the splitter's tests,
		/// then joins them through tR and tO. The merged edge and its reverse take offset, H value
		/// and grid nodes from whichever neighbouring edge has th at its far end, and that offset
		/// spreads along chains of ez nodes in both directions.
		/// </summary>
		private void eL(TK layout)
		{
			Ws candidates = new Ws();
			eKe splitter = (eKe)(object)H.o();
			Wm edges = bvn.VA();
			while (edges.Q)
			{
				Wv edge = edges.M;
				if (!splitter.MD(edge) && E(edge, layout) && splitter.tg(edge.c) && splitter.tg(edge.M))
				{
					candidates.Add(edge);
				}
				edges.L();
			}
			Wm candidateCursor = candidates.m();
			while (candidateCursor.Q)
			{
				Wv candidate = candidateCursor.M;
				Wm around = candidate.c.YE();
				if (around.M != null)
				{
					if (splitter.MD(around.M))
					{
						around.Pn();
					}
					Wv inEdge = around.M;
					Wv inReverse = splitter.MM(inEdge);
					around = candidate.M.Yg();
					if (around.M != null)
					{
						if (splitter.MD(around.M))
						{
							around.Pn();
						}
						Wv outEdge = around.M;
						Wv outReverse = splitter.MM(outEdge);
						if (splitter.th(inEdge.c) != splitter.th(outEdge.M))
						{
							if (!splitter.th(inEdge.c))
							{
								inEdge = outEdge;
								inReverse = outReverse;
							}
							splitter.tR(candidate.c);
							Wv merged = splitter.tR(candidate.M);
							splitter.tO(merged);
							Wv mergedReverse = splitter.MM(merged);
							x.i(merged, x.i(inEdge));
							x.i(mergedReverse, x.i(inEdge));
							H.RK(merged, H.IS(inEdge));
							H.RK(mergedReverse, H.IS(inReverse));
							w.U(merged, w.U(inEdge));
							N.U(merged, N.U(inEdge));
							N.U(mergedReverse, w.U(inEdge));
							w.U(mergedReverse, N.U(inEdge));
							Wv current = merged;
							while (splitter.ez(current.c))
							{
								Wv anchor = splitter.tR(current);
								Wm neighbors = current.c.A(current);
								neighbors.Pn();
								Wv neighbor = neighbors.M;
								while (splitter.tR(splitter.MM(neighbor)) != anchor)
								{
									neighbors.Pn();
									neighbor = neighbors.M;
								}
								Wv opposite = splitter.MM(neighbor);
								x.i(opposite, x.i(inEdge));
								x.i(neighbor, x.i(inEdge));
								current = opposite;
							}
							current = merged;
							while (splitter.ez(current.M))
							{
								Wv anchor = splitter.tR(current);
								Wm neighbors = current.M.A(current);
								neighbors.Pn();
								Wv neighbor = neighbors.M;
								while (splitter.tR(neighbor) != anchor)
								{
									neighbors.Pn();
									neighbor = neighbors.M;
								}
								Wv opposite = splitter.MM(neighbor);
								x.i(neighbor, x.i(inEdge));
								x.i(opposite, x.i(inEdge));
								current = neighbor;
							}
						}
					}
				}
				candidateCursor.L();
			}
		}

		/// <summary>
		/// True when both ends have identical d.wy and d.ww values.
		/// </summary>
		private bool E(Wv edge, TK layout)
		{
			return layout.wy(edge.c) == layout.wy(edge.M) && layout.ww(edge.c) == layout.ww(edge.M);
		}

		/// <summary>
		/// Binds the edge's start grid node between the two corners of its side, at firstDistance
		/// from the first and secondDistance before the second.
		/// </summary>
		private void p(Wv edge, eDR.RMB ports, int firstDistance, int secondDistance)
		{
			eDG first = null;
			eDG second = null;
			WC gridNode = (WC)w.U(edge);
			eDU direction = H.Ip(edge);
			if (direction.ed(eDU.bvy))
			{
				first = new eDG(ports.FF(), gridNode, firstDistance, 1, eDU.G);
				second = new eDG(gridNode, ports.FB(), secondDistance, 1, eDU.G);
			}
			if (direction.ed(eDU.bvx))
			{
				first = new eDG(ports.FJ(), gridNode, firstDistance, 1, eDU.G);
				second = new eDG(gridNode, ports.Fy(), secondDistance, 1, eDU.G);
			}
			if (direction.ed(eDU.J))
			{
				first = new eDG(ports.FF(), gridNode, firstDistance, 1, eDU.bvx);
				second = new eDG(gridNode, ports.FJ(), secondDistance, 1, eDU.bvx);
			}
			if (direction.ed(eDU.G))
			{
				first = new eDG(ports.FB(), gridNode, firstDistance, 1, eDU.bvx);
				second = new eDG(gridNode, ports.Fy(), secondDistance, 1, eDU.bvx);
			}
			S.a(first);
			S.a(second);
		}

		/// <summary>
		/// Walks edges from eP(node) until total edges of this direction are found: the first
		/// counts[2] go to firstGroup, the next one becomes middle if counts[1] is 1, the rest go
		/// to secondGroup. For bvy and G both groups are reversed and swapped. Without a middle,
		/// one is taken from the larger list, after on ties; with counts {2,0,1} on bvx, before
		/// holds one edge and after two, so middle comes from after.
		/// </summary>
		protected Wv T(WC node, eDU direction, Ws before, Ws after, int[] counts)
		{
			before.Clear();
			after.Clear();
			Wv middle = null;
			Wm cursor = node.A(eP(node));
			int found = 0;
			int total = counts[0] + counts[1] + counts[2];
			if (total == 0)
			{
				return null;
			}
			Ws firstGroup = new Ws();
			Ws secondGroup = new Ws();
			while (found < total)
			{
				Wv edge = cursor.M;
				if (H.Ip(edge).ed(direction))
				{
					if (found < counts[2])
					{
						firstGroup.Add(edge);
					}
					else if (found == counts[2] && counts[1] == 1)
					{
						middle = edge;
					}
					else
					{
						secondGroup.Add(edge);
					}
					found++;
				}
				cursor.Pn();
			}
			if (direction.ed(eDU.bvy) || direction.ed(eDU.G))
			{
				firstGroup.p();
				secondGroup.p();
				before.g((eU)secondGroup.m());
				after.g((eU)firstGroup.m());
			}
			else
			{
				before.g((eU)firstGroup.m());
				after.g((eU)secondGroup.m());
			}
			if (middle == null)
			{
				if (before.u > after.u)
				{
					middle = before.A();
					before.cS(before.d);
				}
				else
				{
					middle = after.q();
					after.cS(after.L);
				}
			}
			return middle;
		}

		/// <summary>
		/// Spreads edges along a side: positions run first to first + groups (ascending) or first +
		/// 2 * groups down to first + groups; with first 2 and groups 3 that is 2,3,4,5 or 8,7,6,5.
		/// With groups 0 all edges form one bin, step = (total * distance - extent) / (count *
		/// 2.0); total 3, distance 10, extent 20, count 2 gives 2.5. That last bin starts at -count
		/// * step, so the shifts are -5 and -2.5, applied to each edge and its reverse.
		/// </summary>
		private void p(Ws edges, eDR.RMB ports, int total, int groups, int distance, int extent, int first, bool ascending)
		{
			int count = edges.u;
			if (count == 0)
			{
				return;
			}
			int sign;
			if (ascending)
			{
				sign = 1;
			}
			else
			{
				sign = -1;
			}
			int[] sizes = new int[groups + 1];
			double step = 1.0;
			if (groups > 0)
			{
				int groupSize = Wi.yE(evq.J((double)count / (double)groups, '\u0292', 753));
				int surplus = groupSize * groups - count;
				sizes[0] = Wi.yE(evq.J(groupSize * 0.5, '\u0153', 304));
				sizes[groups] = Wi.yE(pO.Uz.a(groupSize * 0.5, 253, 229));
				for (int index = 1; index < groups; index++)
				{
					sizes[index] = groupSize;
				}
				for (int index = 0; index < surplus; index++)
				{
					sizes[index]--;
				}
				step = (double)distance / (double)groupSize;
			}
			else
			{
				sizes[0] = count;
				if (total == 0)
				{
					step = 0.0;
				}
				else
				{
					step = (total * distance - extent) / (count * 2.0);
				}
			}
			Wm cursor = edges.m();
			int last = first + groups;
			for (int group = 0; group < sizes.Length; group++)
			{
				double shift = 0.0;
				if (group > 0)
				{
					shift = -Wi.yE(evq.J((sizes[group] - 1) / 2.0, '\u0125', 326)) * step;
				}
				if (group == sizes.Length - 1)
				{
					shift = -sizes[group] * step;
				}
				for (int index = 0; index < sizes[group]; index++)
				{
					Wv edge = cursor.M;
					int position = last - sign * (groups - group);
					p(edge, ports, position, total - position);
					cursor.L();
					x.i(edge, sign * shift);
					x.i(H.IM(edge), sign * shift);
					shift += step;
				}
			}
		}
	}
}
