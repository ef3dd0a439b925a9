using System;

namespace A
{
	
	/// <summary> A simple node and edge factory.
	/// 
	/// </summary>
	internal class IUL
	{
		public IUL(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Both pools start with room for 200 entries.
			bss = new OXR[200];
			S = 0;
			L = new VAR[200];
			U = 0;
			this.graph = graph;
		}
		
		/// <summary> Tries to restore an edge
		/// 
		/// </summary>
		
		public virtual OXR R(VAR source, VAR target)
		{
			if (S == 0)
			{
				// A fresh edge is created only when the pool is empty.
				return graph.GR(source, target);
			}
			OXR edge = bss[--S];
			// The edge is reconnected before it is reinserted.
			graph.YR(edge, source, target);
			graph.QR(edge);
			return edge;
		}
		
		/// <summary> Tries to put away an edge
		/// 
		/// </summary>
		
		public virtual void  R(OXR edge)
		{
			graph.DR(edge);
			if (S >= bss.Length)
			{
				// try to increase the reserve pool
				OXR[] grown = new OXR[2 * S];
				System.Array.Copy(bss, 0, grown, 0, bss.Length);
				bss = grown;
			}
			bss[S++] = edge;
		}
		
		/// <summary> Tries to restore a node
		/// 
		/// </summary>
		public virtual VAR R()
		{
			if (U == 0)
			{
				return graph.KR();
			}
			VAR node = L[--U];
			graph.ZR(node);
			return node;
		}
		
		/// <summary> Tries to put away a node
		/// 
		/// </summary>
		public virtual void  R(VAR node)
		{
			// Incident edges are pooled before the node is hidden. Each loop relies on the count
			// dropping as the edge is put away.
			while (node.JR > 0)
			{
				this.R(node.KR);
			}
			while (node.TR > 0)
			{
				this.R(node.OR);
			}
			graph.FR(node);
			if (U >= L.Length)
			{
				// try to increase the reserve pool
				VAR[] grown = new VAR[2 * U];
				System.Array.Copy(L, 0, grown, 0, L.Length);
				L = grown;
			}
			L[U++] = node;
		}
		internal OXR[] bss;
		internal VAR[] L;
		internal int S;
		internal int U;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
	}
}
