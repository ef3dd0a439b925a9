/*
 * Keeps a dual graph of an embedding in step with it. G(), run by the constructor, makes one dual
 * node per face of the primal embedding and one dual edge per primal edge, leading from the face
 * holding that edge to the face holding its reverse. Four maps tie faces to dual nodes and primal
 * edges to dual edges in both directions, filled through MapFace and MapEdge, and the lookup
 * methods refuse to answer until G() has finished. XU, UU, GU and TU patch the dual in place after
 * primal edges or faces change, each ending with the S() hook, while R() uses this dual
 * embedding's faces to reorder the primal adjacency lists.
 */
namespace A
{
	using System;
	using System.Collections;

	internal class XVG : MZG, MFG
	{
		private zaldaNia.jalsaTro.Algorithms.Graph primalGraph;
		private YO dualToPrimalEdge;
		/// <summary>
		/// Rebuilt with VAT.S() on every G() call; XU and UU null out entries for primal edges they
		/// retire.
		/// </summary>
		private YO primalToDualEdge;
		private SST faceToDualNode;
		private XJ dualNodeToFace;
		/// <summary>
		/// Set only at the very end of a successful G(); every lookup below throws while it is
		/// false.
		/// </summary>
		private bool dualComputed;
		private MZG primalEmbedding;

		public XVG(MZG embedding) : this(embedding, null)
		{
		}

		public XVG(MZG embedding, HO extraGraph) : base(new zaldaNia.jalsaTro.Algorithms.Graph())
		{
			this.primalEmbedding = embedding;
			this.primalGraph = this.primalEmbedding.Z();
			// Each edge of extraGraph goes through primalGraph.VU before the maps are created and
			// through JU afterwards, before the dual is computed.
			if (extraGraph != null)
			{
				LO first = extraGraph.NG();
				while (first.V)
				{
					primalGraph.VU(first.SU);
					first.K();
				}
			}
			this.faceToDualNode = new TQT();
			// Both reverse maps are created by the dual graph itself and are handed back to it in
			// QU.
			this.dualToPrimalEdge = base.Z().XT();
			this.dualNodeToFace = base.Z().IG();
			if (extraGraph != null)
			{
				LO second = extraGraph.NG();
				while (second.V)
				{
					primalGraph.JU(second.SU);
					second.K();
				}
			}
			// The dual is built at once, so the lookups work as soon as construction returns.
			this.G();
		}

		#region MGG Member

		public virtual void T()
		{
			// Only an embedding of type TNG is told about this object; for others T() and U() do
			// nothing.
			if (this.primalEmbedding is TNG)
			{
				((TNG) this.primalEmbedding).G(this);
			}
		}

		public virtual void U()
		{
			if (this.primalEmbedding is TNG)
			{
				((TNG) this.primalEmbedding).U(this);
			}
		}

		/// <summary>
		/// Returns the face of the original graph that corresponds to the given
		/// node of the dual graph.
		/// </summary>
		public virtual SVG U(VJ dualNode)
		{
			if (!this.dualComputed)
			{
				throw new Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (SVG)this.dualNodeToFace.Z(dualNode);
		}

		public virtual VJ U(SVG face)
		{
			if (!this.dualComputed)
			{
				throw new Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (VJ)this.faceToDualNode.P(face);
		}

		public virtual IB U(IB dualEdge)
		{
			if (this.dualComputed)
			{
				return (IB)this.dualToPrimalEdge.Z(dualEdge);
			}
			throw new Exception("Wrong execution order: call computeDualGraph() first!");
		}

		public virtual IB G(IB primalEdge)
		{
			if (!this.dualComputed)
			{
				throw new Exception("Wrong execution order: call computeDualGraph() first!");
			}
			return (IB)this.primalToDualEdge.Z(primalEdge);
		}

		/// <summary>
		/// Computes the dual graph of the original graph.
		/// </summary>
		public virtual void G()
		{
			// Start from an empty dual graph and empty maps so that G() can be called again to
			// rebuild.
			zaldaNia.jalsaTro.Algorithms.Graph dualGraph = this.Z();
			dualGraph.RG();
			this.faceToDualNode.J();
			this.primalToDualEdge = VAT.S();
			QVG faces = this.primalEmbedding.M();
			// First pass gives every face its dual node, so the second pass can find the node of
			// any face, including faces not yet visited.
			while (faces.V)
			{
				SVG face = faces.WU();
				VJ node = dualGraph.FU();
				this.MapFace(face, node);
				faces.K();
			}
			QVG faceCursor = this.primalEmbedding.M();
			while (faceCursor.V)
			{
				SVG face = faceCursor.WU();
				VJ source = (VJ)this.faceToDualNode.P(face);
				LO edges = face.U();
				// Face edges are walked from where UU places the cursor and stepped with I.
				edges.UU();
				while (edges.V)
				{
					IB reverseDual = null;
					IB edge = edges.SU;
					IB reverse = this.primalEmbedding.J(edge);
					// Null when the reverse edge's face has not been walked yet; the pair is
					// linked only when its second half is made.
					reverseDual = (IB)primalToDualEdge.Z(reverse);
					VJ target = (VJ) this.faceToDualNode.P(this.primalEmbedding.K(reverse));
					IB dualEdge = dualGraph.ZU(source, target);
					if (reverseDual != null)
					{
						// Paired dual edges must run in opposite directions, which the check below
						// enforces.
						T(reverseDual, dualEdge);
						if (reverseDual.V != dualEdge.K && reverseDual.K != dualEdge.V)
						{
							throw new Exception(" ***** Error setting reverse edge *****");
						}
					}
					MapEdge(edge, dualEdge);
					edges.I();
				}
				faceCursor.K();
			}
			// Each primal edge must have produced exactly one dual edge, and each face exactly one
			// dual node.
			bool consistent = (dualGraph.GG == this.primalGraph.GG && this.primalEmbedding.G.Count == this.faceToDualNode.L());
			if (!consistent)
			{
				throw new Exception("Error computing dual graph!");
			}
			this.dualComputed = true;
		}


		/// <summary>
		/// Sorts the adjacency lists of the nodes of the original graph
		/// according to the order given by the faces of the dual graph.
		/// </summary>
		public virtual void R()
		{
			// Integer map over the primal edges, backed by an array of primalGraph.UG entries.
			YO edgeIndices = VAT.G(new int[primalGraph.UG]);
			this.O();
			QVG faces = this.M();
			while (faces.V)
			{
				SVG face = faces.WU();
				LO edges = face.U();
				int index = 0;
				while (edges.V)
				{
					IB primalEdge = (IB)this.dualToPrimalEdge.Z(edges.SU);
					// The index is stored on the reverse of the primal edge behind each dual face
					// edge; e.g. a face of three dual edges numbers them 0, 1, 2.
					edgeIndices.K(primalEmbedding.J(primalEdge), index++);
					edges.K();
				}
				faces.K();
			}
			JO nodes = this.primalGraph.FG();
			while (nodes.V)
			{
				// With the descending comparer, edges numbered 0, 1, 2 end up in the order 2, 1,
				// 0.
				nodes.LU.XG(new XVG.EdgeIndexComparer(edgeIndices));
				nodes.K();
			}
		}

		public virtual void XU(IB edge, IB[] newEdges)
		{
			IB dualEdge = this.G(edge);
			// A primal edge without a dual edge leaves the dual untouched.
			if (dualEdge == null)
			{
				return;
			}
			IB reverse = primalEmbedding.J(edge);
			SVG face = primalEmbedding.K(edge);
			VJ node = this.U(face);
			SVG reverseFace = primalEmbedding.K(reverse);
			VJ reverseNode = this.U(reverseFace);
			IB dualReverse = this.G(reverse);
			// Each new dual edge is inserted next to the previous one, beginning at the old dual
			// edge, so the chain keeps the old edge's place in the order around both nodes.
			IB previous = dualEdge;
			IB previousReverse = dualReverse;
			for (int i = 0;i < newEdges.Length; i++)
			{
				IB newEdge = newEdges[i];
				IB newReverse = primalEmbedding.J(newEdge);
				IB newDual = azc.ZU(node, previous, reverseNode, (IB) null, ZO.G, ZO.G);
				IB newDualReverse = azc.ZU(reverseNode, previousReverse, node, (IB) null, ZO.U,
					ZO.U);
				T(newDual, newDualReverse);
				this.MapEdge(newEdge, newDual);
				this.MapEdge(newReverse, newDualReverse);
				previous = newDual;
				previousReverse = newDualReverse;
			}
			// Old mappings are cleared and old dual edges removed only after the replacements are
			// inserted beside them.
			primalToDualEdge.O(edge, null);
			primalToDualEdge.O(reverse, null);
			azc.DU(dualEdge);
			azc.DU(dualReverse);
			this.S();
		}

		public virtual void UU(IB[] oldEdges, IB edge)
		{
			IB reverse = primalEmbedding.J(edge);
			SVG face = primalEmbedding.K(edge);
			VJ node = this.U(face);
			SVG reverseFace = primalEmbedding.K(reverse);
			VJ reverseNode = this.U(reverseFace);
			// One new dual pair replaces all dual edges of oldEdges, joining the faces on either
			// side of edge.
			IB dualEdge = azc.ZU(node, reverseNode);
			IB dualReverse = azc.ZU(reverseNode, node);
			T(dualEdge, dualReverse);
			this.MapEdge(edge, dualEdge);
			this.MapEdge(reverse, dualReverse);
			for (int i = 0;i < oldEdges.Length; i++)
			{
				IB oldEdge = oldEdges[i];
				IB oldReverse = primalEmbedding.J(oldEdge);
				IB oldDual = this.G(oldEdge);
				IB oldDualReverse = this.G(oldReverse);
				primalToDualEdge.O(oldEdge, null);
				primalToDualEdge.O(oldReverse, null);
				azc.DU(oldDual);
				azc.DU(oldDualReverse);
			}
			this.S();
		}

		public virtual void GU(IB edge, SVG[] oldFaces, SVG[] newFaces)
		{
			IB reverse = primalEmbedding.J(edge);
			VJ[] oldNodes = new VJ[oldFaces.Length];
			for (int i = 0;i < oldFaces.Length; i++)
			{
				// Old faces' nodes are read before any new face is mapped, then deleted at the end
				// once no edge touches them.
				oldNodes[i] = (VJ) faceToDualNode.P(oldFaces[i]);
			}
			VJ[] newNodes = new VJ[newFaces.Length];
			for (int i = 0;i < newFaces.Length; i++)
			{
				newNodes[i] = azc.FU();
				this.MapFace(newFaces[i], newNodes[i]);
			}
			IB dualEdge = null;
			IB dualReverse = null;
			for (int i = 0;i < newFaces.Length; i++)
			{
				VJ node = newNodes[i];
				LO edges = newFaces[i].U();
				while (edges.V)
				{
					IB faceEdge = edges.SU;
					// The edge itself and its reverse get new dual edges leading to the face on
					// the other side; every other face edge keeps its dual edges, moved onto the
					// new node.
					if (faceEdge == edge)
					{
						dualEdge = azc.ZU(node, this.U(primalEmbedding.K(reverse)));
					}
					else if (faceEdge == reverse)
					{
						dualReverse = azc.ZU(node, this.U(primalEmbedding.K(edge)));
					}
					else
					{
						IB faceReverse = primalEmbedding.J(edges.SU);
						IB faceDual = this.G(faceEdge);
						IB faceDualReverse = this.G(faceReverse);
						// BU re-attaches an existing dual edge: the dual of the face edge now
						// starts at node, the dual of its reverse now ends there.
						azc.BU(faceDual, node, faceDual.K);
						azc.BU(faceDualReverse, faceDualReverse.V, node);
					}
					edges.K();
				}
			}
			this.T(dualEdge, dualReverse);
			this.MapEdge(edge, dualEdge);
			this.MapEdge(reverse, dualReverse);
			for (int i = 0;i < oldNodes.Length; i++)
			{
				azc.PU(oldNodes[i]);
			}
			this.S();
		}

		public virtual void TU(IB edge, SVG[] oldFaces, SVG[] newFaces)
		{
			VJ[] oldNodes = new VJ[oldFaces.Length];
			for (int i = 0;i < oldFaces.Length; i++)
			{
				oldNodes[i] = (VJ) faceToDualNode.P(oldFaces[i]);
			}
			VJ[] newNodes = new VJ[newFaces.Length];
			for (int i = 0;i < newFaces.Length; i++)
			{
				newNodes[i] = azc.FU();
				this.MapFace(newFaces[i], newNodes[i]);
			}
			for (int i = 0;i < newFaces.Length; i++)
			{
				VJ node = newNodes[i];
				LO edges = newFaces[i].U();
				while (edges.V)
				{
					IB faceEdge = edges.SU;
					IB faceReverse = primalEmbedding.J(edges.SU);
					IB faceDual = this.G(faceEdge);
					IB faceDualReverse = this.G(faceReverse);
					// All boundary edges of each new face are moved onto its node, so old nodes
					// are left without edges before removal.
					azc.BU(faceDual, node, faceDual.K);
					azc.BU(faceDualReverse, faceDualReverse.V, node);
					edges.K();
				}
			}
			int j = 0;
			while (true)
			{
				if (j >= oldNodes.Length)
				{
					break;
				}
				azc.PU(oldNodes[j]);
				j++;
			}
			this.S();
		}

		public override void QU()
		{
			// After the base clean-up, both maps created by the dual graph are returned to it and
			// the face map is cleared.
			base.QU();
			zaldaNia.jalsaTro.Algorithms.Graph dualGraph = this.Z();
			dualGraph.GT(dualToPrimalEdge);
			dualGraph.UT(dualNodeToFace);
			this.faceToDualNode.J();
		}

		#endregion

		#region Private Helpers

		private void MapFace(SVG face, VJ dualNode)
		{
			// Both directions are always written together so face and node lookups agree.
			this.faceToDualNode.D(face, dualNode);
			this.dualNodeToFace.O(dualNode, face);
		}


		private void MapEdge(IB primalEdge, IB dualEdge)
		{
			this.dualToPrimalEdge.O(dualEdge, primalEdge);
			this.primalToDualEdge.O(primalEdge, dualEdge);
		}

		#endregion

		#region Subclass responsibility

		/// <summary>
		/// Template method for subclasses, called after each update of the
		/// dual graph.
		/// </summary>
		protected virtual void S()
		{
		}

		#endregion

		/// <summary>
		/// Orders edges by descending index in the given map; equal indices compare as 0.
		/// </summary>
		private sealed class EdgeIndexComparer : IComparer
		{
			private readonly YO indices;

			public EdgeIndexComparer(YO indices)
			{
				this.indices = indices;
			}

			public int Compare(object e1, object e2)
			{
				IB first = (IB) e1;
				IB second = (IB) e2;
				int firstIndex = this.indices.M(first);
				int secondIndex = this.indices.M(second);
				if (firstIndex == secondIndex)
				{
					return 0;
				}
				return (firstIndex > secondIndex) ? -1 : 1;
			}
		}

    }
}
