using System;
using Graph = zaldaNia.jalsaTro.Algorithms.Graph;

namespace A
{
	/// <summary>
	/// The representation of an edge in the internal low-level graph structure.
	/// </summary>
	public class ABE:KBE
	{
		internal ABE S;
		internal ABE P;
		internal ABE L;
		internal ABE T;
		/// <summary>
		/// The source node of the edge.
		/// </summary>
		internal KSE R;
		/// <summary>
		/// The target node of the edge.
		/// </summary>
		internal KSE K;
		/// <summary>
		/// The index of the edge.
		/// </summary>
		internal int F;
		/// <summary>
		/// The graph which the edge belongs to.
		/// </summary>
		internal Graph V;
		/// <summary>
		/// Creates an edge and registers it with the given graph.
		/// </summary> 
		protected internal ABE(Graph graph, KSE source, ABE sourceReference, KSE target, ABE targetReference, EEE sourceMode, EEE targetMode)
		{
			graph.VC(this, source, sourceReference, target, targetReference, (int) sourceMode, (int) targetMode);
		}

		/// <summary>
		/// Creates a new edge between the given nodes in the given graph.
		/// </summary>
		public virtual ABE J(Graph graph, KSE source, KSE target)
		{
			return new ABE(graph, source, null, target, null, EEE.P, EEE.P);
		}
		
		/// <summary> Returns the edge's graph.
		/// </summary>
		public virtual Graph H
		{
			get
			{
				return V;
			}
            
		}
		
		/// <summary> Returns the index of the edge, updating the indices of the graph first if needed.
		/// </summary>
		public virtual int U
		{
			get
			{
				// Reading the index first brings stale indices up to date, so U always gives a
				// current value while F may not.
				if (V.R)
				{
					V.KC();
				}
				return F;
			}
            
		}
		
		/// <summary> Returns the source node of this edge.
		/// </summary>
		public virtual KSE O
		{
			get
			{
				return R;
			}
            
		}
		
		/// <summary> Returns the target node of this edge.
		/// </summary>
		public virtual KSE G
		{
			get
			{
				return K;
			}
		}
		
		/// <summary> Returns the opposite node of the specified node.
		/// </summary>
		/// <param name="node">Node to query for.
		/// </param>
		public virtual KSE W(KSE node)
		{
			// For a self-loop both ends equal node, so the node itself is returned.
			return R != node ? R : K;
		}
		
		/// <summary> Returns whether this edge is a loop.
		/// </summary>
		public virtual bool BE
		{
			get
			{
				return K == R;
			}
		}
		
		/// <summary>
		/// Returns a <c>String</c> representation of this graph element.
		/// 
		/// </summary>
		/// <returns>
		/// a <c>String</c> representation of this graph element.
		/// 
		/// </returns>
		public override System.String ToString()
		{
			return "" + O + " -> " + G;
		}

		/// <summary>
		/// Clears the links of this edge to its neighboring edges.
		/// </summary>
		protected internal virtual void EE()
		{
			// Only the neighbour links are cleared. The end nodes, the index and the graph stay in
			// place.
			T = S = P = L = null;
		}
		
		/// <summary> Returns the next outgoing edge of the source node.
		/// </summary>
		public virtual ABE SE
		{
			get
			{
				return this.S;
			}
			
		}
		
		
		/// <summary> Returns the next incoming edge of the target node.
		/// </summary>
		public virtual ABE CE
		{
			get
			{
				return this.P;
			}
			
		}
		
		
		public virtual ABE NE
		{
			get
			{
				return this.L;
			}
			
		}
		
		
		public virtual ABE PE
		{
			get
			{
				return this.T;
			}
			
		}
		
		
		/// <summary> Sets the graph, the end nodes and the capacity of this edge.
		/// </summary>
		internal virtual void I(Graph graph, KSE source, KSE target, int capacity)
		{
			I(capacity);
			V = graph;
			R = source;
			K = target;
		}

		internal virtual void LE(Graph graph)
		{
			V = graph;
		}

		internal virtual bool TE(KSE node)
		{
			return R == node;
		}

		internal virtual bool RE(KSE node)
		{
			return K == node;
		}
	}
}
