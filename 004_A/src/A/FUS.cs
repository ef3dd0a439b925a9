namespace A
{
	/// <summary>
	/// Replaces edges that are attached to collapsed clusters by edges
	/// that connect the representatives of those clusters.
	/// </summary>
	internal class FUS
	{
		/// <summary>
		/// Replaces every edge with an end in a collapsed cluster by an edge
		/// to the cluster's representative and copies the edge data.
		/// </summary>
		public static void  S(GUS graphAccess, XBE dataAcceptor, XBE selectionVector)
		{
			zaldaNia.jalsaTro.Algorithms.Graph graph = graphAccess.T();
			GYS localDFS = graphAccess.R();
			bool justDoIt;
			// The edges are taken as an array up front, because new edges are created and old ones
			// removed during the loop.
			ABE[] edges = graph.AS();
			int offset = 0;
			while (offset < edges.Length)
			{
				ABE currentEdge;
				KSE source, currentTarget;
				justDoIt = false;
				currentEdge = edges[offset];
				source = currentEdge.O;
				currentTarget = currentEdge.G;
				BOS sourceCluster = localDFS.S(source);
				BOS currentTargetCluster = localDFS.S(currentTarget);
				// An end whose cluster fails F is moved to the node given by the cluster's next
				// dependent.
				if (!sourceCluster.F())
				{
					BOS nextDependent = (BOS) SOS.L((IHS) sourceCluster);
					source = nextDependent.S();
					justDoIt = true;
				}
				if (!currentTargetCluster.F())
				{
					BOS nextDependent = (BOS) SOS.L((IHS) currentTargetCluster);
					currentTarget = nextDependent.S();
					justDoIt = true;
				}
				// Edges with neither end moved stay unchanged.
				if (justDoIt)
				{
					//Construct new edge.
					ABE currentEdgeReplacement = graph.ZE(source, currentTarget);
					graphAccess.CE(currentEdgeReplacement);
					// The link from old edge to new one is recorded before the old edge is
					// removed, while both are still present.
					graphAccess.T(currentEdge, currentEdgeReplacement);
					if (dataAcceptor != null)
					{
						// Edge data and selection are copied before the old edge is removed, since
						// they are read from it.
						dataAcceptor.H(currentEdgeReplacement, dataAcceptor.Q(currentEdge));
					}
					if (selectionVector != null)
					{
						selectionVector.H(currentEdgeReplacement, selectionVector.Q(currentEdge));
					}
					graph.YE(currentEdge);
				}
				offset++;
			}
		}
		
		/// <summary>
		/// Replaces the cluster edges without copying any edge data.
		/// </summary>
		public static void  S(GUS graphAccess)
		{
			FUS.S(graphAccess, null, null);
		}
		
		/// <summary>
		/// Merges the rows of the replacements of the given edges.
		/// </summary>
		public static void  S(GUS graphAccess, UBE mergeStrip)
		{
			YBE it = mergeStrip.DS();
			while (it.O)
			{
				ABE edge = it.PE;
				UBE parts = graphAccess.FE(edge);
				if (parts != null)
				{
					// A split edge is handled through its first and last part, each with its own
					// node replacement.
					ABE part = (ABE) parts.CE;
					ABE nodeReplacement = graphAccess.RE(part);
					if (nodeReplacement != null)
						MergeRows(graphAccess, graphAccess.D(nodeReplacement), part.O, part.G);
					part = (ABE) parts.W;
					nodeReplacement = graphAccess.RE(part);
					if (nodeReplacement != null)
						MergeRows(graphAccess, graphAccess.D(nodeReplacement), part.O, part.G);
				}
				else
				{
					ABE nodeReplacement = graphAccess.RE(edge);
					if (nodeReplacement != null)
						MergeRows(graphAccess, graphAccess.D(nodeReplacement), edge.O, edge.G);
				}
				it.G();
			}
		}
		
		/// <summary>
		/// Hands the rows before columnIn and from columnOut on to the core structure.
		/// </summary>
		private static void  MergeRows(GUS graphAccess, UBE mergeStrip, KSE columnIn, KSE columnOut)
		{
			// Rows from the one starting at columnIn up to, but not including, the one starting at
			// columnOut are skipped; if columnIn never occurs, all rows are handed on.
			YBE rowIt = mergeStrip.DS();
			//handle rows up to the first one starting at columnIn
			while (rowIt.O && rowIt.PE.O != columnIn)
			{
				graphAccess.EE(rowIt.PE);
				rowIt.G();
			}
			//skip rows up to the first one starting at columnOut
			while (rowIt.O && rowIt.PE.O != columnOut)
			{
				rowIt.G();
			}
			//handle the remaining rows
			while (rowIt.O)
			{
				graphAccess.EE(rowIt.PE);
				rowIt.G();
			}
		}
	}
}
