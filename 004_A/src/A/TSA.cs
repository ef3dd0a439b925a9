/*
 * Runs the layouter held in zw after temporarily linking nodes that share a key in the BKR.DL
 * data. Each later node of a key gets an edge to the first node seen with that key, unless NR on
 * the pair returns an edge. For the run, zw.IT is swapped for a HidingLayouter, which can pass
 * these edges to BR before the wrapped layouter and to ER after it. Afterwards the added edges go
 * to DR, the map goes to LL, and the old IT is restored.
 */
namespace A
{
	internal class TSA : ZE
	{
		/// <summary>
		/// Read by HidingLayouter while it runs, so a change applies to the next AJ call.
		/// </summary>
		private bool hideAddedEdges;
		internal RCR zw;
		internal virtual bool R()
		{
			return this.hideAddedEdges;
		}
		internal virtual void R(bool hide)
		{
			this.hideAddedEdges = hide;
		}
		public TSA(RCR layouter)
		{
			this.zw = layouter;
		}
		public override bool SJ(JCR graph)
		{
			return true;
		}
		public override void AJ(JCR graph)
		{
			NXR addedEdgeMap = graph.RL();
			YXR addedEdges = new YXR();
			BXR groupKeys = graph.IR(BKR.DL);
			if (groupKeys != null)
			{
				OOL firstNodes = new OOL();
				IRR nodeCursor = graph.CA();
				while (nodeCursor.Q)
				{
					VAR node = nodeCursor.IR;
					object key = groupKeys.O(node);
					if (key != null)
					{
						if (!firstNodes.O(key))
						{
							firstNodes.G(key, node);
						}
						else
						{
							VAR firstNode = (VAR)firstNodes.K(key);
							if (node.NR(firstNode) == null)
							{
								OXR addedEdge = graph.GR(node, firstNode);
								addedEdgeMap.Z(addedEdge, true);
								addedEdges.K(addedEdge);
							}
						}
					}
					nodeCursor.P();
				}
			}
			// The original IT is restored at the end, since the wrapper refers to this call's edge
			// map.
			PLR coreLayouter = this.zw.IT;
			this.zw.IT = new TSA.HidingLayouter(this, addedEdgeMap, coreLayouter);
			this.zw.AJ(graph);
			PXR edgeCursor = addedEdges.ZA();
			while (edgeCursor.Q)
			{
				OXR temporaryEdge = edgeCursor.UR;
				graph.DR(temporaryEdge);
				edgeCursor.P();
			}
			graph.LL(addedEdgeMap);
			this.zw.IT = coreLayouter;
		}
		private sealed class HidingLayouter : ZE
		{
			private readonly NXR addedEdgeMap;
			private readonly PLR coreLayouter;
			private readonly TSA owner;
			public HidingLayouter(TSA owner, NXR addedEdgeMap, PLR coreLayouter)
			{
				this.owner = owner;
				this.addedEdgeMap = addedEdgeMap;
				this.coreLayouter = coreLayouter;
			}
			public override bool SJ(JCR graph)
			{
				return true;
			}
			public override void AJ(JCR graph)
			{
				YXR hiddenEdges = new YXR();
				if (this.owner.hideAddedEdges)
				{
					PXR edgeCursor = graph.GA();
					while (edgeCursor.Q)
					{
						OXR edge = edgeCursor.UR;
						if (this.addedEdgeMap.K(edge))
						{
							hiddenEdges.K(edge);
							graph.BR(edge);
						}
						edgeCursor.P();
					}
				}
				// The edges collected in hiddenEdges are passed to ER only after the wrapped
				// layouter has finished.
				this.coreLayouter.AJ(graph);
				if (this.owner.hideAddedEdges)
				{
					PXR hiddenCursor = hiddenEdges.ZA();
					while (hiddenCursor.Q)
					{
						OXR hiddenEdge = hiddenCursor.UR;
						graph.ER(hiddenEdge);
						hiddenCursor.P();
					}
				}
			}
		}
	}
}
