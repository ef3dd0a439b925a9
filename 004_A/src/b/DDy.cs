using B;

namespace B 
{
	/// <summary>
	/// Maintains the mapping of nodes and edges from an input to a result graph.
	/// </summary>
	internal sealed class DDy:DDL 
	{
		/**
		* Creates a new instance that is bound to the specified copier instance.
		*/
		public DDy(DML pCopier)
		{
			C=pCopier;
		}

		/**
		* Returns the result graph of the copier or null, if it has not been created yet.
		*/
		public ON a()
		{
			DDE vYO = C.ac();
			// The cast goes through object, so a result graph of another type fails here with an
			// InvalidCastException rather than at compile time.
			return vYO == null?null:(ON)(object) vYO.@do();
		}

		/**
		* Returns the node in the result graph that corresponds to the specified input graph node.
		* This method returns null, if the result graph has not been built yet.
		*
		* @param pInputNode The node in the original graph
		* @return The corresponding node in the result graph.
		* @exception System.ArgumentNullException Thrown if the specified node is null. 
		*/
		public wG uI(object pInputNode)
		{		
			if(pInputNode != null)
			{
				ON vYO = a();

				// Before the copier has built its result graph, lookups return null instead of
				// throwing, so callers can poll during setup.
				if(vYO != null)
				{
					return vYO.YY(pInputNode);
				}
				else
				{
					return null;
				}
			}
			else
			{
				throw new System.ArgumentNullException("Node must not be null");
			}
		}

		/**
		* Returns the edge in the result graph that corresponds to the specified input graph edge.
		* This method returns null, if the result graph has not been built yet.
		*
		* @param pInputEdge The edge in the original graph
		* @return The corresponding edge in the result graph.
		* @exception System.ArgumentNullException Thrown if the specified edge is null. 
		*/
		public Dz l(object pInputEdge)
		{		
			if(pInputEdge != null)
			{
				ON vYO = a();

				if(vYO != null)
				{
					return vYO.Yl(pInputEdge);
				}
				else
				{
					return null;
				}
			}
			else
			{
				throw new System.ArgumentNullException("Edge must not be null");
			}
		}

		/**
		* Returns the data of the result node that corresponds to the specified input graph node
		* or null, if there is none yet.
		*/
		public DMV uI(wG pInputNode)
		{
			wG vResultNode = uI((object) pInputNode);
			if(vResultNode != null)
			{
				if(vResultNode.x != null)
				{
					// The result is fetched again here, not cached, so a result graph rebuilt
					// between calls is still honoured.
					DDE vResult = C.ac();
					try
					{
						return vResult.IW(vResultNode);
					}
					catch (System.NullReferenceException)
					{
						return null;
					}
				}
			}

			return null;
		}

		/**
		* Returns the data of the result edge that corresponds to the specified input graph edge
		* or null, if there is none yet.
		*/
		public DDq uI(Dz pInputEdge)
		{
			Dz vResultEdge = l(pInputEdge);
			if(vResultEdge != null)
			{
				if(vResultEdge.d != null)
				{
					DDE vResult = C.ac();
					try
					{
						return vResult.Iv(vResultEdge);
					}
					catch (System.NullReferenceException)
					{
						return null;
					}
				}
			}

			return null;
		}

		/// <summary>
		/// Returns the data of the result node for the given node, which may already
		/// belong to the result graph or be a node of the input graph.
		/// </summary>
		/// <returns>
		/// The data of the result node or <code>null</code>, if no corresponding result node exists yet.
		/// </returns>
		public override DMD.VGG vF(DMD pTarget, object pItem)
		{
			wG v;

			// An item that already belongs to the current result graph is used as it is; anything
			// else is treated as an input item and mapped.
			if(pItem is wG&&(object) ((wG) pItem).x == (object) a())
			{
				v = (wG) pItem;
			}
			else
			{
				v = uI(pItem);
			}

			if(v != null)
			{
				return pTarget.IJ(v);
			}
			else
			{
				return null;
			}
		}

		/// <summary>
		/// Returns the data of the result edge for the given edge, which may already
		/// belong to the result graph or be an edge of the input graph.
		/// </summary>
		public override DMD.VGS vq(DMD pTarget, object pItem)
		{
			Dz vlNA;
			if(pItem is Dz&&(object) ((Dz) pItem).d == (object) a())
			{
				vlNA = (Dz)pItem;
			}
			else
			{
				vlNA = l(pItem);
			}

			if(vlNA == null)
			{
				return null;
			}
			return pTarget.IJ(vlNA);
		}
	}
}
