using System;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	
	/// <summary> Another Cluster TreeWalker.</summary>
	internal class GYS : OYS
	{
		public GYS()
		{
			// The map from graph nodes to tree nodes is created here, before the graph is set.
			bau = new VAC();
		}
		
		public GYS(Graph S):this()
		{
			this.S(S);
		}
		
		protected Graph bat;
		
		protected IVC bau;
		
		public virtual void  L()
		{
		}
		
		
		/// <summary> Returns a new CCTNode object inserted to the tree using given node as parent.</summary>
		public virtual BOS S(BOS S, KSE P)
		{
			return this.S(S, null, P);
		}
		
		/// <summary> Returns a new CCTNode object inserted to the tree using given node as parent
		/// and associated with the given graph node.
		/// </summary>
		public virtual BOS S(BOS S, MBE P, KSE L)
		{
			BOS nn = new BOS(S, P, L);
			if (L != null)
			{
				// Only tree nodes with a graph node are registered; the root has none.
				this.S(L, nn);
			}
			return nn;
		}
		
		/// <summary> Clears all allocated resources.</summary>
		public virtual void  T()
		{
			bas = null;
		}
		
		public virtual void  S()
		{
			// nothing to do here.
		}
		
		/// <summary> Sets the graph of the tree.</summary>
		[System.Runtime.CompilerServices.SpecialName]
		public virtual void  S(Graph S)
		{
			bat = S;
		}
		
		/// <summary> Sets the current node. A new root node is created if <code>null</code> is given.</summary>
		/// <param name="S">the cctNode
		/// </param>
		public virtual void  P(BOS S)
		{
			if (S == null)
			{
				// A null argument creates a new root without parent, list or node.
				bas = this.S(null, null, null);
			}
			else
			{
				bas = S;
			}
		}
		
		/// <param name="S">the Node to be associated with the CCTNode pnode
		/// </param>
		/// <param name="P">the CCTNode
		/// </param>
		public virtual void  S(KSE S, BOS P)
		{
			bau.D(S, P);
		}
		
		/// <summary> Returns the CCTNode associated with the specified node.</summary>
		/// <returns> null if there is no CCTNode associated with the specified node
		/// </returns>
		public virtual BOS S(KSE S)
		{
			return (BOS) bau.M(S);
		}
		
		public virtual KSE S(BOS S)
		{
			return S.S();
		}
		
		/// <summary> Returns a String representation.</summary>
		public override string ToString()
		{
			return SOS.T(this);
		}
		
		public virtual void  P()
		{
			// Walks the node-to-tree map; entries whose node has an H value are skipped and the
			// others are handed to it.Q.
			HG it = bau.O().HE();
			while (it.I)
			{
				KSE n = (KSE) it.Z();
				// A skipped entry never calls it.Q, so whether the loop ends depends on it.Z
				// advancing the iterator.
				if (n.H != null)
					continue;
				it.Q();
			}
		}
	}
}
