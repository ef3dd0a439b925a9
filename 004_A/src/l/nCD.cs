using System;
using System.Collections;
using l;
using zaldaNia.jalsaTro.Algorithms;

namespace l
{
	/// <summary>
	/// Determines a planar subgraph for each biconnected component of the
	/// given graph by delegating to a given <seealso cref="nOU"/> and collects
	/// the edges that the sub-algorithm leaves out.<br>
	/// The original edge order around each node is restored afterwards.
	/// </summary>
	internal sealed partial class nCD : nOU
	{
		private nOU subPlanarizer;
		private niK planarization;
		private zaldaNia.jalsaTro.Algorithms.Graph graph;
		private bool computed;

		/// <summary>
		/// Create a new <code>nCD</code> for the sub-algorithm specified.
		/// </summary>
		/// <param name="subAlgorithm">The sub-algorithm to be used.
		/// </param>
		public nCD(nOU subAlgorithm)
		{
			subPlanarizer = null;
			subPlanarizer = subAlgorithm;
			y = new De();
			computed = false;
		}

		/// <summary>
		/// Determine a planar subgraph for each biconnected component
		/// and collect the edges that are left out.
		/// </summary>
		/// <param name="a">the planarization to work on.
		/// </param>
		public void Tj(niK a)
		{
			De edgesToRestore = null;
			De connect = null;
			De[] biconnection = null;
			DO isolatedNodes = new DO();
			planarization = a;
			graph = a.k();
			// This map collects, per node, the edge order seen after each component. It is
			// disposed at the end.
			DC edgeInsertOrder = graph.EX();
			biconnection = UV.m(a.k());
			// All edges are hidden first, so each iteration shows only the current biconnected
			// component.
			edgesToRestore = HideAllEdges(graph);

			for (int k = 0; k < biconnection.Length; k++)
			{
				// show the edges of the current component only
				connect = biconnection[k];
				Di componentEdges = connect.u();
				while (componentEdges.r)
				{
					graph.nf(componentEdges.T);
					componentEdges.e();
				}

				isolatedNodes.Clear();
				DM nodes = graph.Eu();
				while (nodes.r)
				{
					DH node = nodes.c;
					// Nodes without visible edges are hidden while the sub-algorithm runs, so it
					// sees only the component's nodes. They are shown again afterwards.
					if (node.E == 0)
					{
						isolatedNodes.Add(node);
						graph.z(nodes.c);
					}
					nodes.e();
				}

				DQ.j(this, 0, "Compute Planar Subgraph for biconnected component...");
				subPlanarizer.Tj(planarization);
				DQ.j(this, 0, "Save planarization...");
				// A node shared by several components gets its edges appended once per component,
				// in component order.
				StoreEdgeOrder(edgeInsertOrder);
				DQ.j(this, 0, "Store hidden edges...");

				Di leftOut = subPlanarizer.g().u();
				while (leftOut.r)
				{
					y.Add(leftOut.T);
					leftOut.e();
				}

				DM isolated = isolatedNodes.P();
				while (isolated.r)
				{
					graph.nf(isolated.c);
					isolated.e();
				}

				// Component edges are hidden again before the next component. Only edges for which
				// IH holds are queued to be shown at the end.
				Di edges = graph.EC();
				while (edges.r)
				{
					if (planarization.IH(edges.T))
					{
						edgesToRestore.Add(edges.T);
					}
					graph.z(edges.T);
					edges.e();
				}
			}

			Di restored = edgesToRestore.u();
			while (restored.r)
			{
				graph.nf(restored.T);
				restored.e();
			}

			// Left-out edges are hidden after the restore, so they stay hidden in the final graph.
			Di hidden = y.u();
			while (hidden.r)
			{
				graph.z(hidden.T);
				hidden.e();
			}

			// The order is restored only after the final set of visible edges is in place, and
			// before S runs.
			RestoreEdgeOrder(edgeInsertOrder);
			planarization.S();
			graph.nk(edgeInsertOrder);
			computed = true;

			W();
		}

		/// <summary>
		/// Get the edges collected by the last computation.
		/// </summary>
		/// <returns> the collected edges.
		/// </returns>
		[System.Runtime.CompilerServices.SpecialName]
		public De g()
		{
			if (computed)
				return y;

			// g is valid only after Tj has completed.
			throw new System.Exception("Invalid Execution Order: call 'createPlanarization' first!");
		}

		// ----------------------------------------------------
		// PRIVATE METHODS
		//-----------------------------------------------------

		/// <summary>
		/// Append the current edges of each node to the list stored for
		/// the node in the given map.
		/// </summary>
		protected void StoreEdgeOrder(DC order)
		{
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH currentNode = nodes.c;
				De sortedEdges = (De)order.l(currentNode);
				if (sortedEdges == null)
				{
					sortedEdges = new De();
					order.U(currentNode, sortedEdges);
				}
				Di currentEdges = currentNode.WM();

				// copy all edges into the list
				while (currentEdges.r)
				{
					sortedEdges.Add(currentEdges.T);
					currentEdges.e();
				}
				nodes.e();
			}
		}

		/// <summary>
		/// Sort the edges around each node by the order stored in the given map.
		/// </summary>
		private void RestoreEdgeOrder(DC order)
		{
			DM nodes = graph.Eu();
			while (nodes.r)
			{
				DH currentNode = nodes.c;
				De sortedEdges = (De)order.l(currentNode);
				// Edges missing from the stored list get an IndexOf of -1 and sort first.
				currentNode.G(new nCD.AKT(sortedEdges));
				nodes.e();
			}
		}

		/// <summary>
		/// Hide all edges of a graph and keep them in a new list.
		/// </summary>
		/// <param name="target"> the graph the edges are hidden from.
		/// </param>
		/// <returns> all edges the graph consisted of.
		/// </returns>
		private De HideAllEdges(zaldaNia.jalsaTro.Algorithms.Graph target)
		{
			De edges = new De();
			Di ec = target.EC();
			while (ec.r)
			{
				Dp edge = ec.T;
				edges.Add(edge);
				target.z(edge);
				ec.e();
			}
			return edges;
		}

		public void W()
		{
		}

		/// <summary>
		/// Compares edges by their position in a given list.
		/// </summary>
		private sealed partial class AKT : IComparer
		{
			public AKT(De order)
			{
				b = order;
			}

			public int Compare(object first, object second)
			{
				Dp firstEdge = (Dp)first;
				Dp secondEdge = (Dp)second;
				// IndexOf scans the list on every comparison, so sorting costs grow with degree
				// squared.
				return nz.m(b.IndexOf(firstEdge), b.IndexOf(secondEdge));
			}
		}
	}
}
