/*
 * Computes node coordinates for a layered drawing in three passes that LI runs in order.
 * InitCoordinates stacks the layers, centring each layer horizontally against the widest one and
 * each node vertically within its layer. BalanceBlocks then sweeps down and up, grouping touching
 * neighbours into blocks that move together by their mean preferred shift. RefineCoordinates moves
 * single nodes by the mean x offset of their HE() neighbours. Every pass shares the per-node
 * arrays indexed by node U and the layers table filled by LI, and each horizontal move is clamped
 * against the gap to the adjacent node minus ES.
 */
namespace A
{
	using System;

	/// <summary> Draws all edges of a graph using a polyline drawing.  
	/// The algorithm tries to achieve an optimal tradeoff between length and bendiness of the 
	/// drawn edges in the graph.</summary>
	public class XLE : XCE
	{
		internal const bool DebugOutput = false;
		internal double[] preferredShift;
		internal XLE.Block[] blockOf;

		internal int[] positionInLayer;
		internal int[] stepSizes;
		internal double[] lastShift;
		internal int averageStep;
		internal int minStep;
		internal double stepFactor;
		internal KSE[][] layers;
		internal MBE blocks;
		internal int balanceIterations = 5;
		internal int shiftIterations = 10;

		public XLE()
		{
		}

		protected override void LI(VSE[] nodeLayers, OBE layering)
		{
            HDC.T(this, "Polyline Drawer");
			layers = new KSE[nodeLayers.Length][];
			// These arrays are sized JE.BS and indexed by node U, so every U must be below JE.BS.
			positionInLayer = new int[JE.BS];
			preferredShift = new double[JE.BS];
			blockOf = new XLE.Block[JE.BS];
			lastShift = new double[JE.BS];
			stepSizes = new int[JE.BS];
			for (int layerIndex = 0; layerIndex < nodeLayers.Length; layerIndex++)
			{
				MBE nodeList = nodeLayers[layerIndex];
				KSE[] layer = layers[layerIndex] = new KSE[nodeList.Count];
				int position = 0;
				JU cursor = nodeList.JE();
				while (cursor.O)
				{
					KSE node = (KSE) cursor.SE;
					// Keeps positionInLayer consistent with layers, so that
					// layers[i][positionInLayer[n.U]] is n; the neighbour lookups in ShiftBlocks,
					// MergeWithNext and ShiftNodes depend on this.
					positionInLayer[node.U] = position;
					layer[position] = node;
					cursor.G();
					position++;
				}
			}
			// The order matters, because balancing and refining start from the coordinates that
			// InitCoordinates sets.
			InitCoordinates();
			BalanceBlocks();
			RefineCoordinates();
		}

		internal virtual void InitCoordinates()
		{
			double maxWidth = 0.0;
			double[] layerWidths = new double[layers.Length];
			double[] layerHeights = new double[layers.Length];
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				double width = 0.0;
				double height = 0.0;
				KSE[] layer = layers[layerIndex];
				for (int index = 0; index < layer.Length; index++)
				{
					// Layer width is the sum of NN(..).HE plus ES between neighbours. For example,
					// three nodes of 40 with ES 20 give 160, and with maxWidth 200 that layer then
					// starts at x 20.
					width += JE.NN(layer[index]).HE;
					height = Math.Max(height, JE.NN(layer[index]).UE);
				}
				width += (layer.Length - 1) * ES;
				maxWidth = Math.Max(maxWidth, width);
				layerHeights[layerIndex] = height;
				layerWidths[layerIndex] = width;
			}
			double y = 0.0;
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				double x = (maxWidth - layerWidths[layerIndex]) / 2.0;
				KSE[] layer = layers[layerIndex];
				for (int index = 0; index < layer.Length; index++)
				{
					KSE node = layer[index];
					// Centres the node in its layer band: a band height of 60 and a node UE of 20
					// put it at y + 20.
					double nodeY = y + (layerHeights[layerIndex] - JE.NN(node).UE) / 2.0;
					JE.RN(node, new RY(x, nodeY));
					x += JE.NN(node).HE + ES;
				}
				y += layerHeights[layerIndex] + SS;
			}
		}

		/// <summary>
		/// Stops after balanceIterations rounds, or as soon as a round fails to lower the
		/// deviation.
		/// </summary>
		internal virtual void BalanceBlocks()
		{
			double previous = System.Double.MaxValue;
			double current = CalculateDeviation();
			if (current >= previous)
			{
				previous = current + 1.0;
			}
			for (int iteration = 0; iteration < balanceIterations && current < previous; iteration++)
			{
				previous = current;
				SweepDown();
				SweepUp();
				current = CalculateDeviation();
			}
		}

		/// <summary>
		/// Sums, per node, the absolute total x offset of its UE() and YE() neighbours. A node at
		/// 100 with neighbours at 80, 130 and 90 gives -20 + 30 - 10 = 0, so it adds nothing.
		/// </summary>
		internal virtual double CalculateDeviation()
		{
			double deviation = 0.0;
			REE nodes = JE.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				double x = JE.WC(node).T;
				double predecessorOffset = 0.0;
				double successorOffset = 0.0;
				REE neighbours = node.UE();
				while (neighbours.O)
				{
					predecessorOffset += JE.WC(neighbours.RE).T - x;
					neighbours.G();
				}
				neighbours = node.YE();
				while (neighbours.O)
				{
					successorOffset += JE.WC(neighbours.RE).T - x;
					neighbours.G();
				}
				deviation += System.Math.Abs(predecessorOffset + successorOffset);
				nodes.G();
			}
			return deviation;
		}

		internal virtual void SweepDown()
		{
			for (int layerIndex = 1; layerIndex < layers.Length; layerIndex++)
			{
				bool merged;
				KSE[] layer = layers[layerIndex];
				CalculatePredecessorShifts(layer);
				// Each layer starts as single-node blocks, and merging repeats until a full pass
				// merges nothing, so chains of touching blocks collapse step by step.
				CreateBlocks(layer);
				do
				{
					merged = false;
					JU blockCursor = blocks.JE();
					while (blockCursor.O)
					{
						XLE.Block block = (XLE.Block) blockCursor.SE;
						if (MergeWithNext(block, layer))
						{
							merged = true;
						}
						blockCursor.G();
					}
				}
				while (merged);
				ShiftBlocks(layer);
			}
		}

		internal virtual void SweepUp()
		{
			for (int layerIndex = layers.Length - 2; layerIndex >= 0; layerIndex--)
			{
				bool merged;
				KSE[] layer = layers[layerIndex];
				CalculateSuccessorShifts(layer);
				CreateBlocks(layer);
				do
				{
					merged = false;
					JU blockCursor = blocks.JE();
					while (blockCursor.O)
					{
						XLE.Block block = (XLE.Block) blockCursor.SE;
						if (MergeWithNext(block, layer))
						{
							merged = true;
						}
						blockCursor.G();
					}
				}
				while (merged);
				ShiftBlocks(layer);
			}
		}

		/// <summary>
		/// Moves each block by its mean preferred shift, clamped by the gap to the outside
		/// neighbour minus ES. For example, gap 30, ES 10 and a preferred shift of -50 give a shift
		/// of -20. Blocks at a layer end move unclamped on that side.
		/// </summary>
		internal virtual void ShiftBlocks(KSE[] layer)
		{
			JU blockCursor = blocks.JE();
			while (blockCursor.O)
			{
				XLE.Block block = (XLE.Block) blockCursor.SE;
				double preferred = block.AverageShift();
				double shift = preferred;
				if (preferred < 0.0)
				{
					KSE first = (KSE) block.nodes.W;
					if (positionInLayer[first.U] > 0)
					{
						KSE left = layer[positionInLayer[first.U] - 1];
						shift = Math.Max(preferred, -(this.Gap(left, first) - ES));
					}
				}
				else
				{
					KSE last = (KSE) block.nodes.CE;
					if (positionInLayer[last.U] < layer.Length - 1)
					{
						KSE right = layer[positionInLayer[last.U] + 1];
						shift = Math.Min(preferred, this.Gap(last, right) - ES);
					}
				}
				block.Move(shift);
				blockCursor.G();
			}
		}

		internal virtual void CalculatePredecessorShifts(KSE[] layer)
		{
			for (int index = 0; index < layer.Length; index++)
			{
				KSE node = layer[index];
				// Nodes with FE of 0 get a zero shift, which also keeps the division below away
				// from zero.
				if (node.FE == 0)
				{
					preferredShift[node.U] = 0.0;
				}
				else
				{
					double x = JE.WC(node).T;
					double offset = 0.0;
					REE neighbours = node.UE();
					while (neighbours.O)
					{
						offset += JE.WC(neighbours.RE).T - x;
						neighbours.G();
					}
					// Mean offset: a node at x 100 with UE() neighbours at 70 and 110 gets (-30 +
					// 10) / 2 = -15.
					preferredShift[node.U] = offset / node.FE;
				}
			}
		}

		internal virtual void CalculateSuccessorShifts(KSE[] layer)
		{
			for (int index = 0; index < layer.Length; index++)
			{
				KSE node = layer[index];
				if (node.VE == 0)
				{
					preferredShift[node.U] = 0.0;
				}
				else
				{
					double x = JE.WC(node).T;
					double offset = 0.0;
					REE neighbours = node.YE();
					while (neighbours.O)
					{
						offset += JE.WC(neighbours.RE).T - x;
						neighbours.G();
					}
					preferredShift[node.U] = offset / node.VE;
				}
			}
		}

		internal virtual void CreateBlocks(KSE[] layer)
		{
			blocks = new MBE();
			for (int index = 0; index < layer.Length; index++)
			{
				KSE node = layer[index];
				XLE.Block block = new XLE.Block(this, node);
				blockOf[node.U] = block;
				blocks.I(block);
			}
		}

		/// <summary>
		/// Appends the next block's nodes and repoints blockOf, so later lookups of those nodes
		/// reach the merged block.
		/// </summary>
		internal virtual bool MergeWithNext(XLE.Block block, KSE[] layer)
		{
			bool merged = false;
			KSE last = (KSE) block.nodes.CE;
			if (positionInLayer[last.U] < layer.Length - 1)
			{
				KSE next = layer[positionInLayer[last.U] + 1];
				XLE.Block nextBlock = blockOf[next.U];
				// Two blocks merge only when they already sit no further apart than ES and the left one
				// wants to move right at least as much as the right one, since moving them apart
				// would overlap them.
				if (this.Gap(last, next) <= ES && block.AverageShift() >= nextBlock.AverageShift())
				{
					merged = true;
					JU nodeCursor = nextBlock.nodes.JE();
					while (nodeCursor.O)
					{
						KSE node = (KSE) nodeCursor.SE;
						block.nodes.I(node);
						blockOf[node.U] = block;
						nodeCursor.G();
					}
					blocks.Remove(nextBlock);
				}
			}
			return merged;
		}

		/// <summary>
		/// Positive when the nodes are apart, zero when they touch, negative when they overlap.
		/// </summary>
		internal virtual double Gap(KSE left, KSE right)
		{
			double leftEnd = JE.EN(left).T + JE.NN(left).HE;
			double rightStart = JE.EN(right).T;
			return rightStart - leftEnd;
		}

		/// <summary>
		/// Runs exactly shiftIterations rounds of ShiftNodes; the deviation is recomputed each
		/// round but never ends the loop early.
		/// </summary>
		internal virtual void RefineCoordinates()
		{
			InitSteps();
			double previous = System.Double.MaxValue;
			double current = CalculateDeviation();
			if (current >= previous)
			{
				previous = current + 1.0;
			}
			int iteration;
			for (iteration = 0; iteration < shiftIterations; iteration++)
			{
				ShiftNodes();
				current = CalculateDeviation();
			}
		}

		internal virtual void InitSteps()
		{
			averageStep = 50;
			minStep = 10;
			stepFactor = 0.5;
			for (int index = JE.BS - 1; index >= 0; index--)
			{
				stepSizes[index] = averageStep;
				lastShift[index] = 0.0;
			}
		}

		/// <summary>
		/// Moves nodes one at a time within a layer, so a node's clamp sees its left neighbour's
		/// already updated position.
		/// </summary>
		internal virtual void ShiftNodes()
		{
			for (int layerIndex = 0; layerIndex < layers.Length; layerIndex++)
			{
				KSE[] layer = layers[layerIndex];
				for (int index = 0; index < layer.Length; index++)
				{
					KSE node = layer[index];
					double preferred = NeighbourShift(node);
					double shift = preferred;
					int oldStep = stepSizes[node.U];
					if (preferred < 0.0)
					{
						if (positionInLayer[node.U] > 0)
						{
							KSE left = layer[positionInLayer[node.U] - 1];
							shift = System.Math.Max(preferred, -(this.Gap(left, node) - ES));
						}
					}
					else if (positionInLayer[node.U] < layer.Length - 1)
					{
						KSE right = layer[positionInLayer[node.U] + 1];
						shift = System.Math.Min(preferred, this.Gap(node, right) - ES);
					}
					int step;
					// The step shrinks when the node stays put or reverses direction and grows
					// otherwise. With stepFactor 0.5, a step of 50 becomes MAC.S(25) or MAC.S(75),
					// which is then held within 0..100.
					if (shift == 0.0 || shift * lastShift[node.U] < 0.0)
					{
						step = MAC.S((1.0 - stepFactor) * oldStep);
					}
					else
					{
						step = MAC.S((1.0 + stepFactor) * oldStep);
					}
					if (step < 0)
					{
						step = 0;
					}
					else if (step > 100)
					{
						step = 100;
					}
					averageStep += (step - oldStep) / JE.BS;
					JE.RN(node, JE.EN(node).M(shift, 0.0));
					lastShift[node.U] = shift;
					stepSizes[node.U] = step;
				}
			}
		}

		/// <summary>
		/// Returns 0 when KE is 0 or less; otherwise returns the mean x offset of the HE()
		/// neighbours.
		/// </summary>
		internal virtual double NeighbourShift(KSE node)
		{
			double offset = 0.0;
			double x = JE.WC(node).T;
			if (node.KE > 0)
			{
				REE neighbours = node.HE();
				while (neighbours.O)
				{
					offset += JE.WC(neighbours.RE).T - x;
					neighbours.G();
				}
				offset /= node.KE;
			}
			return offset;
		}
		
		/// <summary>
		/// A run of nodes in one layer that moves as a unit; it always starts with one node, so
		/// AverageShift never divides by zero.
		/// </summary>
		internal class Block
		{
			internal MBE nodes;
			private readonly XLE owner;
			internal Block(XLE owner, KSE node)
			{
				this.owner = owner;
				this.nodes = new MBE();
				this.nodes.I(node);
			}

			internal virtual double AverageShift()
			{
				double sum = 0.0;
				JU nodeCursor = this.nodes.JE();
				while (nodeCursor.O)
				{
					sum += this.owner.preferredShift[((KSE) nodeCursor.SE).U];
					nodeCursor.G();
				}
				sum /= this.nodes.Count;
				return sum;
			}

			internal virtual void Move(double shift)
			{
				JU nodeCursor = this.nodes.JE();
				while (nodeCursor.O)
				{
					KSE node = (KSE) nodeCursor.SE;
					this.owner.JE.RN(node, this.owner.JE.EN(node).M(shift, 0.0));
					nodeCursor.G();
				}
			}
		}
	}
}
