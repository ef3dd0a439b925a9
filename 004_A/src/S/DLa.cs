using zaldaNia.jalsaTro.Algorithms;

namespace S
{
	/// 
	/// // This class represents a spanning tree where additional some auxiliary fields
	/// // are added.
	/// 
	internal sealed partial class DLa
	{
		internal eP P;

		///
		/// Creates a spanning tree
		/// 
		internal DLa()
		{
			A = new eK();
			h = new eM();
		}

		///
		/// Sets the root of the spanning tree.
		/// 
		/// 
		/// Node to be selected as root.
		/// 
		internal void Af(eP root)
		{
			P = root;
		}

		///
		/// Returns the root of the Spanning Tree
		/// 
		/// 
		/// Returns the root.
		/// 
		internal eP F()
		{
			return P;
		}

		///
		/// Adds a Node as leaf to the spanning tree.
		/// 
		/// 
		/// Node to be inserted.
		/// 
		internal void Ai(eP node)
		{
			A.K(node);
		}

		///
		/// Adds an edge to the spanning tree.
		/// 
		/// 
		/// Edge to be inserted.
		/// 
		internal void Ai(Dz edge)
		{
			h.K(edge);
		}

		///
		/// Inserts all spanning tree elements to the graph.
		/// 
		internal void Ai(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Nodes are restored before edges, so the nodes the edges attach to are already in the
			// graph.
			eR nodes = A.H();
			while (nodes.L)
			{
				graph.z(nodes.A);
				nodes.h();
			}
			eD edges = h.c();
			while (edges.L)
			{
				graph.z(edges.h);
				((Df)edges).h();
			}
		}

		///
		/// Removes all spanning tree elements from the graph structure.
		/// 
		internal void Af(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			// Nodes are hidden before edges, in the same order as they are restored.
			eR nodes = A.H();
			while (nodes.L)
			{
				graph.Op(nodes.A);
				nodes.h();
			}
			eD edges = h.c();
			while (edges.L)
			{
				graph.Op(edges.h);
				((Df)edges).h();
			}
		}

		///
		/// Returns whether the Spanning Tree is completely spanned, i.e. has all Nodes
		/// within.
		/// 
		internal bool E()
		{
			// Compares node count with edge count plus one, e.g. 4 nodes give true only with 3
			// edges.
			return A.c == ((DX)h).c + 1;
		}

		///
		/// Passes every tree edge with at least one marked end node to the visitor.
		/// 
		internal void g(eX marks, eL visitor)
		{
			eD edges = h.c();
			while (edges.L)
			{
				Dz edge = edges.h;
				// An edge is visited once even when both end nodes are marked.
				if (marks.q(edge.c) || marks.q(edge.J))
				{
					visitor.h(edge, this);
				}
				((Df)edges).h();
			}
		}

		internal eD Q()
		{
			return h.c();
		}
	}
}
