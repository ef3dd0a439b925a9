using System;

namespace i
{
	/// <summary>
	/// Tree of cycles that maps each graph node to the tree node holding it.
	/// </summary>
	internal sealed class LMz : LwS
	{
		private zaldaNia.jalsaTro.Algorithms.Graph mGraph;

		/// <summary> Contains association between nodes and tree nodes.
		/// </summary>
		private BU mTreeNodes;

		public LMz()
		{
			mTreeNodes = new BT();
		}
		
		public LMz(zaldaNia.jalsaTro.Algorithms.Graph pGraph) : this()
		{
			a(pGraph);
		}

		public void w()
		{
		}

		public LMS IM(LMS pParent, NF pNode)
		{
			return y(pParent, null, pNode);
		}

		/// <summary>
		/// Only tree nodes that carry a graph node are registered in the node map.
		/// </summary>
		public LMS y(LMS pParent, LF pList, NF pNode)
		{
			LMS lTreeNode = new LMS(pParent, pList, pNode);
			if (pNode != null)
			{
				this.IM(pNode, lTreeNode);
			}
			return lTreeNode;
		}
		
		/// <summary>
		/// Sets the root element to null.
		/// </summary>
		public void r()
		{
			this.i = null;
		}
		
		public void N()
		{
		}

		/// <summary>
		/// Sets the graph to the specified value
		/// </summary>
		/// <param name="pGraph">the graph</param>
		[System.Runtime.CompilerServices.SpecialName]
		public void a(zaldaNia.jalsaTro.Algorithms.Graph pGraph)
		{
			mGraph = pGraph;
		}


		/// <summary>
		/// A null root is replaced by a new empty tree node, so the root is never null afterwards.
		/// </summary>
		public void DG(LMS pRoot)
		{
			if (pRoot == null)
			{
				this.i = y(null, null, null);
			}
			else
			{
				this.i = pRoot;
			}
		}
		
		/// <summary>
		/// Associates the given tree node to the node.
		/// </summary>
		///<param name="pNode">a graph node</param>
		///<param name="pTreeNode">a tree node</param>
		public void IM(NF pNode, LMS pTreeNode)
		{
			mTreeNodes.O(pNode, pTreeNode);
		}
		
		/// <summary>
		/// Returns the tree node representing the given node or null if the node is not present.
		/// </summary>
		/// <param name="pNode">A graph node</param>
		/// <returns>The according tree node, or null if not present</returns>
		public LMS a(NF pNode)
		{
			// Returns null for nodes that have no registered tree node.
			return (LMS) mTreeNodes.kM(pNode);
		}
		
		/// <summary>
		/// Returns the node stored in the given tree node.
		/// </summary>
		/// <param name="pTreeNode">one tree node of this</param>
		/// <returns>the according graph node</returns>
		public NF a(LMS pTreeNode)
		{
			return pTreeNode.a();
		}
		
		public override String ToString()
		{
			return Lwx.X(this);
		}
		
		public void o()
		{
			BB it = ((BO) mTreeNodes.kI()).V();
			while (it.l)
			{
				NF node = (NF) it.u();
				if (node.y == null)
				{
					it.I();
				}
			}
		}
	}
}
