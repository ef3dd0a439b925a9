/*
 * Builds an nij tree over a graph and hierarchy and visits its groups through nie.k. For each
 * group whose iw is false, the visitor calls TQ(graph), queries UV on the graph, then calls
 * a(graph). Collector stores the nodes found in the shared cdp list and in the group, while
 * Checker records whether UV.o held for every visited group. The static o and E each run one pass
 * on a new finder and call L on it afterward.
 */
#pragma warning disable
namespace l
{
	using System;

	/// <summary>
	/// Walks the groups of a hierarchy and collects the separating nodes of each of them.
	/// </summary>
	internal sealed partial class SeparatingNodeFinder
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private niH hierarchy;
		private nij tree;
		private int connectionMode;

		public SeparatingNodeFinder(zaldaNia.jalsaTro.Algorithms.Graph graph, niH hierarchy)
		{
			this.graph = graph;
			this.hierarchy = hierarchy;
			tree = new nij(this.graph, this.hierarchy);
			cdp = new De();
		}

		public void L()
		{
			tree.q();
		}

		public De g()
		{
			return cdp;
		}

		public static De o(zaldaNia.jalsaTro.Algorithms.Graph graph, niH hierarchy)
		{
			SeparatingNodeFinder finder = new SeparatingNodeFinder(graph, hierarchy);
			finder.Collect();
			finder.L();
			return finder.g();
		}

		public static bool E(zaldaNia.jalsaTro.Algorithms.Graph graph, niH hierarchy)
		{
			SeparatingNodeFinder finder = new SeparatingNodeFinder(graph, hierarchy);
			bool result = finder.CheckAll();
			finder.L();
			return result;
		}

		private void Collect()
		{
			connectionMode = 0;
			Run();
		}

		private void Run()
		{
			// Clearing the list first keeps nodes from an earlier run out of the result.
			cdp.Clear();
			tree.E();
			tree.v();
			VisitGroups();
			tree.J();
		}

		private void VisitGroups()
		{
			tree.r();
			nie.k(new Collector(this), tree);
			tree.I();
		}

		private bool CheckAll()
		{
			tree.E();
			tree.v();
			tree.r();
			Checker checker = new Checker(this);
			nie.k(checker, tree);
			tree.I();
			tree.J();
			return checker.valid;
		}

		private sealed class Collector : nii
		{
			internal NodeGroup group;
			private readonly SeparatingNodeFinder owner;

			public void QR(niO item)
			{
				group = (NodeGroup)item;
				if (group.iw())
					return;
				group.TQ(owner.graph);
				De found;
				// Collect always sets mode 0, which chooses UV.N; mode 1 chooses UV.v, and any
				// other value throws.
				if (owner.connectionMode == 0)
					found = UV.N(owner.graph);
				else if (owner.connectionMode == 1)
					found = UV.v(owner.graph);
				else
					throw new System.Exception("Bad connection mode!");
				for (Di cursor = found.u(); cursor.r; cursor.e())
				{
					owner.cdp.Add(cursor.T);
					// Adding the node to the group before a(graph) makes that call walk it as
					// well.
					group.TQ(cursor.T);
				}
				group.a(owner.graph);
			}

			internal Collector(SeparatingNodeFinder owner)
			{
				this.owner = owner;
			}
		}

		private sealed class Checker : nii
		{
			internal NodeGroup group;
			private readonly SeparatingNodeFinder owner;

			public void QR(niO item)
			{
				group = (NodeGroup)item;
				if (group.iw())
					return;
				group.TQ(owner.graph);
				if (!UV.o(owner.graph))
					valid = false;
				group.a(owner.graph);
			}

			internal bool valid = true;

			internal Checker(SeparatingNodeFinder owner)
			{
				this.owner = owner;
			}
		}
	}
}
#pragma warning restore
