/**
* Assigns the nodes of a graph to layers and reverses every edge whose
* source lies in a later layer than its target.
*/
namespace A
{
	/// <summary>
	/// Computes a layering of the nodes of a graph.
	/// <para>
	/// The layering starts at the nodes marked by the data provider registered with <seealso cref="KS"/>.
	/// If no node is marked, the nodes without incoming edges of each connected component are used,
	/// or the first node of a component that has no such node.
	/// </para>
	/// <para>
	/// Edges that point from a later layer to an earlier one are reversed and collected.
	/// </para>
	/// </summary>
	public class KNE : PNE, RNE
	{
		/**
		* Data provider key that marks the nodes at which the layering starts.
		*/
		public static readonly object KS = new object();

		/**
		* Assigns the layers of the nodes.
		* @param graph the graph to lay out
		* @param layers receives the layer of each node
		* @param reversedEdges receives the edges that were reversed
		* @return the number of layers
		*/
		public virtual int PZ(FZE graph, IEE layers, UBE reversedEdges)
		{
			if (graph.CS)
			{
				return 0;
			}
			OBE startProvider = graph.RE(KS);
			VSE starts = new VSE();
			if (startProvider != null)
			{
				REE cursor = graph.IS();
				while (cursor.O)
				{
					if (startProvider.M(cursor.RE))
					{
						starts.M((object)cursor.RE);
					}
					cursor.G();
				}
			}
			// The fallback runs only when no node is marked by the KS provider, or when no
			// provider exists.
			if (starts.G)
			{
				VSE[] components = PEE.S((zaldaNia.jalsaTro.Algorithms.Graph)graph);
				for (int i = 0; i < components.Length; i++)
				{
					VSE component = components[i];
					bool found = false;
					REE cursor = component.OS();
					while (cursor.O)
					{
						// Within each component, every node whose FE is 0 becomes a start.
						if (cursor.RE.FE == 0)
						{
							starts.M((object)cursor.RE);
							found = true;
						}
						cursor.G();
					}
					// A component without such a node still gets exactly one start, so every
					// component is layered.
					if (!found)
					{
						starts.M((object)component.GS());
					}
				}
			}
			VSE[] layerLists = MX.S((zaldaNia.jalsaTro.Algorithms.Graph)graph, starts, layers);
			// The list is cleared so that it holds only the edges reversed by this call.
			reversedEdges.Clear();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// Only edges pointing to an earlier layer are reversed. Edges within the same
				// layer are left as they are.
				if (layers.J(edge.O) > layers.J(edge.G))
				{
					reversedEdges.EE(edge);
					graph.UE(edge);
				}
				edges.G();
			}
			return layerLists.Length;
		}

		public virtual void AZ(FZE S, WVE P, GVE L)
		{
			new KAE(this).AZ(S, P, L);
		}
	}
}
