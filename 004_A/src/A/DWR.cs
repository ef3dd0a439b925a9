/*
 * Runs another drawer, held in IL, on a graph temporarily extended with extra nodes. AK requires
 * layerIds to be a KRR. HD inserts a node into the adjacent layer between the two median
 * neighbours of each node with an even count, two or more, of neighbours there. IL.AK then lays
 * out the extended graph, and ND deletes every inserted node. dummyEntries and nodeCells carry
 * that state from HD to ND and are cleared afterwards, and the setters forward settings to IL.
 */
namespace A
{
	public class DWR : HLR
	{
		/// <summary>
		/// The wrapped drawer; every forwarded setting and the middle step of AK go to it.
		/// </summary>
		protected internal HLR IL;
		/// <summary>
		/// Set through LK and cleared at the end of AK.
		/// </summary>
		protected KRR VL;
		private TAR dummyEntries; // list of Tuple(temporary node, layer) of the inserted temporary nodes
		private KRR nodeCells; // mapping node -> list cell within its layer
		private KRR layerIdMap; // mapping node -> layer id

		public DWR(HLR drawer)
		{
			this.IL = drawer;
		}

		public virtual void AK(JCR graph, TAR[] layers, BXR layerIds)
		{
			// Any other BXR is rejected before any state is set up.
			if (!(layerIds is KRR))
			{
				throw new System.InvalidOperationException("Expected NodeMap layerID!");
			}
			this.layerIdMap = (KRR)layerIds;
			this.nodeCells = graph.XL();
			this.dummyEntries = new TAR();
			// The inserted nodes must exist while IL.AK runs, and ND needs nodeCells, so it runs
			// before nodeCells is released below.
			HD(graph, layers, this.layerIdMap);
			IL.AK(graph, layers, this.layerIdMap);
			ND(graph, layers, this.layerIdMap);
			if (this.layerIdMap != layerIds)
			{
				throw new System.InvalidOperationException("Expected NodeMap layerID!");
			}
			graph.AL(this.nodeCells);
			this.nodeCells = null;
			this.dummyEntries = null;
			VL = null;
		}

		/// <summary>
		/// Stored in VL as well as forwarded to IL.
		/// </summary>
		public virtual KRR LK
		{
			set
			{
				VL = value;
				IL.LK = value;
			}
		}

		public virtual double UK
		{
			set
			{
				IL.UK = value;
			}
		}

		public virtual double PI
		{
			set
			{
				IL.PI = value;
			}
		}

		public virtual double WK
		{
			set
			{
				IL.WK = value;
			}

		}

		public virtual double SK
		{
			set
			{
				IL.SK = value;
			}

		}

		protected virtual void HD(JCR graph, TAR[] layers, KRR layerIds)
		{
			// insert a temporary node between the two median neighbours of every node
			// that has an even number (at least two) of neighbours in the adjacent layer
			OXR[] edges = new OXR[graph.AA]; // has size of maximum edges
			// Indexed by Z and filled before anything is inserted; it holds each node's index in
			// its layer.
			int[] positions = new int[graph.XA]; // position of each node within its layer
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				int position = 0;
				for (GRR cell = layers[layerIndex].WR; cell != null; cell = cell.U())
				{
					this.nodeCells.D(cell.M, cell);
					positions[((VAR) cell.M).Z] = position;
					position++;
				}
			}

			System.Collections.IComparer sourceComparer = new SourcePositionComparer(positions);
			System.Collections.IComparer targetComparer = new TargetPositionComparer(positions);

			// top to bottom: successors
			for (int layerIndex = 0; layerIndex < layers.Length - 1; layerIndex++)
			{
				TAR lowerLayer = layers[layerIndex + 1];
				for (GRR cell = layers[layerIndex].WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					// Only an even TR of at least 2 gives two middle targets; an odd count has a
					// single median.
					if (node.TR <= 1 || node.TR % 2 != 0)
					{
						continue;
					}
					int count = 0;
					for (OXR edge = node.OR; edge != null; edge = edge.AR)
					{
						edges[count] = edge;
						count++;
					}
					// After sorting by target position, edges[median] and edges[median + 1] are
					// the two middle targets: TR = 4 gives indices 1 and 2.
					MWR.T(edges, 0, count, targetComparer);
					int median = node.TR / 2 - 1;
					OXR medianEdge = edges[median];
					GRR left = (GRR) this.nodeCells.O(edges[median].P);
					GRR right = (GRR) this.nodeCells.O(edges[median + 1].P);
					// Both median edges can end at the same node, leaving nothing to insert
					// between.
					if (left == right)
					{
						continue;
					}
					// Walks the two cells toward each other, left forward then right back, until
					// they meet. Example: positions 2 and 7 go left 3, right 6, left 4, right 5,
					// left 5, and meet at 5.
					bool advanceLeft = true;
					while (left != right)
					{
						if (advanceLeft)
						{
							advanceLeft = false;
							left = left.U();
						}
						else
						{
							advanceLeft = true;
							right = right.W();
						}
					}
					// The new node is placed into the lower layer relative to the meeting cell and
					// gets layer id layerIndex + 1. It is recorded with that layer so ND can
					// remove it, and GR links node to it next to medianEdge.
					VAR dummy = graph.KR();
					this.dummyEntries.K(zaldaNia.jalsaTro.Algorithms.Util.Tuple.R(dummy, lowerLayer));
					this.nodeCells.D(dummy, lowerLayer.F(dummy, left));
					layerIds.P(dummy, layerIndex + 1);
					graph.GR(node, medianEdge, dummy, null, RRR.L, RRR.L);
					graph.WS(dummy, 0, 0);
				}
			}

			// bottom to top: predecessors
			for (int layerIndex = layers.Length - 1; layerIndex >= 1; layerIndex--)
			{
				// Mirrors the pass above over incoming edges: JR instead of TR and sources instead
				// of targets. The new node goes into the upper layer, and its edge runs to node.
				TAR upperLayer = layers[layerIndex - 1];
				for (GRR cell = layers[layerIndex].WR; cell != null; cell = cell.U())
				{
					VAR node = (VAR) cell.M;
					if (node.JR <= 1 || node.JR % 2 != 0)
					{
						continue;
					}
					int count = 0;
					for (OXR edge = node.KR; edge != null; edge = edge.LR)
					{
						edges[count] = edge;
						count++;
					}
					MWR.T(edges, 0, count, sourceComparer);
					int median = node.JR / 2 - 1;
					OXR medianEdge = edges[median];
					GRR left = (GRR) this.nodeCells.O(edges[median].Q);
					GRR right = (GRR) this.nodeCells.O(edges[median + 1].Q);
					if (left == right)
					{
						continue;
					}
					bool advanceLeft = true;
					while (left != right)
					{
						if (advanceLeft)
						{
							advanceLeft = false;
							left = left.U();
						}
						else
						{
							advanceLeft = true;
							right = right.W();
						}
					}
					VAR dummy = graph.KR();
					this.dummyEntries.K(zaldaNia.jalsaTro.Algorithms.Util.Tuple.R(dummy, upperLayer));
					this.nodeCells.D(dummy, upperLayer.F(dummy, left));
					layerIds.P(dummy, layerIndex - 1);
					graph.GR(dummy, null, node, medianEdge, RRR.L, RRR.L);
					graph.WS(dummy, 0, 0);
				}
			}
		}

		private sealed class SourcePositionComparer : System.Collections.IComparer
		{
			private readonly int[] positions;
			
			public SourcePositionComparer(int[] positions)
			{
				// Keeps the array reference, so the positions HD filled are used directly.
				this.positions = positions;
			}

			public int Compare(object o1, object o2)
			{
				return MWR.J(this.positions[((OXR) o1).Q.Z], this.positions[((OXR) o2).Q.Z]);
			}
		}

		private sealed class TargetPositionComparer : System.Collections.IComparer
		{
			private readonly int[] positions;
			
			public TargetPositionComparer(int[] positions)
			{
				this.positions = positions;
			}

			public int Compare(object o1, object o2)
			{
				return MWR.J(this.positions[((OXR) o1).P.Z], this.positions[((OXR) o2).P.Z]);
			}
		}

		protected virtual void ND(JCR graph, TAR[] layers, KRR layerIds)
		{
			// remove the temporarily inserted nodes again
			for (GRR entryCell = this.dummyEntries.WR; entryCell != null; entryCell = entryCell.U())
			{
				zaldaNia.jalsaTro.Algorithms.Util.Tuple entry = (zaldaNia.jalsaTro.Algorithms.Util.Tuple) entryCell.M;
				// Each temporary node's cell, found through nodeCells, is taken out of its
				// recorded layer before graph.FR removes the node.
				VAR dummy = (VAR) entry.o1;
				TAR layer = (TAR) entry.o2;
				layer.DR((GRR) this.nodeCells.O(dummy));
				graph.FR(dummy);
			}
		}

		public virtual HLR XZ
		{
			get
			{
				return IL;
			}

			set
			{
				// Only replaces the reference; settings sent to the old drawer are not resent.
				IL = value;
			}

		}
	}
}
