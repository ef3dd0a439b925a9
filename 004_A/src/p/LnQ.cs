/*
 * Merges edges that were split through source-side and target-side group connector nodes back into
 * whole edges, then removes the connectors. Each TrK group holds a connector node C, the original
 * edges T routed through it and per-edge links in bzb to the next part edge; byr and bys look up
 * the group of a node. The constructor and U(map, first, flags, second) store maps, data and
 * flags, and ju(Lr) fills the connector lists K and B that X and Y return. J copies the part
 * edges' geometry onto the original edges, and the parameterless U releases everything, so it must
 * come last.
 */
using zaldaNia.jalsaTro.Algorithms;
namespace p
{
	internal sealed partial class LnQ
	{
		private Lc byl;

		private Lc A;

		private ny P;

		private ny bym;

		private nT byn;

		private nT E;

		private aq byo;

		private nc byr;

		private nc bys;

		private gk K;

		private gk B;

		private nT byt;

		private xU byu;

		private ny D;

		private Lc N;

		private nT byv;

		private Lc V;

		internal static readonly string M = "SourceGroupNodeLayer";

		internal static readonly string byw = "TargetGroupNodeLayer";

		internal static readonly string byx = "SourceGroupNode";

		internal static readonly string byy = "TargetGroupNode";

		internal static readonly string byz = "GroupNodeConnectorEdge";

		internal static readonly string G = "SourceGroupNodeConnector";

		internal static readonly string S = "TargetGroupNodeConnector";

		internal static readonly string F = "SimpleSourceGroupNodeConnector";

		internal static readonly string W = "SimpleTargetGroupNodeConnector";

		/// <summary>
		/// byt and its wrapper byu exist only when graph.nh(kM.h) returns data, and U() checks byu
		/// before releasing them.
		/// </summary>
		public LnQ(aq graph, ny sourceMap, Lr groups, ny targetMap, Lc sourceData, Lc targetData, nT sourceFlags, nT targetFlags)
		{
			I = groups;
			byo = graph;
			byl = sourceData;
			A = targetData;
			P = sourceMap;
			bym = targetMap;
			byn = sourceFlags;
			E = targetFlags;
			Lc data = graph.nh(kM.h);
			if (data != null)
			{
				byt = graph.gx();
				byu = new xU((Lc)byt, (Graph)graph, kM.h);
			}
		}

		public void U(ny map, Lc first, nT flags, Lc second)
		{
			D = map;
			byv = flags;
			N = first;
			V = second;
		}

		public bool d()
		{
			return true;
		}

		public bool ju(nD node)
		{
			return byr.na(node) || bys.na(node);
		}

		/// <summary>
		/// Source groups are checked before target groups, and the result is the object the group
		/// was built with, or null.
		/// </summary>
		public object ja(nD node)
		{
			TrK group = (TrK)byr.rK(node);
			if (group != null)
			{
				return group.s;
			}
			group = (TrK)bys.rK(node);
			if (group != null)
			{
				return group.s;
			}
			return null;
		}

		/// <summary>
		/// In group order, K receives P.n of each source group's connector and B receives P.n of
		/// each target group's connector.
		/// </summary>
		public void ju(Lr list)
		{
			K = new gS();
			for (Li cell = byp.K; cell != null; cell = cell.e())
			{
				TrK group = (TrK)cell.u;
				K.Add(P.n(group.C));
			}
			B = new gS();
			for (Li cell = Q.K; cell != null; cell = cell.e())
			{
				TrK group = (TrK)cell.u;
				B.Add(P.n(group.C));
			}
		}

		public void J()
		{
			for (Li groupCell = byp.K; groupCell != null; groupCell = groupCell.e())
			{
				TrK group = (TrK)groupCell.u;
				for (Li edgeCell = group.T.K; edgeCell != null; edgeCell = edgeCell.e())
				{
					LZ edge = (LZ)edgeCell.u;
					yP path;
					// Edges that nx does not report are passed to nw first, and rh is applied to
					// their fresh path before points are appended.
					if (byo.nx(edge))
					{
						path = byo.ny(edge);
					}
					else
					{
						byo.nw(edge);
						path = byo.ny(edge);
						path.rh();
					}
					// Forward walk from the edge's source: for a split a→c→z, part a→c copies the
					// source port, adds its bends and the point at c, and part c→z adds its start
					// point and bends and copies the target port.
					LZ part = group.C.yy(edge.b);
					while (part != null)
					{
						yP partPath = byo.ny(part);
						if (part.b != edge.b)
						{
							Ly start = byo.aX(part);
							path.nn(start.V, start.bi);
						}
						else
						{
							path.K = partPath.K;
						}
						for (int i = 0; i < partPath.rs(); i++)
						{
							Ly bend = partPath.rP(i);
							path.nn(bend.V, bend.bi);
						}
						if (part.w != edge.w)
						{
							Ly end = byo.ac(part);
							path.nn(end.V, end.bi);
						}
						else
						{
							path.n = partPath.n;
						}
						part = R(part.w, edge);
					}
				}
			}
			// The buffer is cleared for each edge, because the backward walk collects points
			// target-first.
			nQ points = new nx(50);
			for (Li groupCell = Q.K; groupCell != null; groupCell = groupCell.e())
			{
				TrK group = (TrK)groupCell.u;
				for (Li edgeCell = group.T.K; edgeCell != null; edgeCell = edgeCell.e())
				{
					LZ edge = (LZ)edgeCell.u;
					yP path;
					if (byo.nx(edge))
					{
						path = byo.ny(edge);
					}
					else
					{
						byo.nw(edge);
						path = byo.ny(edge);
						path.rh();
					}
					LZ part = group.C.ye(edge.w);
					points.Clear();
					while (part != null)
					{
						yP partPath = byo.ny(part);
						if (part.w != edge.w)
						{
							points.Add(byo.ac(part));
						}
						else
						{
							path.n = partPath.n;
						}
						// Bends are added in reverse here; the loop below reverses the whole
						// buffer again so the path runs source to target.
						for (int i = partPath.rs() - 1; i >= 0; i--)
						{
							points.Add(partPath.rP(i));
						}
						if (part.b != edge.b)
						{
							points.Add(byo.aX(part));
						}
						else
						{
							path.K = partPath.K;
						}
						part = this.p(part.b, edge);
					}
					for (int i = points.A - 1; i >= 0; i--)
					{
						Ly bend = (Ly)points.x(i);
						path.nn(bend.V, bend.bi);
					}
				}
			}
			// Connectors are removed only after every path has been copied, since the walks above
			// read their part edges.
			for (Li cell = byp.K; cell != null; cell = cell.e())
			{
				nD connector = ((TrK)cell.u).C;
				if (byo.nx(connector))
				{
					((Graph)byo).p(connector);
				}
			}
			for (Li cell = Q.K; cell != null; cell = cell.e())
			{
				nD connector = ((TrK)cell.u).C;
				if (byo.nx(connector))
				{
					((Graph)byo).p(connector);
				}
			}
		}

		/// <summary>
		/// Returns null at the edge's target or at a node with no source group; otherwise it
		/// returns the group's part for this edge, or the group's default n.
		/// </summary>
		private LZ R(nD node, LZ edge)
		{
			if (node == edge.w)
			{
				return null;
			}
			TrK group = (TrK)byr.rK(node);
			if (group != null)
			{
				LZ next = (LZ)group.bzb.rK(edge);
				if (next != null)
				{
					return next;
				}
				return group.n;
			}
			return null;
		}

		/// <summary>
		/// Mirror of R for target groups, with R as the fallback part. It stops when the next part
		/// starts at a source-group node, so the backward walk adds no parts that start at a
		/// source-group node.
		/// </summary>
		private LZ p(nD node, LZ edge)
		{
			if (node == edge.b)
			{
				return null;
			}
			TrK group = (TrK)bys.rK(node);
			if (group == null)
			{
				return null;
			}
			LZ next = (LZ)group.bzb.rK(edge);
			if (next == null)
			{
				next = group.R;
			}
			if (next != null && byr.na(next.b))
			{
				return null;
			}
			return next;
		}

		/// <summary>
		/// byu.T() and byo.RY(byt) must run before byo is nulled; after this call, ju, ja and J
		/// fail with null references.
		/// </summary>
		public void U()
		{
			if (byu != null)
			{
				byu.T();
				byo.RY(byt);
				byt = null;
				byu = null;
			}
			bym = null;
			P = null;
			byo = null;
			byn = null;
			byl = null;
			byq = null;
			byp = null;
			byr = null;
			E = null;
			A = null;
			C = null;
			Q = null;
			bys = null;
			K = null;
			B = null;
			D = null;
			N = null;
			byv = null;
			V = null;
		}

		internal gk Y()
		{
			return B;
		}

		internal gk X()
		{
			return K;
		}
		internal sealed partial class TrK
		{
			public object s;

			public gk u;

			public nD C;

			public LZ n;

			public LZ R;

			public TrK bza;

			public TrK X;

			public nc bzb;

			/// <summary>
			/// T, u and bzb start empty, and s is what ja returns for this group's nodes.
			/// </summary>
			public TrK(object source)
			{
				T = new Lr();
				u = new gS();
				bzb = new gT();
				s = source;
			}
		}
	}
}
