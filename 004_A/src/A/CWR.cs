/*
 * Computes horizontal positions for layered nodes in two stages. AK first calls PD, which groups
 * vertical runs of nodes whose JR and TR both equal 1 into chains. PD also builds chainGraph,
 * whose edges follow the node order inside each layer. AK then visits the chains in the order
 * KAR.R returns for that graph and gives every node of a chain one shared first coordinate, the
 * smallest that stays clear of what is already placed in each of its layers. BD then runs sweeps
 * that move non-chain nodes toward the median of their neighbours without passing the node visited
 * just before them in the same layer.
 */
namespace A
{
	public class CWR : NLR
	{
		protected override void AK(TAR[] layers, BXR layerIds)
		{
			IK(QR, layers);
			zaldaNia.jalsaTro.Algorithms.Graph chainGraph = new zaldaNia.jalsaTro.Algorithms.Graph();
			KRR chainLists = chainGraph.XL();
			PD(QR, layers, chainGraph, chainLists);
			TAR chainOrder = KAR.R(chainGraph);
			// layerLimits[i] is the first free coordinate in layer i and starts at 0. After each
			// placement it becomes centre plus half RS plus AA, so the next node in that layer
			// keeps that gap.
			double[] layerLimits = new double[layers.Length];
			IRR chainCursor = chainOrder.EA();
			while (chainCursor.Q)
			{
				VAR chainNode = chainCursor.IR;
				TAR chain = (TAR) chainLists.O(chainNode);
				double centerX = 0;
				// The shared centre is the largest limit-plus-half-RS over all nodes of the chain.
				// Example: limits 0 and 30 with RS 10 for both nodes give max(5, 35) = 35, and
				// both limits then become 35 + 5 + AA.
				IRR maxCursor = chain.EA();
				while (maxCursor.Q)
				{
					VAR node = maxCursor.IR;
					centerX = System.Math.Max(centerX, layerLimits[layerIds.F(node)] + QR.RS(node)/2);
					maxCursor.P();
				}
				IRR placeCursor = chain.EA();
				while (placeCursor.Q)
				{
					VAR node = placeCursor.IR;
					// Only the first coordinate changes; the second is passed back as QR.BL gives
					// it.
					QR.US(node, centerX, QR.BL(node));
					layerLimits[layerIds.F(node)] = centerX + QR.RS(node)/2 + AA;
					placeCursor.P();
				}
				chainCursor.P();
			}
			// Runs only after every chain is placed, because BD starts from these positions and
			// never lowers a node's HL.
			BD(layers);
		}

		// this routine creates a temporary graph that contains
		// acyclic connected components (chains) of the original one
		// this allows to layout the different components independently
		internal virtual void PD(zaldaNia.jalsaTro.Algorithms.Graph graph, TAR[] layers, zaldaNia.jalsaTro.Algorithms.Graph chainGraph, KRR chainLists)
		{
			// Maps each original node to the chainGraph node of its chain; the ranking below reads
			// it, and it is handed to graph.AL at the end.
			KRR chainNodeMap = graph.XL();
			IRR nodes = graph.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				// A node failing IsChainNode becomes a chain of its own, and the walks below stop
				// before it.
				if (!IsChainNode(node))
				{
					VAR chainNode = chainGraph.KR();
					TAR chain = new TAR();
					chain.K(node);
					chainLists.D(chainNode, chain);
					chainNodeMap.D(node, chainNode);
				}
				else if (chainNodeMap.O(node) == null)
				{
					// Only the first node reached in a chain starts a walk; the walk maps the
					// rest, so the null check skips them later. It follows KR.Q upward and OR.P
					// downward while nodes pass IsChainNode.
					TAR chain = new TAR();
					chain.K(node);
					VAR chainNode = chainGraph.KR();
					chainNodeMap.D(node, chainNode);
					VAR upper = node.KR.Q;
					while (IsChainNode(upper))
					{
						chainNodeMap.D(upper, chainNode);
						chain.V(upper);
						upper = upper.KR.Q;
					}
					VAR lower = node.OR.P;
					while (IsChainNode(lower))
					{
						chainNodeMap.D(lower, chainNode);
						chain.J(lower);
						lower = lower.OR.P;
					}
					chainLists.D(chainNode, chain);
				}
				nodes.P();
			}

			// ranks holds, per chain node Z, the 1-based place its chain had in the last layer
			// where it appeared; 0 means not yet seen.
			int[] ranks = new int[graph.RA];
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				TAR layer = layers[layerIndex];
				int lastRank = 0;
				IRR cursor = layer.EA();
				cursor.XR();
				while (cursor.Q)
				{
					VAR node = cursor.IR;
					VAR chainNode = (VAR) chainNodeMap.O(node);
					int rank = ranks[chainNode.Z];
					// A seen chain whose rank is below lastRank now comes after a chain it
					// preceded earlier, which one shared coordinate cannot satisfy. Example: layer
					// 0 gives A=1 and B=2; in layer 1 B comes first (lastRank 2), then A with rank
					// 1, so A is split here.
					if (rank != 0)
					{
						if (rank >= lastRank)
						{
							lastRank = rank;
						}
						else
						{
							// ordering conflict: split the chain at this node
							VAR splitNode = chainGraph.KR();
							TAR oldChain = (TAR) chainLists.O(chainNode);
							TAR newChain = new TAR();
							chainLists.D(splitNode, newChain);
							// The node and every chain node below it move to the new chain node,
							// and oldChain.SR runs once per moved node.
							VAR current = node;
							while (IsChainNode(current))
							{
								chainNodeMap.D(current, splitNode);
								newChain.J(current);
								oldChain.SR();
								current = current.OR.P;
							}
						}
					}
					cursor.P();
				}

				// Second pass over the same layer after any splits, so ranks and edges use the
				// updated mapping. Consecutive chains get ranks 1, 2, 3… and an edge to the next
				// chain unless one exists. cursor.IR is read without checking Q, so each layer
				// needs a node.
				cursor.XR();
				VAR previous = (VAR) chainNodeMap.O(cursor.IR);
				int nextRank = 1;
				ranks[previous.Z] = nextRank++;
				cursor.P();
				while (cursor.Q)
				{
					VAR current = (VAR) chainNodeMap.O(cursor.IR);
					if (previous.ER(current) == null)
					{
						chainGraph.GR(previous, current);
					}
					ranks[current.Z] = nextRank++;
					previous = current;
					cursor.P();
				}
			}
			graph.AL(chainNodeMap);
		}
		
		private bool IsChainNode(VAR node)
		{
			// acyclic chain and no "real" end node
			return node.JR == 1 && node.TR == 1;
		}

		// this routine sets the x values of the nodes in layers
		// the x coordinates are set to be as close as possible to the median
		// x coordinates of the neighbours
		// i.e. nodes will be moved to align with median
		// constraints:
		//    *) minimum distance must be kept
		//    *) result must have ordering that is the same as given ordering
		internal virtual void BD(TAR[] layers)
		{
			ZDL.U(this, "balanceLayout");
			// Every node's edge lists are ordered by QR.HL of the far end before the sweeps, and
			// ED takes a middle element of such a list.
			System.Collections.IComparer targetComparer = new TargetXComparer(this);
			System.Collections.IComparer sourceComparer = new SourceXComparer(this);
			IRR nodes = QR.CA();
			while (nodes.Q)
			{
				VAR node = nodes.IR;
				node.RA(targetComparer);
				node.XA(sourceComparer);
				nodes.P();
			}
			// Each of the three rounds runs a downward sweep using BR neighbours, then an upward
			// sweep using PR neighbours. The last row only gets the upward sweep and row 0 only
			// the downward one.
			for (int round = 0; round < 3; round++)
			{
				for (int row = 0; row < layers.Length - 1; row++)
				{
					double upperLimitX = double.MaxValue;
					IRR cursor = layers[row].EA();
					ZDL.U(this, "ROW : " + row);
					cursor.RR();
					while (cursor.Q)
					{
						VAR node = cursor.IR;
						ZDL.U(this, "balancing node " + node + " old centerX = " + QR.EL(node).U);
						if (!IsChainNode(node))
						{
							double medianX = ED(node, node.BR()) - QR.RS(node) / 2;
							ZDL.U(this, "medianX = " + medianX + "  upperLimitX = " + upperLimitX);
							// A node never moves to a lower HL, nor past the previously visited
							// node minus SK and RS. Example: HL 10, RS 20, median 50, upperLimitX
							// 45 gives max(10, min(40, 25)) = 25.
							double freshX = System.Math.Max(QR.HL(node), System.Math.Min(medianX, upperLimitX - QR.RS(node)));
							ZDL.U(this, "node " + node + " previous posX = " + QR.HL(node) + " freshX = " + freshX);
							QR.MS(node, new IP(freshX, QR.NL(node)));
						}
						// Chain nodes stay put but still bound the next node visited in this row.
						upperLimitX = QR.HL(node) - SK;
						cursor.H();
					}
				}

				for (int row = layers.Length - 1; row > 0; row--)
				{
					double upperLimitX = double.MaxValue;
					IRR cursor = layers[row].EA();
					cursor.RR();
					while (cursor.Q)
					{
						VAR node = cursor.IR;
						if (!IsChainNode(node))
						{
							double medianX = ED(node, node.PR()) - QR.RS(node) / 2;
							double freshX = System.Math.Max(QR.HL(node), System.Math.Min(medianX, upperLimitX - QR.RS(node)));
							QR.MS(node, new IP(freshX, QR.NL(node)));
						}
						upperLimitX = QR.HL(node) - SK;
						cursor.H();
					}
				}
			}
		}

		private int CompareX(VAR first, VAR second)
		{
			return CompareValues(QR.HL(first), QR.HL(second));
		}

		/// <summary>
		/// Equal or unordered (NaN) inputs return 0.
		/// </summary>
		private static int CompareValues(double first, double second)
		{
			if (first > second)
			{
				return 1;
			}
			if (first < second)
			{
				return -1;
			}
			return 0;
		}

		internal virtual double ED(VAR node, IRR neighbours)
		{
			if (neighbours.Q)
			{
				// Steps (LR - 1) / 2 times from the first neighbour: with 4 neighbours it stops at
				// the second, with 5 at the third. With no neighbours the node's own EL(...).U is
				// used.
				int steps = (neighbours.LR - 1) / 2;
				while (steps > 0)
				{
					neighbours.P();
					steps -= 1;
				}
				return QR.EL(neighbours.IR).U;
			}
			else
			{
				return QR.EL(node).U;
			}
		}


		// Compares edges by the x coordinates of their target nodes
		private sealed class TargetXComparer : System.Collections.IComparer
		{
			/// <summary>
			/// Held only to reach CompareX, which reads QR through the drawer.
			/// </summary>
			private readonly CWR drawer;
			
			public TargetXComparer(CWR drawer)
			{
				this.drawer = drawer;
			}

			public int Compare(object first, object second)
			{
				VAR firstNode = ((OXR) first).P;
				VAR secondNode = ((OXR) second).P;
				return this.drawer.CompareX(firstNode, secondNode);
			}
		}
		
		// Compares edges by the x coordinates of their source nodes
		private sealed class SourceXComparer : System.Collections.IComparer
		{
			private readonly CWR drawer;
			
			public SourceXComparer(CWR drawer)
			{
				this.drawer = drawer;
			}

			public int Compare(object first, object second)
			{
				VAR firstNode = ((OXR) first).Q;
				VAR secondNode = ((OXR) second).Q;
				return this.drawer.CompareX(firstNode, secondNode);
			}
		}
	}
}
