/*
 * Builds and maintains a constraint graph for one direction (type 0 or 1) of a drawing. Chains of
 * drawing nodes become segments, each with one graph node. Drawing edges and relations then become
 * minimum-distance edges, and other relations become max-distance records. The constructor builds
 * segments first and then constraints. UpdateMinDist rebuilds the edges and switches back to map
 * mode. ComputeLongestPaths fills a segment-by-segment matrix and switches to matrix mode, which
 * GetMinDist(DGK,DGK), AreSeparated, Separate and ReduceTransitively require. Distances live in
 * minDistMap per edge in map mode and in matrix per segment pair in matrix mode.
 */
using System;
using System.Collections;
using System.Text;

namespace B
{
	internal sealed partial class DGq
	{
		private int type;
		private DwS drawing;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private wM minDistMap;
		private wM weightMap;
		private wV graphNodeToSegment;
		private wV maxDistRelations;
		private wV nodeToSegment;
		private DGP matrix;
		private int segmentCount;
		private DGK[] segments;
		private bool matrixMode;

		public DGq(int typeT, DwS v)
		{
			type = typeT;
			drawing = v;
			BuildSegments(typeT, v);
			Initialize();
		}

		public void Initialize()
		{
			BuildMinDistGraph(type, drawing);
			BuildMaxDistRelations(type, drawing);
		}

		public void UpdateMinDist()
		{
			BuildMinDistGraph(type, drawing);
		}

		/// <summary>
		/// Drops the segment map from the drawing's graph and clears references; the instance is
		/// unusable afterwards.
		/// </summary>
		public void Release()
		{
			drawing.p().TG(nodeToSegment);
			graph = null;
			matrix = null;
			caj = null;
			segments = null;
		}

		public wq GetSegmentIterator()
		{
			return caj.B();
		}

		public Dq GetSegmentCursor()
		{
			return caj.Y();
		}

		public int SegmentCount
		{
			get { return segmentCount; }
		}

		public DGK GetSegment(wG eL)
		{
			return (DGK)nodeToSegment.m(eL);
		}

		public DGK GetSegment(Dz s)
		{
			return GetSegment(s.M);
		}

		public wD GetEdges()
		{
			return graph.OI();
		}

		/// <summary>
		/// In matrix mode the edge's end nodes are looked up through the segment matrix instead of
		/// the edge map.
		/// </summary>
		public double GetMinDist(Dz s)
		{
			if(matrixMode)
				return GetMinDist(s.M, s.H);
			return minDistMap.N(s);
		}

		public double GetMinDist(wG source, wG target)
		{
			if(matrixMode)
				return matrix.sx(GetSegmentOfGraphNode(source).Index(), GetSegmentOfGraphNode(target).Index());
			Dz s = source.ua(target);
			// A missing edge reads as unconstrained, reported as int.MaxValue.
			if(s == null) return int.MaxValue;
			return minDistMap.N(s);
		}

		public int GetMinDist(DGK f_T, DGK j_I)
		{
			if(!(f_T.Type==type && j_I.Type==type))
				throw new Exception("Invalid call to get min-dist !");
			if(!matrixMode)
				throw new Exception("getMinDist not permitted in nonmatrix mode");
			return matrix.sx(f_T.Index(), j_I.Index());
		}

		public DGK GetSegmentOfGraphNode(wG eL)
		{
			return (DGK)graphNodeToSegment.m(eL);
		}

		/// <summary>
		/// Raises the distance between two segments to at least the requested value plus the
		/// source's upper and the target's lower margin. For example, 10 with margins 2 and 3 gives
		/// 15. A constraint never decreases. The return is the new or existing edge, or null in
		/// matrix mode when an entry already existed and no edge was created.
		/// </summary>
		public Dz SetMinDist(DGK d5, DGK dJ, int y0)
		{
			if(!(d5.Type==type && dJ.Type==type))
				throw new Exception("Invalid call to set min-dist !");

			wG n = d5.Node;
			wG kN = dJ.Node;
			y0 += d5.UpperMargin + dJ.LowerMargin;

			if(matrixMode)
			{
				// int.MaxValue marks an absent pair, so a new edge with weight 0 is created only
				// then.
				if(matrix.sx(d5.Index(),dJ.Index())==int.MaxValue)
				{
					matrix.c(d5.Index(),dJ.Index(),y0);
					Dz created = graph.u(n,kN);
					SetWeight(created,0);
					return created;
				}
				if(matrix.sx(d5.Index(),dJ.Index())<y0)
					matrix.c(d5.Index(),dJ.Index(),y0);
				return null;
			}

			Dz s = n.ua(kN);
			if(s != null)
			{
				if(minDistMap.N(s)<y0)
					minDistMap.N(s,(double)y0);
				return s;
			}
			s = graph.u(n,kN);
			minDistMap.N(s,(double)y0);
			SetWeight(s, 0);
			return s;
		}

		public DGO GetMaxDistRelation(DGK n)
		{
			wG n1 = n.Node;
			return (DGO)maxDistRelations.m(n1);
		}

		public void SetWeight(Dz s, int w)
		{
			weightMap.q(s, w);
		}

		public int GetWeight(Dz s)
		{
			// Edges without a stored weight count as weight 0.
			object value = weightMap.m(s);
			if(value==null) return 0;
			return weightMap.q(s);
		}

		public bool AreSeparated(DGK l_I, DGK ws)
		{
			if(!matrixMode)
				throw new Exception("areSeparated in non-matrix mode");
			// Two segments count as separated once any distance entry exists between them.
			return matrix.sx(l_I.Index(), ws.Index())!=int.MaxValue;
		}

		/// <summary>
		/// Forces ws to lie beyond l_I and propagates this to l_I's predecessors and ws's
		/// successors. Each pair (source, target) gets at least dist(source,l_I) + dist(ws,target)
		/// + 1. For example, 2 and 3 give 6. An absent pair also gets a new edge.
		/// </summary>
		public void Separate(DGK l_I, DGK ws)
		{
			if(!matrixMode)
				throw new Exception("separate in non-matrix mode");
			DGK source = l_I;
			wD inEdges = l_I.Node.rO();
			// The source is l_I first, then each predecessor in turn; for each source the target
			// is ws first, then each successor.
			while(true)
			{
				wD outEdges = ws.Node.rY();
				DGK target = ws;
				while(true)
				{
					int dist = matrix.sx(source.Index(), target.Index());
					if(dist==int.MaxValue)
					{
						Dz si = graph.u(source.Node, target.Node);
						matrix.c(source.Index(), target.Index(), matrix.sx(source.Index(), l_I.Index()) + matrix.sx(ws.Index(), target.Index()) + 1);
						SetWeight(si, 0);
					}
					else
					{
						int newDist = matrix.sx(source.Index(), l_I.Index()) + matrix.sx(ws.Index(), target.Index()) + 1;
						if(newDist > dist)
							matrix.c(source.Index(), target.Index(), newDist);
					}
					if(!outEdges.C) break;
					target = GetSegmentOfGraphNode(outEdges.b.H);
					outEdges.T();
				}
				if(!inEdges.C) return;
				source = GetSegmentOfGraphNode(inEdges.b.M);
				inEdges.T();
			}
		}

		/// <summary>
		/// A segment starts at every node without an outgoing backward-kind edge and follows
		/// forward-kind edges, adding each reached node. Type 1 chains along J and type 0 along
		/// bxx. Unknown types are reported and leave the instance without segments.
		/// </summary>
		private void BuildSegments(int typeT, DwS dc)
		{
			zaldaNia.jalsaTro.Algorithms.Graph sg = dc.p();
			DUF forward, backward;
			short kind;
			switch(typeT)
			{
				case 1:
					forward = DUF.J;
					backward = DUF.I;
					kind = 1;
					break;
				case 0:
					forward = DUF.bxx;
					backward = DUF.n;
					kind = 0;
					break;
				default:
					wx.f("Constraint Graph Constructor: Unknown type:" + typeT);
					return;
			}

			graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			graphNodeToSegment = graph.OQ();
			nodeToSegment = sg.OQ();
			caj = new Dx();
			segmentCount = 0;

			wU nodes = sg.OT();
			while(nodes.C)
			{
				wG n = nodes.f;
				Dz lt = FindEdge(n, backward, dc);
				if(lt == null)
				{
					wG segmentNode = graph.d();
					DGK nh = new DGK(segmentNode, segmentCount, kind);
					caj.Add(nh);
					segmentCount++;
					graphNodeToSegment.m(segmentNode, nh);
					nodeToSegment.m(n, nh);
					nh.AddNode(n);
					lt = FindEdge(n, forward, dc);
					while(lt != null)
					{
						n = lt.H;
						nh.AddNode(n);
						nodeToSegment.m(n, nh);
						// Each chained edge folds its values into the segment's margins through
						// DK.dT.k.
						nh.LowerMargin = DK.dT.k(dc.sP(lt), nh.LowerMargin, 580, 583);
						nh.UpperMargin = DK.dT.k(dc.sl(lt), nh.UpperMargin, 952, 955);
						lt = FindEdge(n, forward, dc);
					}
				}
				nodes.T();
			}

			// The array lets matrix indices be mapped back to segments; index equals creation
			// order.
			segments = new DGK[segmentCount];
			wq it = caj.B();
			while(it.M)
			{
				DGK segment = (DGK)it.m();
				segments[segment.Index()] = segment;
			}
			minDistMap = graph.OE();
			weightMap = graph.OE();
		}

		private void BuildMinDistGraph(int typeT, DwS dc)
		{
			// Rebuilding discards every constraint edge and the matrix mode, so any separations
			// added by a sweep or by Separate must be redone.
			matrixMode = false;
			zaldaNia.jalsaTro.Algorithms.Graph sg = dc.p();
			wD ee = graph.OI();
			while(ee.C)
			{
				graph.S(ee.b);
				ee.T();
			}

			// The directions are the opposite of those used to build segments, so constraints run
			// across the chains.
			DUF forward, backward;
			switch(typeT)
			{
				case 0:
					forward = DUF.J;
					backward = DUF.I;
					break;
				case 1:
					forward = DUF.bxx;
					backward = DUF.n;
					break;
				default:
					wx.M(this, 1, "Constraint Graph Constructor: Unknown type:" + typeT);
					return;
			}

			wD edges = sg.OI();
			while(edges.C)
			{
				Dz k = edges.b;
				if(dc.xy(k))
				{
					DGK source = null;
					DGK target = null;
					if(dc.sE(k).xL(forward))
					{
						source = GetSegment(k.M);
						target = GetSegment(k.H);
					}
					if(dc.sE(k).xL(backward))
					{
						source = GetSegment(k.H);
						target = GetSegment(k.M);
					}
					// Edges whose kind matches neither direction, or whose ends have no segment,
					// add no constraint.
					if(source != null && target != null)
					{
						Dz s = SetMinDist(source, target, dc.xB(k));
						int weight = wF.Lu(dc.xW(k));
						// The edge weight only grows, keeping the largest weight among drawing
						// edges between the same segments.
						if(GetWeight(s) < weight)
							SetWeight(s, weight);
					}
				}
				edges.T();
			}

			Dq it = dc.i();
			while(it.C)
			{
				DUb relation = (DUb)it.M;
				// Relations with a() equal to 2 are skipped here; BuildMaxDistRelations skips a()
				// equal to 1 instead.
				if(relation.a() != 2)
				{
					DGK source = null;
					DGK target = null;
					if(relation.c().xL(forward))
					{
						source = GetSegment(relation.e());
						target = GetSegment(relation.b());
					}
					if(relation.c().xL(backward))
					{
						source = GetSegment(relation.b());
						target = GetSegment(relation.e());
					}
					if(source != null && target != null)
						SetMinDist(source, target, relation.d());
				}
				it.T();
			}
		}

		/// <summary>
		/// Computes all-pairs longest distances between segments. The diagonal is 0, absent pairs
		/// are int.MaxValue, and direct entries come from the edge distances. Nodes are then
		/// relaxed in the order that LF.f(graph).l() yields, which gives longest paths only if
		/// every node comes after its predecessors.
		/// </summary>
		public void ComputeLongestPaths()
		{
			wx.M(this, 3, "-----> All Pair Longest Path:");
			matrixMode = true;
			matrix = new DGP(segmentCount);
			for(int f=0;f<segmentCount;f++)
			{
				for(int j=0;j<segmentCount;j++)
				{
					if(f==j) matrix.c(f,j,0);
					else matrix.c(f,j,int.MaxValue);
				}
			}

			wD ee = graph.OI();
			while(ee.C)
			{
				Dz s = ee.b;
				matrix.c(GetSegmentOfGraphNode(s.M).Index(),GetSegmentOfGraphNode(s.H).Index(),wF.Lu(minDistMap.N(s)));
				ee.T();
			}

			wU kII = LF.f(graph).l();
			while(kII.C)
			{
				wG n = kII.f;
				int nj = GetSegmentOfGraphNode(n).Index();
				wD outEdges = n.rY();
				while(outEdges.C)
				{
					wG targetNode = outEdges.b.H;
					int y3 = GetSegmentOfGraphNode(targetNode).Index();
					int w2 = matrix.sx(nj,y3);
					for(int j=0;j<segmentCount;j++)
					{
						// Segments that cannot reach n contribute nothing; skipping them also
						// avoids adding to int.MaxValue.
						if(matrix.sx(j,nj) >= int.MaxValue) continue;
						int o = matrix.sx(j,nj)+w2;
						int current = matrix.sx(j,y3);
						// A longer path, or the first path found, replaces the entry; the first
						// path also adds a graph edge from segment j so the graph mirrors the
						// matrix.
						if(o > current || current == int.MaxValue)
						{
							if(current == int.MaxValue)
								graph.u(segments[j].Node, targetNode);
							matrix.c(j,y3,o);
						}
					}
					outEdges.T();
				}
				kII.T();
			}
		}

		/// <summary>
		/// Removes every edge whose distance is already implied by a path through other edges. It
		/// needs the matrix from ComputeLongestPaths.
		/// </summary>
		public void ReduceTransitively()
		{
			wx.M(this, 3, "-----> Transitive Reduction:");
			int[] y4 = new int[graph.e];
			LF.l(graph, y4);
			wx.M(this, 4, "Number edges:");
			wM edgeOrder = graph.OE();
			wD r6 = graph.OI();
			while(r6.C)
			{
				Dz s = r6.b;
				// Edges are ranked by the number LF.l assigned to their target node, and each
				// node's outgoing edges are sorted by this rank.
				edgeOrder.q(s, y4[s.H.e]);
				r6.T();
			}

			wx.M(this, 4, "Sort edges around nodes:");
			IComparer comparer = new EdgeOrderComparer(edgeOrder);
			wU nodes = graph.OT();
			while(nodes.C)
			{
				wG n = nodes.f;
				wx.M(this, 5, "Sort: " + GetSegmentOfGraphNode(n));
				if(n.H > 0) n.uN(comparer);
				nodes.T();
			}

			graph.Tm(edgeOrder);
			// lotmp row o holds the longest distances from o reachable through edges kept so far;
			// it is filled only as nodes are examined.
			DGP lotmp = new DGP(segmentCount);
			nodes = LF.f(graph).l();
			nodes.z();
			while(nodes.C)
			{
				wG n = nodes.f;
				wx.M(this, 4, "Examing node: " + GetSegmentOfGraphNode(n));
				int o = GetSegmentOfGraphNode(n).Index();
				for(int j=0;j<segmentCount;j++) lotmp.c(o,j,int.MaxValue);
				lotmp.c(o,o,0);
				r6 = n.rY();
				while(r6.C)
				{
					Dz s = r6.b;
					int rj = GetSegmentOfGraphNode(s.H).Index();
					int d_3 = matrix.sx(o,rj);
					wx.M(this, 4, "Examing edge: " + GetSegmentOfGraphNode(s.H) + " W: " + d_3);
					// If the kept edges already give o a distance to rj at least the edge's own,
					// the edge adds nothing and is removed.
					if(lotmp.sx(o,rj) != int.MaxValue && lotmp.sx(o,rj) >= d_3)
					{
						graph.S(s);
						wx.M(this, 4, "Remove Edge ! ");
					}
					else
					{
						// Otherwise rj's reach is merged into o's row. This relies on rj's row
						// being filled, so successors must be examined before o.
						for(int l=0;l<segmentCount;l++)
						{
							if(lotmp.sx(rj,l) == int.MaxValue) continue;
							int orims = matrix.sx(rj,l)+d_3;
							if(lotmp.sx(o,l) == int.MaxValue || lotmp.sx(o,l) < orims)
								lotmp.c(o,l,orims);
						}
					}
					r6.T();
				}
				nodes.p();
			}
		}

		/// <summary>
		/// Records each relation with a() not equal to 1 as a DGO and stores it under both segment
		/// nodes, using the same directions as the min-dist constraints.
		/// </summary>
		private void BuildMaxDistRelations(int typeT, DwS dc)
		{
			wx.M(this, 5, "Init max-dist graph: ");
			maxDistRelations = graph.OQ();
			DUF forward, backward;
			switch(typeT)
			{
				case 1:
					forward = DUF.bxx;
					backward = DUF.n;
					break;
				case 0:
					forward = DUF.J;
					backward = DUF.I;
					break;
				default:
					wx.M(this, 5, "Constraint Graph Constructor: Unknown type:" + typeT);
					return;
			}

			Dq it = dc.i();
			while(it.C)
			{
				DUb relation = (DUb)it.M;
				if(relation.a() != 1)
				{
					DGK source = null;
					DGK target = null;
					if(relation.c().xL(forward))
					{
						source = GetSegment(relation.e());
						target = GetSegment(relation.b());
					}
					if(relation.c().xL(backward))
					{
						source = GetSegment(relation.b());
						target = GetSegment(relation.e());
					}
					if(source != null && target != null)
					{
						DGO maxDist = new DGO(source, target, relation.d());
						maxDistRelations.m(source.Node, maxDist);
						maxDistRelations.m(target.Node, maxDist);
					}
				}
				it.T();
			}
		}

		internal string SegmentsToString()
		{
			StringBuilder builder=new StringBuilder();
			builder.Append("Segments of type: " + type + "\n");
			Dq it=caj.Y();
			while(it.C)
			{
				builder.Append(it.M + "\n");
				it.T();
			}
			return builder.ToString();
		}

		internal string MinDistToString()
		{
			StringBuilder retVal = new StringBuilder();
			retVal.Append("Min Dist relations: " + type + "\n");
			wD tt = graph.OI();
			while(tt.C)
			{
				Dz pssa = tt.b;
				DGK twoo = GetSegmentOfGraphNode(pssa.M);
				DGK s5 = GetSegmentOfGraphNode(pssa.H);
				retVal.Append(pssa + " " + GetMinDist(twoo,s5) + "\n");
				tt.T();
			}
			return retVal.ToString();
		}

		/// <summary>
		/// Returns the first outgoing edge of n whose kind matches, or null when none does.
		/// </summary>
		private Dz FindEdge(wG n, DUF kind, DwS dc)
		{
			wD gk = n.rY();
			while(gk.C)
			{
				Dz k = gk.b;
				if(dc.sE(k).xL(kind))
					return k;
				gk.T();
			}
			return null;
		}

		public zaldaNia.jalsaTro.Algorithms.Graph ConstraintGraph
		{
			get { return graph; }
		}

		/// <summary>
		/// Sorts edges by the number stored for them in the order map.
		/// </summary>
		private sealed class EdgeOrderComparer : IComparer
		{
			private readonly wM order;

			public EdgeOrderComparer(wM order)
			{
				this.order = order;
			}

			public int Compare(object x, object y)
			{
				Dz first = (Dz)x;
				Dz second = (Dz)y;
				return DC.X(order.q(first), order.q(second));
			}
		}
	}
}
