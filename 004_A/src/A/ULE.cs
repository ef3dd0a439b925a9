/*
 * Computes horizontal node coordinates for a layered graph through four alignment-and-compaction
 * passes and merges their results. Each pass resets the per-node arrays (NJ), joins nodes into
 * vertical blocks along median in-edges (PJ), compacts blocks (LJ) and mirrors the layers (SJ).
 * The second and fourth results are negated by EJ, and CJ reverses the edges between the second
 * and third pass. Edges marked once by OVE are skipped by every pass, and TJ writes each node's
 * final x, keeping its other coordinate.
 */
namespace A
{
	public class ULE:XCE
	{
		private int[] layerIndex;
		private int[] predecessor;
		private int[] successor;
		private bool[] markedEdges;
		/// <summary>
		/// Blocks are cycles: align links each member to the one aligned below it and the bottom
		/// member back to its root, while root gives every member its block's root.
		/// </summary>
		private int[] root;
		private int[] align;
		private double[][] coordinates;
		private double[] shift;
		/// <summary>
		/// sink names the class a block is compacted in, and shift holds that class's offset;
		/// double.MaxValue means none yet.
		/// </summary>
		private int[] sink;
		private bool[] shiftVisited;
		/// <summary>
		/// Horizontal port offsets at the two ends of an aligned edge, used to keep that edge
		/// vertical.
		/// </summary>
		private double[] targetPortX;
		private double[] sourcePortX;
		private double[] nodeWidth;
		/// <summary>
		/// Extra space required between a node and its right neighbour, taken from SZ.
		/// </summary>
		private double[] gapToSuccessor;
		public ULE()
		{
		}
		protected override void LI(VSE[] S, OBE P)
		{
			var graph = JE;
			AI(graph, S);
			UZ(graph, S);
			// Conflicts are marked only once, so all four passes ignore the same edges.
			OVE(S, TJC.P(markedEdges), PS, layerIndex);
			NJ(graph, coordinates[0]);
			PJ(graph, S);
			LJ(graph, coordinates[0], S);
			SJ(S);
			NJ(graph, coordinates[1]);
			PJ(graph, S);
			LJ(graph, coordinates[1], S);
			SJ(S);
			// The second pass ran on the mirrored layers, so its coordinates are negated back.
			EJ(coordinates[1]);
			CJ(S);
			NJ(graph, coordinates[2]);
			PJ(graph, S);
			LJ(graph, coordinates[2], S);
			SJ(S);
			NJ(graph, coordinates[3]);
			PJ(graph, S);
			LJ(graph, coordinates[3], S);
			SJ(S);
			EJ(coordinates[3]);
			CJ(S);
			TJ(graph);
		}

		internal virtual void EJ(double[] S)
		{
			int index = 0;
			while (true)
			{
				if (index >= S.Length)
				{
					break ;
				}
				S[index] =  - S[index];
				index++;
			}
		}

		/// <summary>
		/// Mirrors the layers: each is reordered with WE, then layerIndex, predecessor, successor
		/// and gaps are rebuilt for the new order.
		/// </summary>
		internal virtual void SJ(VSE[] S)
		{
			for (int layer = 0; layer < S.Length; layer++)
			{
				VSE nodesInLayer = S[layer];
				nodesInLayer.WE();
			}
			for (int layer = 0; layer < S.Length; layer++)
			{
				int position = 0;
				KSE previous = null;
				for (REE cursor = S[layer].OS(); cursor.O; cursor.G())
				{
					KSE node = cursor.RE;
					int id = node.U;
					layerIndex[id] = position++;
					predecessor[id] = previous != null ? previous.U : -1;
					successor[id] = -1;
					if (previous != null)
					{
						successor[previous.U] = id;
						// The gap moves one node left, and the order matters. For A,B,C with gaps
						// g1 (A–B) and g2 (B–C), the new order C,B,A first sets gap[C]=gap[B]=g2,
						// then gap[B]=gap[A]=g1.
						gapToSuccessor[previous.U] = gapToSuccessor[id];
					}
					previous = node;
					int count = node.FE;
					// FE-1 HE calls move the front in-edges relative to the original last one, QE,
					// so the edge order follows the mirrored layer.
					if (count > 1)
					{
						ABE lastIn = node.QE;
						ABE inEdge = node.IE;
						while (count > 1)
						{
							ABE moved = inEdge;
							inEdge = inEdge.CE;
							JE.HE(moved, moved.SE, lastIn, EEE.S, EEE.P);
							count--;
						}
					}
					count = node.VE;
					if (count > 1)
					{
						ABE lastOut = node.ZE;
						ABE outEdge = node.AE;
						while (count > 1)
						{
							ABE moved = outEdge;
							outEdge = outEdge.SE;
							JE.HE(moved, lastOut, moved.CE, EEE.P, EEE.S);
							count--;
						}
					}
				}
			}
			// Negating the first component of each stored end point mirrors port offsets with the
			// nodes.
			for (YBE edges = JE.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				RY sourcePoint = JE.DN(edge);
				JE.HN(edge, new RY( - sourcePoint.T, sourcePoint.R));
				RY targetPoint = JE.JN(edge);
				JE.UN(edge, new RY( - targetPoint.T, targetPoint.R));
			}
		}

		/// <summary>
		/// Calls UE on every edge, swaps its stored end points, reorders the layer array through an
		/// MBE and re-sorts edges by layerIndex.
		/// </summary>
		internal virtual void CJ(VSE[] S)
		{
			for (YBE edges = JE.ZS(); edges.O; edges.G())
			{
				ABE edge = edges.PE;
				JE.UE(edge);
				RY sourcePoint = JE.DN(edge);
				RY targetPoint = JE.JN(edge);
				JE.UN(edge, sourcePoint);
				JE.HN(edge, targetPoint);
			}
			MBE layers = new MBE((object[])S);
			for (int index = 0; index < S.Length; index++)
			{
				S[index] = (VSE)layers.NE();
			}
			System.Collections.IComparer inEdgeComparer = new WFS(layerIndex, 6);
			System.Collections.IComparer outEdgeComparer = new WFS(layerIndex, 5);
			JE.DS(inEdgeComparer, outEdgeComparer);
		}

		protected virtual void UZ(zaldaNia.jalsaTro.Algorithms.Graph S, VSE[] P)
		{
			int nodeCount = S.BS;
			int edgeCount = S.SS;
			layerIndex = new int[nodeCount];
			predecessor = new int[nodeCount];
			successor = new int[nodeCount];
			root = new int[nodeCount];
			align = new int[nodeCount];
			sink = new int[nodeCount];
			nodeWidth = new double[nodeCount];
			gapToSuccessor = new double[nodeCount];
			// coordinates holds one row of nodeCount x values per pass.
			coordinates = (double[][])(object)MAC.S(typeof(double), 4, nodeCount);
			shift = new double[nodeCount];
			targetPortX = new double[nodeCount];
			sourcePortX = new double[nodeCount];
			shiftVisited = new bool[nodeCount];
			markedEdges = new bool[edgeCount];
			for (int layer = 0; layer < P.Length; layer++)
			{
				int position = 0;
				KSE previous = null;
				for (REE cursor = P[layer].OS(); cursor.O; cursor.G())
				{
					KSE node = cursor.RE;
					int id = node.U;
					layerIndex[id] = position++;
					predecessor[id] = previous != null ? previous.U : -1;
					successor[id] = -1;
					if (previous != null)
					{
						successor[previous.U] = id;
						gapToSuccessor[previous.U] = SZ(previous);
					}
					nodeWidth[id] = JE.SN(node);
					previous = node;
				}
			}
			// Edges are sorted by the layerIndex of their other end, so walking IE then CE in PJ
			// visits in-neighbours left to right.
			System.Collections.IComparer inEdgeComparer = new ETE.BTE(layerIndex, true);
			System.Collections.IComparer outEdgeComparer = new ETE.BTE(layerIndex, false);
			S.DS(inEdgeComparer, outEdgeComparer);
		}

		/// <summary>
		/// Every node becomes a one-node block and its own class, and P[id] = MaxValue marks it as
		/// unplaced for LJ.
		/// </summary>
		protected virtual void NJ(zaldaNia.jalsaTro.Algorithms.Graph S, double[] P)
		{
			REE nodes = S.IS();
			while (nodes.O)
			{
				KSE node = nodes.RE;
				int id = node.U;
				root[id] = id;
				align[id] = id;
				P[id] = double.MaxValue;
				sink[id] = id;
				shift[id] = double.MaxValue;
				shiftVisited[id] = false;
				sourcePortX[id] = targetPortX[id] = 0d;
				nodes.G();
			}
		}

		/// <summary>
		/// Marks into P the in-edges that cross an inner segment, meaning a single in-edge whose
		/// two ends both have non-null L.Q. Within layers 2 to count-2, reaching an inner segment
		/// or the last node sets rightBound. For each node scanned since the last bound, any edge
		/// whose upper position lies outside [leftBound, rightBound] is marked. For example, a
		/// segment reaching upper position 2 marks edges to positions above 2, then leftBound
		/// becomes 2.
		/// </summary>
		public static void OVE(VSE[] S, XBE P, IEE L, int[] T)
		{
			int layerCount = S.Length;
			for (int layer = 2; layer < layerCount - 1; layer++)
			{
				int leftBound = -1;
				int scanned = 0;
				int position = 0;
				REE scanCursor = S[layer].OS();
				for (REE cursor = S[layer].OS(); cursor.O; cursor.G())
				{
					KSE node = cursor.RE;
					KSE upperNeighbor = null;
					bool innerSegment = false;
					if (node.FE == 1)
					{
						upperNeighbor = node.IE.O;
						if (L.Q(upperNeighbor) != null && L.Q(node) != null)
						{
							innerSegment = true;
						}
					}
					if (position == S[layer].Count - 1 || innerSegment)
					{
						int rightBound = innerSegment ? T[upperNeighbor.U] : S[layer - 1].Count;
						while (scanned <= position)
						{
							KSE scannedNode = scanCursor.RE;
							for (YBE inEdges = scannedNode.DE(); inEdges.O; inEdges.G())
							{
								ABE edge = inEdges.PE;
								int upperPosition = T[edge.O.U];
								if (upperPosition < leftBound || upperPosition > rightBound)
								{
									P.U(inEdges.PE, true);
								}
							}
							scanCursor.G();
							scanned++;
						}
						leftBound = rightBound;
					}
					position++;
				}
			}
		}

		/// <summary>
		/// Aligns each node with a median in-neighbour. For degree 4 it tries the 2nd and 3rd
		/// in-edge, and for degree 3 only the 2nd. The alignment needs the node still unaligned,
		/// the edge unmarked and the upper position above lastAligned, so blocks never cross.
		/// </summary>
		public virtual void PJ(FZE S, VSE[] P)
		{
			for (int layer = 1; layer < P.Length; layer++)
			{
				int lastAligned = -1;
				for (QEE cell = P[layer].LE; cell != null; cell = cell.T())
				{
					KSE node = (KSE)cell.K;
					int id = node.U;
					int degree = node.FE;
					if (degree == 0)
					{
						continue;
					}
					int lowerMedian = MAC.S(System.Math.Floor((degree + 1d) / 2d));
					int upperMedian = MAC.S(System.Math.Ceiling((degree + 1d) / 2d));
					int index = 1;
					ABE edge = node.IE;
					while (index < lowerMedian)
					{
						index++;
						edge = edge.CE;
					}
					bool aligned = false;
					while (index <= upperMedian && !aligned)
					{
						NQE ports = JE.JC(edge);
						KSE upper = edge.O;
						int upperId = upper.U;
						if (align[id] == node.U && !markedEdges[edge.U] && lastAligned < layerIndex[upperId])
						{
							lastAligned = layerIndex[upperId];
							align[upperId] = node.U;
							root[id] = root[upperId];
							// align[id] points back to the root, closing the block's cycle.
							align[id] = root[id];
							aligned = true;
							sourcePortX[upperId] = ports.I.T;
							targetPortX[id] = ports.Z.T;
						}
						edge = edge.CE;
						index++;
					}
				}
			}
		}

		/// <summary>
		/// Roots are placed bottom layer first, then each class is shifted from its first-layer
		/// sink, and finally every node adds its class shift if one was computed.
		/// </summary>
		protected virtual void LJ(FZE S, double[] P, VSE[] L)
		{
			for (int layer = L.Length - 1; layer >= 0; layer--)
			{
				VSE nodesInLayer = L[layer];
				for (QEE cell = nodesInLayer.LE; cell != null; cell = cell.T())
				{
					int id = ((KSE)cell.K).U;
					if (root[id] == id && P[id] == double.MaxValue)
					{
						PlaceBlock(id, P);
					}
				}
			}
			for (int layer = 0; layer < L.Length; layer++)
			{
				REE cursor = L[layer].OS();
				if (!cursor.O)
				{
					continue;
				}
				KSE first = L[layer].OS().RE;
				int id = first.U;
				if (sink[root[id]] == id && !shiftVisited[id])
				{
					shiftVisited[id] = true;
					ComputeShifts(id, P);
				}
			}
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				int id = node.U;
				double classShift = shift[sink[root[id]]];
				if (classShift < double.MaxValue)
				{
					P[id] += classShift;
				}
			}
		}

		/// <summary>
		/// Runs the recursive block placement with an explicit stack of frames. Each frame's state
		/// records where it resumes after a neighbour's block is placed.
		/// </summary>
		private void PlaceBlock(int rootIndex, double[] positions)
		{
			DBE stack = new IES(50);
			stack.M(new PlaceBlockFrame(rootIndex));
			while (!stack.G)
			{
				PlaceBlockFrame frame = (PlaceBlockFrame)stack.NS(stack.Count - 1);
				switch (frame.State)
				{
					case 0:
						// Setting the root's position to 0 keeps it from being pushed again while
						// its frame is still in progress.
						positions[frame.Root] = 0d;
						frame.Offset = 0d;
						frame.First = true;
						frame.Current = frame.Root;
						frame.State = 1;
						break;
					case 1:
						if (frame.Current != frame.Root)
						{
							// Offset is the member's shift relative to the root. A root source
							// port at +5 and a member target port at -3 give 5-(-3)=8.
							frame.Offset -= targetPortX[frame.Current];
						}
						if (layerIndex[frame.Current] <= 0)
						{
							frame.State = 4;
						}
						else
						{
							frame.State = 2;
						}
						break;
					case 2:
						frame.Predecessor = predecessor[frame.Current];
						frame.PredecessorRoot = root[frame.Predecessor];
						frame.State = 3;
						// The frame stays below the pushed one and resumes in state 3 once the
						// neighbour block is placed.
						if (positions[frame.PredecessorRoot] == double.MaxValue)
						{
							stack.M(new PlaceBlockFrame(frame.PredecessorRoot));
						}
						break;
					case 3:
					{
						int blockRoot = frame.Root;
						int neighbor = frame.Predecessor;
						int neighborRoot = frame.PredecessorRoot;
						// A block with no sink joins the left neighbour's class, and only a
						// neighbour in the same class constrains the position. The root goes at
						// least neighbour position plus half both widths plus the gap, minus this
						// member's offset, taking the largest over all members.
						if (sink[blockRoot] == blockRoot)
						{
							sink[blockRoot] = sink[neighborRoot];
						}
						if (sink[blockRoot] == sink[neighborRoot])
						{
							double position = positions[neighbor] + 0.5 * (nodeWidth[neighbor] + nodeWidth[frame.Current]) + gapToSuccessor[neighbor] - frame.Offset;
							if (frame.First)
							{
								positions[blockRoot] = position;
								frame.First = false;
							}
							else
							{
								positions[blockRoot] = System.Math.Max(positions[blockRoot], position);
							}
						}
						frame.State = 4;
						break;
					}
					case 4:
						frame.Offset += sourcePortX[frame.Current];
						frame.Current = align[frame.Current];
						if (frame.Current == frame.Root)
						{
							frame.State = 5;
						}
						else
						{
							frame.State = 1;
						}
						break;
					case 5:
					{
						int blockRoot = frame.Root;
						double offset = 0d;
						int member = blockRoot;
						// All members are positioned from the root plus their accumulated port
						// offsets.
						do
						{
							if (member != blockRoot)
							{
								offset -= targetPortX[member];
							}
							positions[member] = positions[blockRoot] + offset;
							offset += sourcePortX[member];
							member = align[member];
						}
						while (member != blockRoot);
						frame.State = -1;
						stack.CS(stack.Count - 1);
						break;
					}
					default:
						stack.CS(stack.Count - 1);
						break;
				}
			}
		}

		/// <summary>
		/// Walks blocks depth-first within one class, following same-class right neighbours.
		/// </summary>
		private void ComputeShifts(int rootIndex, double[] positions)
		{
			IES stack = new IES();
			stack.M(new ShiftFrame(rootIndex));
			while (stack.Count > 0)
			{
				ShiftFrame frame = (ShiftFrame)stack.NS(stack.Count - 1);
				int node = frame.Current;
				int blockRoot = frame.Root;
				frame.Current = align[node];
				// The frame is popped when the cycle wraps, but the member just read is still
				// handled.
				if (frame.Current == blockRoot)
				{
					stack.CS(stack.Count - 1);
				}
				int next = successor[node];
				if (next < 0)
				{
					continue;
				}
				int nextSink = sink[root[next]];
				if (nextSink == sink[blockRoot])
				{
					int nextRoot = root[next];
					if (!shiftVisited[nextRoot])
					{
						shiftVisited[nextRoot] = true;
						ShiftFrame nextFrame = new ShiftFrame(nextRoot);
						stack.M(nextFrame);
					}
				}
				else
				{
					// The slack to a right neighbour in another class is its position minus this
					// node's position, minus the gap and half widths. For positions 0 and 30,
					// widths 10 and 10 and gap 5, the slack is 15, and the class keeps its
					// smallest slack.
					double distance = positions[next] - positions[node] - gapToSuccessor[node] - 0.5 * (nodeWidth[node] + nodeWidth[next]);
					if (shift[nextSink] != double.MaxValue)
					{
						distance += shift[nextSink];
					}
					shift[sink[blockRoot]] = System.Math.Min(shift[sink[blockRoot]], distance);
				}
			}
		}

		/// <summary>
		/// Centres each pass on its mean over all nodes, divided by S.XE. After JVC.S, the node's x
		/// is the average of entries 1 and 2, and center.R is kept.
		/// </summary>
		protected virtual void TJ(FZE S)
		{
			double[] values = new double[4];
			double[] means = new double[4];
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				int id = node.U;
				means[0] += coordinates[0][id];
				means[1] += coordinates[1][id];
				means[2] += coordinates[2][id];
				means[3] += coordinates[3][id];
			}
			means[0] /= S.XE;
			means[1] /= S.XE;
			means[2] /= S.XE;
			means[3] /= S.XE;
			for (REE nodes = S.IS(); nodes.O; nodes.G())
			{
				KSE node = nodes.RE;
				int id = node.U;
				RY center = S.WC(node);
				values[0] = coordinates[0][id]-means[0];
				values[1] = coordinates[1][id]-means[1];
				values[2] = coordinates[2][id]-means[2];
				values[3] = coordinates[3][id]-means[3];
				JVC.S(values);
				double x = (values[1]+values[2])/2d;
				S.LN(node,new RY(x,center.R));
			}
		}

		/// <summary>
		/// Releases every per-layout array after the base cleanup.
		/// </summary>
		protected override void CZ()
		{
			base.CZ();
			layerIndex = null;
			predecessor = null;
			nodeWidth = null;
			gapToSuccessor = null;
			successor = null;
			markedEdges = null;
			root = null;
			align = null;
			coordinates = null;
			shift = null;
			sink = null;
			shiftVisited = null;
			sourcePortX = null;
			targetPortX = null;
		}

		/// <summary>
		/// A frame for one PlaceBlock call, where a State of -1 marks it finished.
		/// </summary>
		private sealed class PlaceBlockFrame
		{
			internal readonly int Root;
			internal sbyte State;
			internal int Current;
			internal double Offset;
			internal bool First;
			internal int Predecessor;
			internal int PredecessorRoot;
			internal PlaceBlockFrame(int S)
			{
				this.Root = S;
			}
		}

		private class ShiftFrame
		{
			internal readonly int Root;
			internal int Current;
			internal ShiftFrame(int S)
			{
				this.Root = S;
				Current = S;
			}
		}
	}
}
