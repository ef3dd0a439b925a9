/*
 * Builds a tree over graph nodes and keeps a stored graph reference plus nodeMap, which links each
 * graph node to the tree node made for it. A creates tree nodes and registers them in nodeMap,
 * a(W.sH) and a(W.Kwz) look up in either direction, and kb sets the root n.
 */
namespace W
{
	using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

	internal sealed class KYK : KYz
	{
		protected Graph graph;

		protected W.sg nodeMap;


		public KYK()
		{
			this.nodeMap = new W.cK();
		}


		public KYK(Graph graph) : this()
		{
			this.a(graph);
		}



		public void y()
		{
		}



		public W.Kwz jj(W.Kwz parent, W.sH node)
		{
			return this.A(parent, null, node);
		}


		/// <summary>
		/// The new tree node goes into nodeMap only when node is non-null, so a root built from
		/// null cannot be found through a(W.sH).
		/// </summary>
		public W.Kwz A(W.Kwz parent, W.KY children, W.sH node)
		{
			W.Kwz treeNode = new W.Kwz(parent, children, node);
			if (node != null)
			{
				this.jj(node, treeNode);
			}
			return treeNode;
		}


		public void S()
		{
			this.n = null;
		}



		public void J()
		{
		}


		public void a(Graph graph)
		{
			this.graph = graph;
		}


		public void kb(W.Kwz root)
		{
			// A null root is replaced by a fresh tree node with no parent, children or graph node,
			// so n is never null after this call.
			if (root == null)
			{
				this.n = this.A(null, null, null);
			}
			else
			{
				this.n = root;
			}
		}


		public void jj(W.sH node, W.Kwz treeNode)
		{
			this.nodeMap.D(node, treeNode);
		}


		public W.Kwz a(W.sH node)
		{
			return (W.Kwz)this.nodeMap.HG((object)node);
		}


		public W.sH a(W.Kwz treeNode)
		{
			return treeNode.a();
		}


		public override string ToString()
		{
			return W.KYM.M(this);
		}



	}
}
