/*
 * Builds and queries the constraint graph for the segments of one direction, type 0 or 1.
 * Construction walks the layout graph's nodes, merges each chain of nodes joined by edges of the
 * segment type into one segment, gives every segment a node in a separate graph, and indexes
 * segments by that node and by each owner node. Minimum separations are constraint edges with a
 * distance, kept either in an edge map or, in matrix mode, in a matrix indexed by segment number,
 * plus a cost per edge. A second pass stores max-distance records built from the layout's bends;
 * rebuild reruns n and that pass, refresh only n.
 */
using System;
using System.Collections;
using System.Text;

namespace k
{
	/// <summary>
	/// Encapsulates the constraint graph of all segments of one direction.
	/// </summary>
	internal sealed partial class SegmentMatrix
	{
		private int type;
		private cit layoutGraph;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		/// <summary>
		/// Minimum separation per constraint edge, read and written only outside matrix mode.
		/// </summary>
		private Hj separationMap;
		private Hj costMap;
		/// <summary>
		/// Maps each constraint-graph node to the segment it stands for.
		/// </summary>
		private He nodeSegments;
		private He maxDistEdges;
		/// <summary>
		/// Maps each layout node to the segment that contains it; it is created on the base graph,
		/// which is why dispose hands it back there.
		/// </summary>
		private He ownerSegments;
		/// <summary>
		/// Indexed by segment number; int.MaxValue in a cell means no separation has been set for
		/// that pair.
		/// </summary>
		private cal distanceMatrix;
		private int segmentCount;
		/// <summary>
		/// Segment number to segment, filled at the end of constructLayoutGraph; numbers run from 0
		/// to segmentCount-1, so every slot is set.
		/// </summary>
		private cai[] segmentsByIndex;
		private bool matrixMode;
		internal static int[] lookup;

		public SegmentMatrix(int type, cit layoutGraph)
		{
			this.type = type;
			this.layoutGraph = layoutGraph;
			constructLayoutGraph(type, layoutGraph);
			rebuild();
		}

		public void rebuild()
		{
			n(type, layoutGraph);
			constructMaxDistanceGraph(type, layoutGraph);
		}

		public void refresh()
		{
			n(type, layoutGraph);
		}

		/// <summary>
		/// Returns the owner map to the base graph, then drops the graph, matrix, segment list and
		/// index; calls that use these fields cannot be made afterwards.
		/// </summary>
		public void dispose()
		{
			layoutGraph.p().Uy(ownerSegments);
			graph = null;
			distanceMatrix = null;
			coj = null;
			segmentsByIndex = null;
		}

		public Hz segmentCursor()
		{
			return coj.N();
		}

		public cQ segmentIterator()
		{
			return coj.y();
		}

		public int SegmentCount
		{
			get { return segmentCount; }
		}

		/// <summary>
		/// Returns the segment that holds the given node of the layout graph.
		/// </summary>
		public cai getSegmentOfOwner(Hg owner)
		{
			return (cai)ownerSegments.F(owner);
		}

		public HK getEdges()
		{
			return graph.Hq();
		}

		/// <summary>
		/// Matrix mode reads the matrix by the two segments' numbers; otherwise the edge from
		/// source to target gives the distance, and a missing edge yields 2147483647.0, the
		/// int.MaxValue used elsewhere for no separation.
		/// </summary>
		public double getDistance(Hg source, Hg target)
		{
			if (matrixMode)
			{
				return distanceMatrix.cb(getSegment(source).Y(), getSegment(target).Y());
			}
			Hd edge = source.O(target);
			if (edge == null)
			{
				return 2147483647.0;
			}
			return separationMap.w(edge);
		}

		/// <summary>
		/// Throws when either segment is of another direction or when matrix mode is off.
		/// </summary>
		public int getMinDistance(cai source, cai target)
		{
			if (source.g() != type || target.g() != type)
			{
				throw new Exception("Invalid call to get min-dist !");
			}
			if (!matrixMode)
			{
				throw new Exception("getMinDist not permitted in nonmatrix mode");
			}
			return distanceMatrix.cb(source.Y(), target.Y());
		}

		/// <summary>
		/// Returns the segment of the given node of the constraint graph.
		/// </summary>
		public cai getSegment(Hg node)
		{
			return (cai)nodeSegments.F(node);
		}

		/// <summary>
		/// Sets the minimum separation between the given segments.
		/// </summary>
		public Hd setMinDistance(cai source, cai target, int distance)
		{
			if (source.g() != type || target.g() != type)
			{
				throw new Exception("Invalid call to set min-dist !");
			}
			Hg sourceNode = source.f();
			Hg targetNode = target.f();
			distance += source.h() + target.a();
			if (matrixMode)
			{
				if (distanceMatrix.cb(source.Y(), target.Y()) == int.MaxValue)
				{
					distanceMatrix.B(source.Y(), target.Y(), distance);
					Hd created = graph.t(sourceNode, targetNode);
					setCost(created, 0);
					return created;
				}
				if (distanceMatrix.cb(source.Y(), target.Y()) < distance)
				{
					distanceMatrix.B(source.Y(), target.Y(), distance);
				}
				return null;
			}
			Hd edge = sourceNode.O(targetNode);
			if (edge == null)
			{
				edge = graph.t(sourceNode, targetNode);
				separationMap.T(edge, distance);
				setCost(edge, 0);
				return edge;
			}
			if (separationMap.w(edge) < distance)
			{
				separationMap.T(edge, distance);
			}
			return edge;
		}

		public cay getMaxDistEdge(cai segment)
		{
			Hg node = segment.f();
			return (cay)maxDistEdges.F(node);
		}

		public void setCost(Hd edge, int cost)
		{
			costMap.q(edge, cost);
		}

		/// <summary>
		/// An edge that setCost was never called for reads as cost 0.
		/// </summary>
		public int getCost(Hd edge)
		{
			object value = costMap.F(edge);
			if (value == null)
			{
				return 0;
			}
			return costMap.M(edge);
		}

		public bool areSeparated(cai source, cai target)
		{
			if (!matrixMode)
			{
				throw new Exception("areSeparated in non-matrix mode");
			}
			// A pair counts as separated once any distance has been stored for it, that is, when
			// its cell is no longer int.MaxValue.
			return distanceMatrix.cb(source.Y(), target.Y()) != int.MaxValue;
		}

		/// <summary>
		/// Constructs the constraint graph for the segments of the given type.
		/// </summary>
		private void constructLayoutGraph(int type, cit layoutGraph)
		{
			zaldaNia.jalsaTro.Algorithms.Graph baseGraph = layoutGraph.p();
			ciQ segType;
			ciQ selfLoopType;
			short direction;
			switch (type)
			{
				case 1:
					segType = ciQ.ckz;
					selfLoopType = ciQ.q;
					direction = 1;
					break;
				case 0:
					segType = ciQ.V;
					selfLoopType = ciQ.S;
					direction = 0;
					break;
				default:
					HO.e("Constraint Graph Constructor: Unknown type:" + type);
					return;
			}
			graph = new zaldaNia.jalsaTro.Algorithms.Graph();
			nodeSegments = graph.HK();
			ownerSegments = baseGraph.HK();
			coj = new cN();
			segmentCount = 0;
			HN nodes = baseGraph.Hg();
			while (nodes.j)
			{
				Hg owner = nodes.W;
				Hd selfLoop = findEdge(owner, selfLoopType, layoutGraph);
				if (selfLoop == null)
				{
					Hg node = graph.t();
					cai segment = new cai(node, segmentCount, direction);
					coj.Add(segment);
					segmentCount++;
					nodeSegments.D(node, segment);
					ownerSegments.D(owner, segment);
					segment.b(owner);
					Hd edge = findEdge(owner, segType, layoutGraph);
					while (edge != null)
					{
						owner = edge.u;
						segment.b(owner);
						ownerSegments.D(owner, segment);
						segment.a(cyQ.D(layoutGraph.Q(edge), segment.a(), 478, 436));
						segment.b(cyQ.D(layoutGraph.B(edge), segment.h(), 558, 580));
						edge = findEdge(owner, segType, layoutGraph);
					}
				}
				nodes.G();
			}
			segmentsByIndex = new cai[segmentCount];
			Hz cursor = coj.N();
			while (cursor.W)
			{
				cai segment = (cai)cursor.X();
				segmentsByIndex[segment.Y()] = segment;
			}
			separationMap = graph.Hf();
			costMap = graph.Hf();
		}

		/// <summary>
		/// Constructs the maximum distance graph for the segments of the given type.
		/// </summary>
		private void constructMaxDistanceGraph(int type, cit layoutGraph)
		{
			HO.h(this, 5, "Init max-dist graph: ");
			maxDistEdges = graph.HK();
			ciQ forward;
			ciQ backward;
			switch (type)
			{
				case 1:
					forward = ciQ.V;
					backward = ciQ.S;
					break;
				case 0:
					forward = ciQ.ckz;
					backward = ciQ.q;
					break;
				default:
					HO.h(this, 5, "Constraint Graph Constructor: Unknown type:" + type);
					return;
			}
			for (cQ it = layoutGraph.i(); it.j; it.G())
			{
				clW bend = (clW)it.g;
				if (bend.a() == 1)
				{
					continue;
				}
				cai src = null;
				cai tar = null;
				if (bend.c().bP(forward))
				{
					src = getSegmentOfOwner(bend.e());
					tar = getSegmentOfOwner(bend.b());
				}
				if (bend.c().bP(backward))
				{
					src = getSegmentOfOwner(bend.b());
					tar = getSegmentOfOwner(bend.e());
				}
				// Skipped when either end node belongs to no segment of this direction.
				if (src != null && tar != null)
				{
					cay res = new cay(src, tar, bend.d());
					maxDistEdges.D(src.f(), res);
					maxDistEdges.D(tar.f(), res);
				}
			}
		}

		internal string toDebugString()
		{
			StringBuilder sb = new StringBuilder();
			sb.Append("Segments of type: " + type + "\n");
			cQ it = coj.y();
			while (it.j)
			{
				sb.Append(it.g.ToString() + "\n");
				it.G();
			}
			return sb.ToString();
		}

		/// <summary>
		/// Returns the first edge at owner, in the order owner.p gives, whose type from
		/// layoutGraph.C includes edgeType by bP; null when no such edge exists.
		/// </summary>
		private Hd findEdge(Hg owner, ciQ edgeType, cit layoutGraph)
		{
			HK edges = owner.p();
			while (edges.j)
			{
				Hd edge = edges.Q;
				if (layoutGraph.C(edge).bP(edgeType))
				{
					return edge;
				}
				edges.G();
			}
			return null;
		}

		public zaldaNia.jalsaTro.Algorithms.Graph MatrixGraph
		{
			get { return graph; }
		}

		/// <summary>
		/// Orders edges by the values the given map holds for them, compared through Hl.h.
		/// </summary>
		private sealed class EdgeValueComparer : IComparer
		{
			private readonly Hj values;

			public EdgeValueComparer(Hj values)
			{
				this.values = values;
			}

			public int Compare(object o1, object o2)
			{
				Hd e1 = (Hd)o1;
				Hd e2 = (Hd)o2;
				return Hl.h(values.M(e1), values.M(e2));
			}
		}
	}
}
