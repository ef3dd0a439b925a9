/*
 * Runs the subgraph pipeline over the DuL context. wh builds subgraphs with the algorithm chosen
 * by the integer setting and may recompute them. It then routes with DuG, optionally merges
 * groups, and finally copies per-edge data from each original edge onto its visible parts. a(DuL)
 * must run first, since it caches graph and tree from the context, and e4 must supply layoutGraph.
 */
namespace S
{
	internal sealed partial class Duj : Ia
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private DuD tree;
		private DuC layoutGraph;
		private DuL data;
		private int algorithm;
		private bool enabled;
		private bool groupsEnabled;
		public Duj(DuL context, eM groups)
		{
			enabled = true;
			a(context);
			clg = groups;
		}
		public void wC()
		{
		}
		public DuL d()
		{
			return data;
		}
		public void a(DuL context)
		{
			data = context;
			graph = data.d();
			tree = data.e();
		}
		public void e4(DuC value)
		{
			layoutGraph = value;
		}
		public int e()
		{
			return algorithm;
		}
		public void a(int value)
		{
			algorithm = value;
		}
		public bool c()
		{
			return enabled;
		}
		public void a(bool value)
		{
			enabled = value;
		}
		public bool f()
		{
			return groupsEnabled;
		}
		public void b(bool value)
		{
			groupsEnabled = value;
		}
		/// <summary>
		/// Only groups with more than one member are kept.
		/// </summary>
		private eM CollectGroups()
		{
			eM result = new eM();
			eM[] groups = su.M(graph);
			for (int i = 0; i < groups.Length; i++)
			{
				eM group = groups[i];
				if (((DX) group).c <= 1)
				{
					continue;
				}
				result.v(group);
			}
			return result;
		}
		public void wh()
		{
			// The edge array is taken before anything else runs; the final loop looks up each of
			// these edges' parts in the context.
			Dz[] edges = layoutGraph.k().pQ();
			data.a(layoutGraph);
			eM groups = CollectGroups();
			Dua subgraphAlgorithm = CreateAlgorithm();
			subgraphAlgorithm.ym(data);
			G = subgraphAlgorithm.g2();
			// Setting 1 builds subgraphs with DuT and then calls Recompute, which may rebuild G
			// with setting 0.
			if (algorithm == 1)
			{
				Recompute(G);
			}
			Duy.Q(data);
			Duv.L(data);
			data.M();
			DuG router = new DuG(data);
			router.a(enabled);
			router.Y(G);
			router.P();
			if (groupsEnabled)
			{
				Duw merger = new Duw(data);
				merger.I(groups);
			}
			data.X();
			Dun.L(data, clg);
			for (int l = 0; l < edges.Length; l++)
			{
				AssignEdgeData(edges[l], data.P(edges[l]));
			}
		}
		private eM FilterEdges(eM edges)
		{
			if (edges != null)
			{
				eM result = new eM();
				eD cursor = edges.c();
				while (cursor.L)
				{
					Dz edge = cursor.h;
					if (!data.mD(edge))
					{
						result.Add(edge);
					}
					((Df) cursor).h();
				}
				return result;
			}
			return null;
		}
		private void AssignEdgeData(Dz edge, eM parts)
		{
			eL map = (eL) graph.Od(IO.r);
			Iq template = (Iq) map.u(edge);
			eM visible = FilterEdges(parts);
			if (template != null)
			{
				if (visible != null)
				{
					// The template is copied once per visible part. Every part after the first has
					// E set to 0 and every part before the last has G set to 0. With three parts,
					// the first keeps E, the last keeps G, and the middle part has both cleared.
					int l = 0;
					eD cursor = visible.c();
					while (cursor.L)
					{
						Iq copy = template.H();
						if (l > 0)
						{
							copy.E = 0;
						}
						if (l < ((DX) visible).c - 1)
						{
							copy.G = 0;
						}
						map.h(cursor.h, copy);
						((Df) cursor).h();
						l++;
					}
				}
			}
		}
		private Dua CreateAlgorithm()
		{
			switch (algorithm)
			{
				case 0:
					return new DuI();
				case 1:
					return new DuT();
				default:
					// Any setting other than 0 or 1 throws.
					throw new System.Exception("Bad subgraph algorithm!");
			}
		}
		private void Recompute(eM subgraph)
		{
			data.M();
			// If the Duq.o check passes, the DuT result in G is kept and the context is closed
			// with X.
			if (Duq.o(graph, tree))
			{
				data.X();
				return;
			}
			Dz[] edges = graph.pQ();
			for (int i = 0; i < edges.Length; i++)
			{
				Dz edge = edges[i];
				// Edges that data.L accepts are passed to graph.H, and every edge in G is passed
				// to graph.Op, before G is rebuilt with setting 0.
				if (!data.L(edge))
				{
					continue;
				}
				graph.H(edge);
			}
			eD cursor = G.c();
			while (cursor.L)
			{
				graph.Op(cursor.h);
				((Df) cursor).h();
			}
			G = null;
			// This changes the stored setting, so e() reports 0 afterwards.
			a(0);
			Dua subgraphAlgorithm = CreateAlgorithm();
			subgraphAlgorithm.ym(data);
			G = subgraphAlgorithm.g2();
		}
	}
}
