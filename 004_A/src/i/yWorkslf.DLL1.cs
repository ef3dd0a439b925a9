/*
 * Supplies several interchangeable LFM node models to a grid layout over an LOh graph, plus LFe,
 * which pads node sides for port constraints and undoes the padding afterwards. Each model stores
 * the graph in a8 and, in some models, fills node maps there; its other members read those fields
 * or return constants, so a8 must run first. LFw, LFx and LFI also set or measure node geometry in
 * a8, and LFw and LFI give their maps back to the graph in Ia. LFe is used in order: construct it,
 * call v once per node, run the layout, then call r once. r restores the node sizes, moves edge
 * endpoints by the padding and releases LFe's maps. LFI reads the padding that v stores under the
 * key LFe.ccr.
 */
using System;
using System.Runtime.CompilerServices;
namespace i
{
	/// <summary>
	/// Gives each grid node a cell count per axis, derived from the four side counts that jR
	/// reports, and places the node's centre within those cells.
	/// </summary>
	internal sealed class LFw:LFM
	{
		
		private LOh graph;
		
		private Nw cellMap;
		
		private int gridSize;
		
		
		public LFw(int gridSize)
		{
			this.gridSize = gridSize;
		}
		
		/// <summary>
		/// Only nodes for which jG is true get an entry in cellMap, so Gu and Gj only have an entry
		/// to read for those nodes.
		/// </summary>
		public void  a8(LOh graph)
		{
			Nr.T(this, "Big Node Model !");
			this.graph = graph;
			BI geometricGraph = (BI)(object) graph.p();
			cellMap = graph.p().xd();
			NM nc = graph.p().xm();
			while (nc.D)
			{
				NF node = nc.O;
				if (graph.jG(node))
				{
					LFD point;
					int[] b = graph.jR(node);
					// If no side count exceeds 1, the node takes a single cell (0, 0). Otherwise
					// each axis uses the larger of its two opposite sides, minus one. For b =
					// {3,1,2,0}: x = max(3,2)-1 = 2 and y = max(1,0)-1 = 0.
					if (b[0] > 1 || b[1] > 1 || b[2] > 1 || b[3] > 1)
					{
						int y = Math.Max(b[1], b[3]);
						int x = Math.Max(b[0], b[2]);
						if (y > 0)
							y--;
						if (x > 0)
							x--;
						point = new LFD(x, y);
					}
					else
					{
						point = new LFD(0, 0);
					}
					cellMap.N(node, point);
					// With gridSize 10 and point (2, 0), g receives 25 and 5, that is, cells times
					// gridSize plus half a cell.
					geometricGraph.g(node, point.P * gridSize + gridSize / 2, point.d * gridSize + gridSize / 2);
				}
				nc.Ph();
			}
		}
		
		public bool a9()
		{
			return false;
		}
		
		public bool Gn(NF v)
		{
			return graph.jG(v);
		}
		
		public int Gu(NF v)
		{
			LFD p = (LFD) cellMap.N(v);
			return p.P;
		}
		
		public int Gj(NF v)
		{
			LFD p = (LFD) cellMap.N(v);
			return p.d;
		}
		
		public bool GY(NF v)
		{
			return Gn(v);
		}
		
		public double bg()
		{
			return 1.0;
		}
		
		public int bh()
		{
			return 1;
		}
		
		public bool IO()
		{
			return false;
		}
		
		public int GD(NF v)
		{
			return 0;
		}
		
		public int GG(NF v)
		{
			return 0;
		}
		
		/// <summary>
		/// Hands cellMap back through KQ to the same graph whose xd created it in a8; Gu and Gj
		/// must not be called afterwards.
		/// </summary>
		public void  Ia()
		{
			graph.p().KQ(cellMap);
		}
	}
	
	/// <summary>
	/// A mutable integer pair: P is the first constructor argument (printed as width) and d the
	/// second (printed as height); note that a() returns d and b() returns P.
	/// </summary>
	internal sealed class LFD:ICloneable
	{
		
		public int d;
		
		public int P;
		
		public LFD():this(0, 0)
		{
		}
		
		public LFD(int x, int y)
		{
			P = x;
			d = y;
		}
		
		public int a()
		{
			return d;
		}
		
		public int b()
		{
			return P;
		}
		
		public LFD c()
		{
			return new LFD(P, d);
		}
		
		/// <summary>
		/// Copies through the accessors, so P receives location.b() (its P) and d receives
		/// location.a() (its d).
		/// </summary>
		public void  a(LFD location)
		{
			P = location.b();
			d = location.a();
		}
		
		public void  Iu(int x, int y)
		{
			P = x;
			d = y;
		}
		
		/// <summary>
		/// Both coordinates go through NP.Fk before being stored as integers.
		/// </summary>
		public void  Iu(double x, double y)
		{
			P = NP.Fk(x);
			d = NP.Fk(y);
		}
		
		/// <summary>
		/// Combines P then d with factor 37; for P=2, d=1: 37*23+2 = 853, then 37*853+1 = 31562.
		/// Equal pairs therefore hash equally, matching Equals.
		/// </summary>
		public override int GetHashCode()
		{
			int result = 23;
			result = 37 * result + P;
			result = 37 * result + d;
			return result;
		}
		
		/// <summary>
		/// Two LFD objects are equal when both P and d match; any non-LFD argument, including null,
		/// gives false.
		/// </summary>
		public override bool Equals(Object o)
		{
			if (o == (object) this)
				return true;
			if (!(o is LFD))
				return false;
			LFD op = (LFD) o;
			if (op.b() != P)
				return false;
			return op.a() == d;
		}
		
		public override String ToString()
		{
			// The bracketed part reports P as width and d as height; the prefix comes from the
			// helper calls.
			return jr.d<System.Type>(vx.a<object>(this, 'k', 'h'), '\u0013', 63) + "[width=" + P + ",height=" + d + "]";
		}
		
		public System.Object Clone()
		{
			return new LFD(b(), a());
		}
	}
	
	/// <summary>
	/// Reports every node as size 0 in both directions, with GY always false, and holds no maps, so
	/// Ia has nothing to release.
	/// </summary>
	internal sealed class LFF:LFM
	{
		
		private LOh graph;
		
		public bool a9()
		{
			return true;
		}
		
		public void  a8(LOh graph)
		{
			this.graph = graph;
		}
		
		public bool Gn(NF v)
		{
			return graph.jG(v);
		}
		
		public int Gu(NF v)
		{
			return 0;
		}
		
		public int Gj(NF v)
		{
			return 0;
		}
		
		public bool GY(NF v)
		{
			return false;
		}
		
		public double bg()
		{
			return 1.0;
		}
		
		public int bh()
		{
			return 1;
		}
		
		public bool IO()
		{
			return false;
		}
		
		public int GD(NF v)
		{
			return 0;
		}
		
		public int GG(NF v)
		{
			return 0;
		}
		
		public void  Ia()
		{
		}
	}
	
	/// <summary>
	/// Gives every grid node the same value, gridDistance * 1.5, in both directions, and derives
	/// one shared computedGridDistance from the port data of all grid nodes.
	/// </summary>
	internal sealed class LFx:LFM
	{
		
		private LOh graph;
		
		private int portOffset;
		
		private int gridDistance;
		
		private int computedGridDistance;
		
		public LFx(int gridDistance)
		{
			this.gridDistance = gridDistance;
		}
		
		public bool a9()
		{
			return false;
		}
		
		public void  a8(LOh graph)
		{
			Nr.T(this, "Kandinsky Node Model !");
			this.graph = graph;
			// Starts at 1, and each grid node then feeds entries [k][0] and [k][2] of its jW table
			// into it. With no grid nodes, bg returns 2 and GD/GG return 1.
			computedGridDistance = 1;
			BI geometricGraph = (BI)(object) graph.p();
			NM nc = graph.p().xm();
			while (nc.D)
			{
				NF node;
				if (graph.jG(node = nc.O))
				{
					geometricGraph.g(node, gridDistance * 1.5, gridDistance * 1.5);
					int[][] m = graph.jW(node);
					computedGridDistance = kL.W(computedGridDistance, m[0][0], 71, 16);
					computedGridDistance = kL.W(computedGridDistance, m[1][0], 968, 927);
					computedGridDistance = kL.W(computedGridDistance, m[2][0], 640, 727);
					computedGridDistance = kL.W(computedGridDistance, m[3][0], 100, 51);
					computedGridDistance = kL.W(computedGridDistance, m[0][2], 517, 594);
					computedGridDistance = kL.W(computedGridDistance, m[1][2], 812, 891);
					computedGridDistance = kL.W(computedGridDistance, m[2][2], 299, 380);
					// The last entry is combined with a plain maximum, so the result is never
					// below m[3][2] of any grid node.
					computedGridDistance = Math.Max(computedGridDistance, m[3][2]);
				}
				nc.Ph();
			}
			// Set only after the loop; Gu and Gj return 0 if called before a8.
			portOffset = 2;
		}
		
		public bool Gn(NF v)
		{
			return graph.jG(v);
		}
		
		public int Gu(NF v)
		{
			return portOffset;
		}
		
		public int Gj(NF v)
		{
			return portOffset;
		}
		
		public bool GY(NF v)
		{
			return Gn(v);
		}
		
		/// <summary>
		/// Twice the shared distance. This model also reports 2 from bh and true from IO, where LFw
		/// reports 1 and false.
		/// </summary>
		public double bg()
		{
			return 2 * computedGridDistance;
		}
		
		public int bh()
		{
			return 2;
		}
		
		public bool IO()
		{
			return true;
		}
		
		public int GD(NF v)
		{
			return computedGridDistance;
		}
		
		public int GG(NF v)
		{
			return computedGridDistance;
		}
		
		public void  Ia()
		{
		}
		
		/// <summary>
		/// Loops over a switch on state, reading its next state from shared static tables, and
		/// leaves only through states 2 or 11 with result. State 4 sets result from
		/// String.EndsWith, so value and suffix must be strings at runtime there, and state 3
		/// clears it. Each pass through state 1 also rewrites entry 67 of the shared table
		/// cO.YYU.Nm.
		/// </summary>
		internal static bool o<T0, T1>(T1 value, T0 suffix, short key, int seed) where T0:class where T1:class
		{
			bool result = false;
			int factor = 0;
			int counter = 0;
			char[] table1 = NF.aX.T;
			int[] table2 = cO.YYU.Nm;
			byte[] table3 = eT.nt.Ne;
			char[] table4 = Iw.pQ.Nb;
			char[] table5 = jT.YHt.NO;
			int state = 1;
			while (true)
			{
				switch (state)
				{
					case 0:
					{
						counter++;
						factor = 65;
						state = 6;
						break;
					}
					
					case 1:
					{
						int mixed = (seed ^ key) - 33;
						int current = counter;
						cO.YYU.Nm[67] = cO.YYU.Nm[67] - seed & 55;
						if ((mixed ^ current) == 0)
							state = table2[99] - 38735;
						else
							state = 3;
						break;
					}
					
					case 2:
					case 11:
					{
						return result;
					}
					
					case 3:
					{
						result = false;
						state = table3[109];
						break;
					}
					
					case 4:
					{
						result = ((System.String)(object) value).EndsWith((System.String)(object) suffix);
						state = table4[198] - table4[198];
						break;
					}
					
					case 5:
					case 9:
					case 10:
					{
						state = 1;
						break;
					}
					
					case 6:
					{
						if (7608 > 951 - factor * 8)
							state = table5[62] - 57404;
						else
							state = 5;
						break;
					}
					
					case 8:
					{
						counter = 0;
						state = 1;
						break;
					}
					
					default:
					{
						state = table1[115] - 35841;
						break;
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Pads nodes so each side is a multiple of gridDistance. It records each edge's end directions
	/// and end points so that r can shrink nodes back and move the endpoints by the padding.
	/// </summary>
	internal sealed class LFe
	{
		
		private BI geometricGraph;
		
		private int gridDistance;
		
		private Nw portConstraints;
		
		private Ng firstDirectionMap;
		
		private Ng lastDirectionMap;
		
		private Ng sourcePointMap;
		
		private Ng targetPointMap;
		
		/// <summary>
		/// The four edge maps and the node map all come from geometricGraph. The node map is
		/// registered under ccr, so other code (LFI) can look up the YFV of each node.
		/// </summary>
		public LFe(BI geometricGraph, int gridDistance)
		{
			this.geometricGraph = geometricGraph;
			this.gridDistance = gridDistance;
			firstDirectionMap = geometricGraph.xk();
			lastDirectionMap = geometricGraph.xk();
			sourcePointMap = geometricGraph.xk();
			targetPointMap = geometricGraph.xk();
			portConstraints = geometricGraph.xd();
			((zaldaNia.jalsaTro.Algorithms.Graph) geometricGraph).L(ccr, portConstraints);
		}
		
		/// <summary>
		/// Stores the node's YFV and enlarges the node to YFV.g() at once. The YFV constructor
		/// captures the node's size before that change. Once r has run, portConstraints is null and
		/// this returns null.
		/// </summary>
		public LFe.YFV v(NF node, double top, double bottom, double left, double right)
		{
			if (portConstraints == null)
				return null;
			LFe.YFV nodeConstraint = new LFe.YFV(this, node, top, bottom, left, right);
			portConstraints.N(node, nodeConstraint);
			geometricGraph.L(node, nodeConstraint.g());
			return nodeConstraint;
		}
		
		/// <summary>
		/// Releases every map and removes the ccr registration. Setting portConstraints to null
		/// makes later calls to v and r do nothing.
		/// </summary>
		private void  cleanup()
		{
			geometricGraph.Kh(firstDirectionMap);
			geometricGraph.Kh(lastDirectionMap);
			geometricGraph.Kh(sourcePointMap);
			geometricGraph.Kh(targetPointMap);
			geometricGraph.KO(ccr);
			geometricGraph.KQ(portConstraints);
			portConstraints = null;
		}
		
		/// <summary>
		/// Takes the first two points of the edge's point sequence. For the target end, o() is
		/// applied to the sequence first. If m differs, the result is Y or j depending on which
		/// point has the smaller m; otherwise it is r or E by R. Two identical points give E.
		/// </summary>
		private LMx getDirection(Lz e, bool firstNode)
		{
			LF endpointPair = geometricGraph.uV(e);
			if (!firstNode)
			{
				endpointPair.o();
			}
			LO firstPoint = (LO) endpointPair.u();
			LO secondPoint = (LO) endpointPair.u();
			if (firstPoint.m != secondPoint.m)
			{
				if (firstPoint.m < secondPoint.m)
				{
					return LMx.Y;
				}
				else
				{
					return LMx.j;
				}
			}
			else
			{
				if (firstPoint.R < secondPoint.R)
				{
					return LMx.r;
				}
				else
				{
					return LMx.E;
				}
			}
		}
		
		/// <summary>
		/// Edge directions and end points must be recorded before any B call, because B moves nodes
		/// and endpoints and then reads these maps.
		/// </summary>
		public void  r()
		{
			if (portConstraints == null)
				return;
			NL ec = geometricGraph.xn();
			while (ec.D)
			{
				Lz g = ec.Y;
				firstDirectionMap.N(g, getDirection(g, true));
				lastDirectionMap.N(g, getDirection(g, false));
				sourcePointMap.N(g, geometricGraph.uO(g));
				targetPointMap.N(g, geometricGraph.uq(g));
				ec.Ph();
			}
			NM nc = geometricGraph.xm();
			while (nc.D)
			{
				NF node = nc.O;
				LFe.YFV info = (LFe.YFV) portConstraints.N(node);
				if (info != null)
					info.B();
				nc.Ph();
			}
			cleanup();
		}
		
		public static readonly System.String ccr = "MIN_DIST_DP_KEY";
		
		/// <summary>
		/// The padding of one node, stored in sizes as top, bottom, left and right, each rounded up
		/// to a multiple of gridDistance.
		/// </summary>
		public sealed class YFV
		{
			
			private NF node;
			
			private int[] sizes;
			
			private LP oldSize;
			
			private readonly LFe owner;
			
			public YFV(LFe grid, NF node, double top, double bottom, double left, double right)
			{
				owner = grid;
				
				this.node = node;
				sizes = new int[4];
				// gridDistance must be nonzero, because the % operations below would throw.
				int topSize = kL.W(0, NP.Fk(Lwc.Y(top, 602, 521)), 96, 55);
				int bottomSize = kL.W(0, NP.Fk(Lwc.Y(bottom, 367, 316)), 415, 456);
				int leftSize = kL.W(0, NP.Fk(Lwc.Y(left, 198, 149)), 78, 25);
				int rightSize = kL.W(0, NP.Fk(Lwc.Y(right, 41, 122)), 402, 453);
				int itop, ibottom, ileft, iright;
				if (topSize % owner.gridDistance == 0)
				{
					itop = 0;
				}
				else
				{
					itop = owner.gridDistance - topSize % owner.gridDistance;
				}
				if (bottomSize % owner.gridDistance == 0)
				{
					ibottom = 0;
				}
				else
				{
					ibottom = owner.gridDistance - bottomSize % owner.gridDistance;
				}
				// Keeps top+bottom an even number of grid steps by giving one extra step to the
				// side with less padding (top on a tie). With gridDistance 10, top 13 and bottom
				// 10, the padding is 7 and 0, so the total of 3 steps is odd. Bottom then gets 10
				// more, giving 20 and 20.
				if ((topSize + itop + bottomSize + ibottom) / owner.gridDistance % 2 == 1)
				{
					if (itop <= ibottom)
						itop += owner.gridDistance;
					else
						ibottom += owner.gridDistance;
				}
				if (leftSize % owner.gridDistance == 0)
				{
					ileft = 0;
				}
				else
				{
					ileft = owner.gridDistance - leftSize % owner.gridDistance;
				}
				if (rightSize % owner.gridDistance == 0)
				{
					iright = 0;
				}
				else
				{
					iright = owner.gridDistance - rightSize % owner.gridDistance;
				}
				if ((leftSize + ileft + rightSize + iright) / owner.gridDistance % 2 == 1)
				{
					if (ileft <= iright)
						ileft += owner.gridDistance;
					else
						iright += owner.gridDistance;
				}
				this.sizes[0] = topSize + itop;
				this.sizes[1] = bottomSize + ibottom;
				this.sizes[2] = leftSize + ileft;
				this.sizes[3] = rightSize + iright;
				// Read before LFe.v enlarges the node, so this is the size that B restores.
				oldSize = owner.geometricGraph.uN(node);
			}
			
			public int a()
			{
				return sizes[0];
			}
			
			public int h()
			{
				return sizes[1];
			}
			
			public int c()
			{
				return sizes[2];
			}
			
			public int b()
			{
				return sizes[3];
			}
			
			/// <summary>
			/// Reads the node's current size from its own graph (node.y). Height gains top and
			/// bottom (indices 0 and 1); width gains left and right.
			/// </summary>
			public LP g()
			{
				BI graph = (BI)(object) node.y;
				double width = graph.uu(node);
				double height = graph.ua(node);
				for (int k = 0; k < sizes.Length; k++)
				{
					if (k == 0 || k == 1)
						height += sizes[k];
					else
						width += sizes[k];
				}
				return new LP(width, height);
			}
			
			/// <summary>
			/// Does nothing when all four paddings are 0. Otherwise it restores the old size and
			/// shifts the location by (left, top). Outgoing edges then have their source point
			/// moved, and incoming edges their target point, by the padding on the recorded side.
			/// </summary>
			public void  B()
			{
				if (!X())
					return;
				LO location = owner.geometricGraph.uy(node);
				LO newLocation = new LO(location.m + c(), location.R + a());
				owner.geometricGraph.L(node, oldSize);
				owner.geometricGraph.e(node, newLocation);
				NL ec = node.pp();
				while (ec.D)
				{
					Lz edge = ec.Y;
					LO point = (LO) owner.sourcePointMap.N(edge);
					LMx direction = (LMx) owner.firstDirectionMap.N(edge);
					if (direction.jZ(LMx.E))
						owner.geometricGraph.O(edge, new LO(point.m, point.R + a()));
					else if (direction.jZ(LMx.r))
						owner.geometricGraph.O(edge, new LO(point.m, point.R - h()));
					else if (direction.jZ(LMx.j))
						owner.geometricGraph.O(edge, new LO(point.m + c(), point.R));
					else if (direction.jZ(LMx.Y))
						owner.geometricGraph.O(edge, new LO(point.m - b(), point.R));
					ec.Ph();
				}
				ec = node.pM();
				while (ec.D)
				{
					Lz edge = ec.Y;
					LO point = (LO) owner.targetPointMap.N(edge);
					LMx direction = (LMx) owner.lastDirectionMap.N(edge);
					if (direction.jZ(LMx.E))
						owner.geometricGraph.q(edge, new LO(point.m, point.R + a()));
					else if (direction.jZ(LMx.r))
						owner.geometricGraph.q(edge, new LO(point.m, point.R - h()));
					else if (direction.jZ(LMx.j))
						owner.geometricGraph.q(edge, new LO(point.m + c(), point.R));
					else if (direction.jZ(LMx.Y))
						owner.geometricGraph.q(edge, new LO(point.m - b(), point.R));
					ec.Ph();
				}
			}
			
			public LP d()
			{
				return oldSize;
			}
			
			/// <summary>
			/// True if any side has positive padding; used by B to skip nodes that were never
			/// enlarged.
			/// </summary>
			public bool X()
			{
				for (int k = 0; k < sizes.Length; k++)
				{
					if (sizes[k] > 0)
						return true;
				}
				return false;
			}
		}
	}
	
	/// <summary>
	/// Treats every node as a point: sizes and centre offsets are 0, and GY follows jG directly.
	/// </summary>
	internal sealed class LFa:LFM
	{
		
		private LOh graph;
		
		public bool a9()
		{
			return true;
		}
		
		public void  a8(LOh graph)
		{
			Nr.T(this, "Point Node Model !");
			this.graph = graph;
		}
		
		public bool Gn(NF v)
		{
			return graph.jG(v);
		}
		
		public int Gu(NF v)
		{
			return 0;
		}
		
		public int Gj(NF v)
		{
			return 0;
		}
		
		public bool GY(NF v)
		{
			return graph.jG(v);
		}
		
		public double bg()
		{
			return 1.0;
		}
		
		public int bh()
		{
			return 1;
		}
		
		public bool IO()
		{
			return true;
		}
		
		public int GD(NF v)
		{
			return 0;
		}
		
		public int GG(NF v)
		{
			return 0;
		}
		
		public void  Ia()
		{
		}
	}
	
	/// <summary>
	/// Picks a grid step (gridSize) fine enough that each node's ports fit. It then stores each
	/// grid node's size in steps and its centre offset, using the padding registered under LFe.ccr.
	/// </summary>
	internal sealed class LFI:LFM
	{
		
		private LOh graph;
		
		private Nw gridBoundNodeMap;
		
		private Nw nodeSizeNodeMap;
		
		private Nw nodeCenterNodeMap;
		
		private int gridSize;
		
		private int gridDistance;
		
		public LFI(int gridDistance)
		{
			this.gridDistance = gridDistance;
		}
		
		public void  a8(LOh graph)
		{
			Nr.T(this, "Prescribed size model !");
			this.graph = graph;
			BI geometricGraph = (BI)(object) graph.p();
			// gridBoundNodeMap is filled for every node, so Gn works for all nodes.
			// nodeSizeNodeMap and nodeCenterNodeMap are filled only for grid nodes.
			gridBoundNodeMap = geometricGraph.xd();
			nodeSizeNodeMap = geometricGraph.xd();
			nodeCenterNodeMap = geometricGraph.xd();
			double tmpPrecision = gridDistance;
			Lh gridTopProperty = geometricGraph.PW(za.m);
			Lh portConstraints = geometricGraph.PW((object) LFe.ccr);
			NM nc = geometricGraph.xm();
			while (nc.D)
			{
				NF node = nc.O;
				if (!graph.jG(node))
				{
					gridBoundNodeMap.m(node, false);
				}
				else
				{
					gridBoundNodeMap.m(node, true);
					int[][] ports = graph.jW(node);
					int[] sides = new int[4];
					for (int k = 0; k < 4; k++)
					{
						int first = ports[k][0];
						int last = ports[k][2];
						// If the first and last port entries are equal, that value is the side's
						// count. Otherwise the count comes from the larger of the two, adjusted by
						// entry [k][1].
						if (first == last)
							sides[k] = first;
						else
							sides[k] = kL.W(0, Math.Max(first, last) - (1 - ports[k][1]), 523, 604);
					}
					int inset = 0;
					if (gridTopProperty != null)
						inset = gridTopProperty.k(node);
					int gridTop = 0;
					int gridBottom = 0;
					int gridLeft = 0;
					int gridRight = 0;
					if (portConstraints != null)
					{
						LFe.YFV constraint = (LFe.YFV) portConstraints.N(node);
						if (constraint != null)
						{
							gridTop = constraint.a();
							gridBottom = constraint.h();
							gridLeft = constraint.c();
							gridRight = constraint.b();
						}
					}
					int vertical = Math.Max(sides[1], sides[3]);
					int horizontal = Math.Max(sides[0], sides[2]);
					// Half the node's width and height after the port padding is removed, then
					// reduced by the inset.
					double iw = (geometricGraph.uu(node) - gridLeft - gridRight) / 2d;
					double ih = (geometricGraph.ua(node) - gridTop - gridBottom) / 2d;
					if (inset > OL.wi.P(iw, ih, 486, 438))
						inset = NP.Fk(eL.u(OL.wi.P(iw, ih, 696, 744), 876, '\u0306'));
					iw -= inset;
					ih -= inset;
					// An axis with no ports keeps the value int.MaxValue, so it never lowers
					// tmpPrecision, which starts at gridDistance.
					double xPrecision = 2147483647.0;
					double yPrecision = 2147483647.0;
					if (vertical > 0)
						yPrecision = ih / vertical;
					if (yPrecision < tmpPrecision)
						tmpPrecision = yPrecision;
					if (horizontal > 0)
						xPrecision = iw / horizontal;
					if (xPrecision < tmpPrecision)
						tmpPrecision = xPrecision;
				}
				nc.Ph();
			}
			// A precision of 0 becomes 1 before the division below.
			if (tmpPrecision == 0d)
				tmpPrecision = 1d;
			if (tmpPrecision > 1d)
				tmpPrecision = eL.u(tmpPrecision, 271, '\u0165');
			else
				tmpPrecision = 1d / Lwc.Y(1d / tmpPrecision, 594, 513);
			// If tmpPrecision ends up as 3 with gridDistance 10, gridSize = ceil(3.33) = 4, and
			// tmpPrecision is recomputed as 10/4 = 2.5 for the second pass.
			gridSize = NP.Fk(System.Math.Ceiling(gridDistance / tmpPrecision));
			tmpPrecision = (double) gridDistance / (double) gridSize;
			nc = geometricGraph.xm();
			while (nc.D)
			{
				NF node = nc.O;
				if (graph.jG(node))
				{
					int inset = 0;
					if (gridTopProperty != null)
						inset = gridTopProperty.k(node);
					int gridTop = 0;
					int gridBottom = 0;
					int gridLeft = 0;
					int gridRight = 0;
					if (portConstraints != null)
					{
						LFe.YFV constraint = (LFe.YFV) portConstraints.N(node);
						if (constraint != null)
						{
							gridTop = constraint.a();
							gridBottom = constraint.h();
							gridLeft = constraint.c();
							gridRight = constraint.b();
						}
					}
					double w = geometricGraph.uu(node) / 2d;
					double h = geometricGraph.ua(node) / 2d;
					// Multiplying by 2 makes both step counts even.
					int dim = NP.Fk(Lwc.Y(w / gridDistance, 305, 354)) * 2;
					int dim2 = NP.Fk(Lwc.Y(h / gridDistance, 871, 820)) * 2;
					// The inset is capped here just as in the first pass, so both passes use the
					// same inset.
					if (inset > OL.wi.P((2d * w - gridLeft - gridRight) / 2d, (2d * h - gridTop - gridBottom) / 2d, 961, 913))
					{
						inset = NP.Fk(eL.u(OL.wi.P((2d * w - gridLeft - gridRight) / 2d, (2d * h - gridTop - gridBottom) / 2d, 708, 660), 613, '\u020f'));
					}
					// The offset is half the node's span in steps, minus the distance that the
					// node's inset half-size covers at the final precision.
					int centerX = NP.Fk(dim * gridSize / 2 - eL.u((w - inset) / tmpPrecision, 942, '\u03c4'));
					int centerY = NP.Fk(dim2 * gridSize / 2 - eL.u((h - inset) / tmpPrecision, 32, 'J'));
					nodeCenterNodeMap.N(node, new LFD(centerX, centerY));
					nodeSizeNodeMap.N(node, new LFD(dim, dim2));
				}
				nc.Ph();
			}
		}
		
		public bool a9()
		{
			return false;
		}
		
		public int GD(NF v)
		{
			LFD p = (LFD) nodeCenterNodeMap.N(v);
			return p.P;
		}
		
		public int GG(NF v)
		{
			LFD p = (LFD) nodeCenterNodeMap.N(v);
			return p.d;
		}
		
		public bool Gn(NF v)
		{
			return gridBoundNodeMap.m(v);
		}
		
		public int Gu(NF v)
		{
			LFD p = (LFD) nodeSizeNodeMap.N(v);
			return p.P;
		}
		
		public int Gj(NF v)
		{
			LFD p = (LFD) nodeSizeNodeMap.N(v);
			return p.d;
		}
		
		public bool GY(NF v)
		{
			return Gn(v);
		}
		
		/// <summary>
		/// Unlike the other models, this one returns the step count computed in a8 rather than a
		/// constant or a multiple of the grid distance.
		/// </summary>
		public double bg()
		{
			return gridSize;
		}
		
		public int bh()
		{
			return 1;
		}
		
		public bool IO()
		{
			return true;
		}
		
		/// <summary>
		/// Gives all three node maps back to the graph; none of the lookups may be used afterwards.
		/// </summary>
		public void  Ia()
		{
			graph.p().KQ(gridBoundNodeMap);
			graph.p().KQ(nodeSizeNodeMap);
			graph.p().KQ(nodeCenterNodeMap);
		}
	}
}
