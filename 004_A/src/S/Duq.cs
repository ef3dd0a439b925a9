/*
 * Tests or collects connectivity inside each inner node of a DuD tree over the graph. Both static
 * entry points create a DuH helper and call J and t on it. Between U and X they walk it with a
 * visitor through Due.D, then close with r and K. n collects the edges returned by su into F. o
 * reports false if any inner node fails su.n.
 */
namespace S
{
	internal sealed partial class Duq
	{
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private DuD tree;
		private DuH helper;
		private int mode;
		public Duq(zaldaNia.jalsaTro.Algorithms.Graph graph, DuD tree)
		{
			this.graph = graph;
			this.tree = tree;
			helper = new DuH(this.graph, this.tree);
			F = new eM();
		}
		public void X()
		{
			helper.K();
		}
		public eM g()
		{
			return F;
		}
		public static eM n(zaldaNia.jalsaTro.Algorithms.Graph graph, DuD tree)
		{
			Duq instance = new Duq(graph, tree);
			instance.CollectAll();
			instance.X();
			return instance.g();
		}
		public static bool o(zaldaNia.jalsaTro.Algorithms.Graph graph, DuD tree)
		{
			Duq instance = new Duq(graph, tree);
			bool result = instance.Check();
			instance.X();
			return result;
		}
		private void CollectAll()
		{
			mode = 0;
			Collect();
		}
		private void Collect()
		{
			F.Clear();
			helper.J();
			helper.t();
			Visit();
			helper.r();
		}
		private void Visit()
		{
			helper.U();
			Due.D(new Duq.NHu(this), helper);
			helper.X();
		}
		private bool Check()
		{
			helper.J();
			helper.t();
			helper.U();
			Duq.NHM visitor = new Duq.NHM(this);
			Due.D(visitor, helper);
			helper.X();
			helper.r();
			return visitor.connected;
		}
		private sealed partial class NHu : DRI
		{
			internal Duf node;
			private readonly Duq owner;
			public void Cm(DRb treeNode)
			{
				node = (Duf) treeNode;
				if (node.iw())
				{
					return;
				}
				node.yC(owner.graph);
				// Mode 0 uses su.o and mode 1 uses su.P; any other value throws.
				if (owner.mode == 0)
				{
					W = su.o(owner.graph);
				}
				else if (owner.mode == 1)
				{
					W = su.P(owner.graph);
				}
				else
				{
					throw new System.Exception("Bad connection mode!");
				}
				eD cursor = W.c();
				while (cursor.L)
				{
					// Each returned edge is added to F and passed to node.yC, after the graph
					// itself was passed to yC above.
					owner.F.Add(cursor.h);
					node.yC(cursor.h);
					((Df) cursor).h();
				}
				node.a(owner.graph);
			}
			internal NHu(Duq owner)
			{
				this.owner = owner;
			}
		}
		private sealed class NHM : DRI
		{
			internal bool connected = true;
			internal Duf node;
			private readonly Duq owner;
			internal NHM(Duq owner)
			{
				this.owner = owner;
			}
			public void Cm(DRb treeNode)
			{
				node = (Duf) treeNode;
				if (node.iw())
				{
					return;
				}
				node.yC(owner.graph);
				if (!su.n(owner.graph))
				{
					// One failing inner node makes the result false, but the walk still visits the
					// rest.
					this.connected = false;
				}
				node.a(owner.graph);
			}
		}
	}
}
