/*
 * Runs the wrapped stage zw with extra edges tying together nodes that share a group key, then
 * removes them. Nodes are read in graph order: the first node seen with a key becomes the hub, and
 * each later node with that key gets an edge to it, so nodes a, b, c sharing a key add edges b–a
 * and c–a. While zw runs, zw.LH is swapped for a HidingStage. Afterwards the added edges are
 * removed, the mark map is passed to graph.YM, and the original LH is put back.
 */
namespace A
{
	class WYB : JQ
	{
		internal UFC zw = null;


		public WYB(UFC coreStage)
		{
			zw = coreStage;
		}

		private bool hideAddedEdges = false;


		internal virtual bool G()
		{
			return hideAddedEdges;
		}

		internal virtual void G(bool value)
		{
			hideAddedEdges = value;
		}

		public override bool PL(OFC graph)
		{
			return true;
		}

		public override void YL(OFC graph)
		{
			MCC addedEdgeMap = graph.BM(); // marks the temporary edges
			XGC addedEdges = new XGC();
			// connect the nodes that share a group key
			GCC groupKeys = graph.LC(MFC.NM);
			if (groupKeys != null)
			{
				TSM firstNodes = new TSM();
				SCC nodes = graph.AB();
				while (nodes.J)
				{
					DBC node = nodes.LC;
					object key = groupKeys.F(node);
					if (key != null)
					{
						if (!firstNodes.F(key))
						{
							firstNodes.O(key, node);
						}
						else
						{
							DBC firstNode = (DBC) firstNodes.K(key);
							// An edge is added and marked only when node.GB(firstNode) returns
							// null.
							if (node.GB(firstNode) == null)
							{
								KGC addedEdge = graph.KC(node, firstNode);
								addedEdgeMap.Z(addedEdge, true);
								addedEdges.K(addedEdge);
							}
						}
					}
					nodes.Q();
				}
			}
			VMC core = zw.LH;
			UFC wrapper = new HidingStage(this, addedEdgeMap, core);
			zw.LH = wrapper;
			zw.YL(graph);
			// remove the temporary edges again
			VGC cursor = addedEdges.WB();
			while (cursor.J)
			{
				KGC temporaryEdge = cursor.EC;
				graph.NC(temporaryEdge);
				cursor.Q();
			}
			graph.YM(addedEdgeMap); // cleanup the temporary map
			zw.LH = core;
		}

		/// <summary>
		/// Wraps the core algorithm: with hideAddedEdges set, the core runs without the marked
		/// edges, which zw itself still sees.
		/// </summary>
		private sealed class HidingStage : JQ
		{
			private readonly MCC edgeMarks;
			private readonly VMC coreAlgorithm;
			private readonly WYB owner;

			public HidingStage(WYB owner, MCC edgeMarks, VMC coreAlgorithm)
			{
				this.owner = owner;
				this.edgeMarks = edgeMarks;
				this.coreAlgorithm = coreAlgorithm;
			}

			public override bool PL(OFC graph)
			{
				return true;
			}

			public override void YL(OFC graph)
			{
				// Marked edges are collected while being hidden with QC so that exactly those are
				// put back with XC after the core algorithm.
				XGC hiddenEdges = new XGC(); // the hidden edges for restoring
				if (owner.hideAddedEdges)
				{
					VGC edges = graph.KB();
					for (; edges.J; edges.Q())
					{
						KGC edge = edges.EC;
						if (!edgeMarks.K(edge)) continue;
						hiddenEdges.K(edge);
						graph.QC(edge);
					}
				}
				coreAlgorithm.YL(graph); // run the core algorithm
				if (owner.hideAddedEdges)
				{
					VGC hidden = hiddenEdges.WB();
					while (hidden.J)
					{
						KGC edge = hidden.EC;
						graph.XC(edge);
						hidden.Q();
					}
				}
			}
		}

	}

}
