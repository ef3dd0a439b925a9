/*
 * Priority queue of graph edges whose int priorities live in a labeling Nw. The edges are kept in
 * an LLr tree ordered by the YCV comparer over that same labeling. A labeling the constructor
 * takes from the graph through xd is owned and handed back through KQ in VV; a labeling passed in
 * by the caller is not.
 */
using zaldaNia.jalsaTro.Algorithms;

namespace i
{
	public partial class LLU : wS
	{
		private Nw labeling;
		private bool ownsLabeling;
		private Graph sourceGraph;
		private LLr queue;

		public LLU(Graph graph)
		{
			labeling = null;
			queue = null;
			sourceGraph = graph;
			labeling = sourceGraph.xd();
			SetLabeling(labeling);
			ownsLabeling = true;
		}

		public LLU(Graph graph, Lh priorities)
		{
			labeling = null;
			queue = null;

			sourceGraph = graph;
			labeling = sourceGraph.xd();
			SetLabeling(labeling);

			// initialize the priorities from the data
			// of the edges of the original graph
			NM nc = sourceGraph.xm();
			while(nc.D)
			{
				Pb(nc.O, priorities.k(nc.O));
				nc.Ph();
			}
			ownsLabeling = true;
		}

		/// <summary>
		/// sourceGraph stays null here, which VV tolerates only because ownsLabeling is false.
		/// </summary>
		public LLU(Nw labeling)
		{
			this.labeling = null;
			queue = null;
			SetLabeling(labeling);
			sourceGraph = null;
			ownsLabeling = false;
		}

		private void SetLabeling( Nw labeling )
		{
			this.labeling = labeling;
			queue = new LLr( new YCV( labeling ) );
		}

		public virtual bool h
		{
			get
			{
				return queue.b();
			}
		}

		public virtual bool Vx( NF edge )
		{
			return ((LLk)queue).nL( edge );
		}

		public virtual void Pb( NF edge, int val )
		{
			labeling.k( edge, val );
			queue.ne( edge );
		}

		public virtual void B( NF edge )
		{
			queue.nT(edge);
		}

		public virtual NF b
		{
			get
			{
				return (NF) queue.i();
			}
		}

		public virtual NF VP()
		{
			NF edge = this.b;
			B(edge);
			return edge;
		}

		/// <summary>
		/// The edge is removed before its label changes and reinserted afterwards, because the tree
		/// locates entries by comparing labels; relabeling in place would leave the edge where a
		/// search cannot find it.
		/// </summary>
		public virtual void PS( NF edge, int val )
		{
			queue.nT( edge );
			labeling.k( edge, val );
			queue.ne( edge );
		}

		public virtual void Vk()
		{
			((LLk)queue).J();
		}

		public virtual int Vb( NF edge )
		{
			return labeling.k(edge);
		}

		public virtual void VV()
		{
			((LLk)queue).J();
			if(ownsLabeling)
			{
				sourceGraph.KQ( labeling );
			}
		}

		sealed private partial class YCV : System.Collections.IComparer
		{
			private readonly Nw X;
			
			public YCV( Nw labeling )
			{
				this.X = labeling;
			}
		}
	}
}
