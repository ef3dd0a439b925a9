/*
 * Orders the nodes inside each layer of a layered graph so that fewer edges cross. DS first adds a
 * temporary dummy node for each same-layer edge and builds per-layer node lists with positions. It
 * then runs repeated sweeps: each layer is re-sorted by barycenter or median keys taken from the
 * neighbouring layer, and adjacent nodes may then be swapped, keeping the arrangement with the
 * fewest counted crossings. Per-edge side and rank arrays, built once per call, steer both the
 * sort keys and the crossing counts. Group depths (PS/LS) or a constraint handler confine the keys
 * to bands. All working state sits in shared fields that DS fills at its start and clears in its
 * finally block.
 */
using System;
using System.Collections;
using zaldaNia.jalsaTro.Algorithms;
namespace A
{
	public class QRE : MTE
	{
		/// <summary>
		/// Round count used instead of iterations when OS was never set and YS is below
		/// FullIterationsTimeLimit. With the default limit of 10000 that test fails, so the default
		/// 50 rounds run.
		/// </summary>
		private const int ReducedIterations = 14;
		private const int FullIterationsTimeLimit = 10000;
		internal const sbyte gx = -1;
		internal const sbyte gy = 0;
		internal const sbyte R = 1;
		/// <summary>
		/// Side value for an edge end that has no side. Comparisons skip ends holding it, and
		/// PropagateSide fills only ends that still hold it.
		/// </summary>
		internal const sbyte K = -2;
		/// <summary>
		/// Start-layer modes read by Sweep and SweepFrom. StartRandom makes Sweep pick its first
		/// mode at random.
		/// </summary>
		private const int StartLowerHalf = 0;
		private const int StartUpperHalf = 1;
		private const int MaxRounds = 20;
		private const int StartWidestLayer = 2;
		private const int StartAlternating = 3;
		private const int StartRandom = 4;
		/// <summary>
		/// XS and BC compute keys only for modes 0 and 1. Under any other mode a node's key keeps
		/// its earlier value and only gains the small position term.
		/// </summary>
		private const int BarycenterWeighting = 0;
		private const int MedianWeighting = 1;
		private const int NoWeighting = 2;
		private const sbyte AllFlags = 3;
		/// <summary>
		/// Bits returned by the transpose methods. Bit 1 is set when a swapped node has outgoing
		/// edges, bit 2 when one has incoming edges, and bit 4 when a swap strictly lowered the
		/// pair's crossings.
		/// </summary>
		private const sbyte SolutionChangedFlag = 1;
		private const sbyte GroupChangedFlag = 2;
		private const sbyte ProgressFlag = 4;
		/// <summary>
		/// Set by the OS setter. Once true, ReducedIterations is never substituted for iterations.
		/// </summary>
		private bool iterationsSet;
		private bool transposeInGroups;
		private IComparer positionComparer;
		private sbyte weightingMode;
		/// <summary>
		/// Per-node sort keys indexed by node U. They are read by positionComparer and by the edge
		/// comparers that RandomizeEdgeOrder builds.
		/// </summary>
		private float[] sortKeys;
		/// <summary>
		/// Scratch space for ComputeMedian, sized to the largest node degree plus two.
		/// </summary>
		private float[] valueBuffer;
		/// <summary>
		/// Scratch array that SortLayer and ApplyPositions use to rebuild a layer's cell order.
		/// </summary>
		private KSE[] nodeBuffer;
		/// <summary>
		/// Per-node band (offset, width) given by the constraint handler. XS, BC and DS map keys
		/// into this band.
		/// </summary>
		private int[] groupRanges;
		private int[] groupOffsets;
		/// <summary>
		/// One cell per edge index. During crossing counting a cell's K holds the edge while it is
		/// open, and null otherwise.
		/// </summary>
		private QEE[] edgeCells;
		/// <summary>
		/// Lists of edges still open while two layers are scanned together. They are cleared at the
		/// start of each layer pair.
		/// </summary>
		private MBE openedByLower;
		private MBE openedByUpper;
		private MBE sameLayerUpper;
		private MBE sameLayerLower;
		/// <summary>
		/// Side and rank per edge index. The first arrays describe the edge's source end and the
		/// second arrays its target end, as SortBySideClassification reads them.
		/// </summary>
		private sbyte[] firstSides;
		private sbyte[] secondSides;
		private int[] firstRanks;
		private int[] secondRanks;
		private IComparer aboveDataComparer;
		private IComparer belowDataComparer;
		private IComparer belowComparer;
		private IComparer aboveComparer;
		private IComparer graphAboveComparer;
		private IComparer graphBelowComparer;
		private FZE layoutGraph;
		/// <summary>
		/// One node list per layer. A node's position must match its index in its list whenever the
		/// pair counters or ApplyPositions run.
		/// </summary>
		private MBE[] layerLists;
		/// <summary>
		/// Layer index per node. A dummy in layer L stores -(L+1), so a dummy in layer 0 holds -1;
		/// every negative value marks a dummy.
		/// </summary>
		private int[] layerIndices;
		private int[] positionsInLayer;
		/// <summary>
		/// Group depth per node, -1 for none. PS is set by GS; LS holds the greatest depth for
		/// every layer, and TS sorts by PS.
		/// </summary>
		internal int[] PS;
		internal int[] LS;
		internal IComparer TS;
		private SRS constraintHandler;
		private VKE groupingSupport;
		private HVE[] nodeInfos;
		private QX abortHandler;
		private int widestLayer;
		private int reserved;
		/// <summary>
		/// Per-node counts of edges opened so far, indexed by side plus two (K maps to 0, side 1
		/// maps to 3). CountCrossingsBelow and CountCrossingsAbove use them to subtract pairs that
		/// share a side.
		/// </summary>
		internal readonly int[] MS;
		private int iterations = 50;
		private bool transpositionEnabled = true;
		private long timeLimit = 10000L;
		/// <summary>
		/// -1 makes Sweep pick mode 0 or 1 at random. DS copies preferredMode into it before most
		/// sweeps.
		/// </summary>
		private int startMode = -1;
		private int preferredMode = -1;

		public QRE()
		{
			MS = new int[4];
		}

		/// <summary>
		/// Turns the adjacent-swap transposition on or off, both inside sweeps and after the last
		/// round.
		/// </summary>
		public virtual bool JS
		{
			get
			{
				return transpositionEnabled;
			}
			set
			{
				transpositionEnabled = value;
			}
		}

		/// <summary>
		/// When the grouping support is active, sweeps transpose only if this is true.
		/// </summary>
		public virtual bool HS
		{
			get
			{
				return transposeInGroups;
			}
			set
			{
				transposeInGroups = value;
			}
		}

		/// <summary>
		/// The setter throws ArgumentException for any value other than 0 or BPE.P. The getter
		/// returns the stored byte cast back.
		/// </summary>
		public virtual BPE US
		{
			get
			{
				return (BPE) weightingMode;
			}
			set
			{
				if ((sbyte) value != 0 && value != BPE.P)
				{
					throw new System.ArgumentException();
				}
				weightingMode = (sbyte) value;
			}
		}

		/// <summary>
		/// Time budget, compared against the difference between MAC.T() readings. Together with OS
		/// it also decides whether the reduced round count applies.
		/// </summary>
		public virtual long YS
		{
			get
			{
				return timeLimit;
			}
			set
			{
				timeLimit = value;
			}
		}

		/// <summary>
		/// Setting this also sets iterationsSet, so the chosen value is used even under a small
		/// time limit.
		/// </summary>
		public virtual int OS
		{
			get
			{
				return iterations;
			}
			set
			{
				iterations = value;
				iterationsSet = true;
			}
		}

		/// <summary>
		/// Allocates four per-edge arrays sized graph.SS. ZTS.S then fills them and returns the
		/// object that later supplies the edge comparers.
		/// </summary>
		private ZTS PrepareSides(FZE graph, WVE layering, GVE layoutData, int[] positions, int[] indices)
		{
			firstSides = new sbyte[graph.SS];
			firstRanks = new int[graph.SS];
			secondSides = new sbyte[graph.SS];
			secondRanks = new int[graph.SS];
			return ZTS.S(graph, layering, layoutData, indices, positions, firstSides, firstRanks, secondSides, secondRanks, (sbyte) 1, (sbyte) 0);
		}

		/// <summary>
		/// After ZTS.S, each edge passes its side to the sibling edge at a dummy target, once in
		/// each direction (first to second, then second to first).
		/// </summary>
		private ZTS CreateSides(FZE graph, WVE layering, GVE layoutData, int[] positions, int[] indices)
		{
			ZTS ret = PrepareSides(graph, layering, layoutData, positions, indices);
			for (YBE it = graph.ZS(); it.O; it.G())
			{
				ABE e = it.PE;
				PropagateSide(e, firstSides, secondSides, indices);
				PropagateSide(e, secondSides, firstSides, indices);
			}
			return ret;
		}

		/// <summary>
		/// Acts only when the edge's side is -1 or 1 and its target is a dummy. The sibling is the
		/// dummy's other incoming edge (next, else previous). If the sibling's opposite side is
		/// still K, mirrored values are written. Example for side 1: this edge's opposite end gets
		/// -1, the sibling's opposite end gets 1, and the sibling's own end gets -1.
		/// </summary>
		private static void PropagateSide(ABE edge, sbyte[] sides, sbyte[] otherSides, int[] indices)
		{
			int i1 = edge.U;
			if (System.Math.Abs(sides[i1]) == 1 && indices[edge.G.U] < 0)
			{
				ABE e = edge.CE == null ? edge.PE : edge.CE;
				int i2 = e.U;
				if (otherSides[i2] == K)
				{
					otherSides[i1] = (sbyte) -sides[i1];
					otherSides[i2] = sides[i1];
					sides[i2] = (sbyte) -sides[i1];
				}
			}
		}

		/// <summary>
		/// Gives each node a random key and sorts every edge list by the keys of its source and
		/// target nodes. WS then starts its traversal from a shuffled adjacency.
		/// </summary>
		private void RandomizeEdgeOrder(Graph graph, JJC random)
		{
			for (REE rn = graph.IS(); rn.O; rn.G())
			{
				sortKeys[rn.RE.U] = random.L();
			}
			graph.DS(new SourcePositionComparer(this), new TargetPositionComparer(this));
		}

		/// <summary>
		/// Edges are sorted by the data comparers first, because the per-pair count depends on the
		/// order of each node's edges. Returns the total over all adjacent layer pairs.
		/// </summary>
		private int CountCrossings()
		{
			SortGraphEdges(layoutGraph, graphAboveComparer, graphBelowComparer);
			int ret = 0;
			for (int i = layerLists.Length - 1; i > 0; i--)
			{
				ret += CountCrossings(layerLists[i - 1], layerLists[i]);
			}
			return ret;
		}

		/// <summary>
		/// Scans both layers left to right together, one node from each per step. An edge is opened
		/// when its first endpoint is reached and closed at its second, so crossings are counted
		/// through the lists of edges still open. When one layer runs out, the rest of the other
		/// layer is processed alone.
		/// </summary>
		private int CountCrossings(MBE upper, MBE lower)
		{
			QEE eS = upper.LE;
			QEE eP = lower.LE;
			openedByLower.Clear();
			openedByUpper.Clear();
			sameLayerUpper.Clear();
			sameLayerLower.Clear();
			int ret = 0;
			while (eS != null && eP != null)
			{
				ret += CountCrossingsBelow((KSE) eS.K, openedByLower, sameLayerUpper, openedByUpper);
				ret += CountCrossingsAbove((KSE) eP.K, openedByUpper, sameLayerLower, openedByLower);
				eS = eS.T();
				eP = eP.T();
			}
			while (eS != null)
			{
				ret += CountCrossingsBelow((KSE) eS.K, openedByLower, sameLayerUpper, openedByUpper);
				eS = eS.T();
			}
			while (eP != null)
			{
				ret += CountCrossingsAbove((KSE) eP.K, openedByUpper, sameLayerLower, openedByLower);
				eP = eP.T();
			}
			return ret;
		}

		/// <summary>
		/// Processes an upper-layer node's outgoing edges. Edges already opened by the lower layer
		/// are closed here and counted against edges opened after them. Edges not yet seen are
		/// opened. A dummy target means a same-layer edge, which goes into sameLayer.
		/// </summary>
		private int CountCrossingsBelow(KSE node, MBE incoming, MBE sameLayer, MBE outgoing)
		{
			int i1 = positionsInLayer[node.U];
			// Resets the per-side counters for this node before its edges are counted.
			int ret = MS[0] = MS[1] = MS[2] = MS[3] = 0;
			for (ABE e = node.AE; e != null; e = e.SE)
			{
				int i2 = e.U;
				QEE qe = edgeCells[i2];
				if (qe.K != null)
				{
					if (layerIndices[e.G.U] >= 0)
					{
						incoming.ME(qe);
						qe.K = null;
						// A ranked edge counts every earlier open edge, plus everything just
						// opened here and every open same-layer edge.
						if (firstRanks[i2] > 0)
						{
							for (QEE em = qe.R(); em != null; em = em.R())
							{
								ret++;
							}
							ret += outgoing.Count;
							ret += sameLayer.Count;
						}
						else
						{
							// An unranked edge skips earlier edges that end left of this node or
							// that have a side at or below this edge's side. Edges of side K are
							// never skipped.
							int side = firstSides[i2];
							for (QEE em = qe.R(); em != null; em = em.R())
							{
								ABE other = (ABE) em.K;
								if (positionsInLayer[other.O.U] > i1)
								{
									ret++;
								}
								else if (side != K && firstSides[other.U] > side)
								{
									ret++;
								}
							}
							ret += outgoing.Count + sameLayer.Count;
							// Edges that this same node has already opened with the same side are
							// taken back out. For example, with side 0, MS[2] is subtracted.
							switch (side)
							{
								case -1:
									ret -= MS[1];
									break;
								case 0:
									ret -= MS[2];
									break;
								case 1:
									ret -= MS[3];
									break;
							}
						}
					}
					else
					{
						// Second sighting of a same-layer edge: it is removed and crosses every
						// same-layer cell still linked after it.
						sameLayer.ME(qe);
						qe.K = null;
						for (QEE em = qe.T(); em != null; em = em.T())
						{
							ret++;
						}
					}
				}
				else
				{
					// Opening a normal edge makes it cross each open same-layer edge. For a
					// same-layer edge, the dummy's sibling cell is opened instead, so the edge is
					// recognised when the node at the far end is reached.
					if (layerIndices[e.G.U] >= 0)
					{
						ret += sameLayer.Count;
						outgoing.Z(qe);
						qe.K = e;
					}
					else
					{
						ABE e2 = e.CE == null ? e.PE : e.CE;
						QEE partnerCell = edgeCells[e2.U];
						sameLayer.Z(partnerCell);
						partnerCell.K = e2;
					}
					MS[firstSides[i2] + 2]++;
				}
			}
			return ret;
		}

		/// <summary>
		/// Mirror of CountCrossingsBelow for a lower-layer node's incoming edges, using the second
		/// side and rank arrays and the dummy's sibling among its outgoing edges.
		/// </summary>
		private int CountCrossingsAbove(KSE node, MBE incoming, MBE sameLayer, MBE outgoing)
		{
			int i1 = positionsInLayer[node.U];
			int ret = MS[0] = MS[1] = MS[2] = MS[3] = 0;
			for (ABE e = node.IE; e != null; e = e.CE)
			{
				int i2 = e.U;
				QEE qe = edgeCells[i2];
				if (qe.K != null)
				{
					if (layerIndices[e.O.U] >= 0)
					{
						incoming.ME(qe);
						qe.K = null;
						if (secondRanks[i2] > 0)
						{
							for (QEE em = qe.R(); em != null; em = em.R())
							{
								ret++;
							}
							ret += outgoing.Count + sameLayer.Count;
						}
						else
						{
							int side = secondSides[i2];
							for (QEE em = qe.R(); em != null; em = em.R())
							{
								ABE other = (ABE) em.K;
								if (positionsInLayer[other.G.U] > i1)
								{
									ret++;
								}
								else if (side != K && secondSides[other.U] > side)
								{
									ret++;
								}
							}
							ret += outgoing.Count + sameLayer.Count;
							switch (side)
							{
								case -1:
									ret -= MS[1];
									break;
								case 0:
									ret -= MS[2];
									break;
								case 1:
									ret -= MS[3];
									break;
							}
						}
					}
					else
					{
						sameLayer.ME(qe);
						qe.K = null;
						for (QEE em = qe.T(); em != null; em = em.T())
						{
							ret++;
						}
					}
				}
				else
				{
					if (layerIndices[e.O.U] >= 0)
					{
						ret += sameLayer.Count;
						outgoing.Z(qe);
						qe.K = e;
					}
					else
					{
						ABE e2 = e.SE == null ? e.NE : e.SE;
						QEE partnerCell = edgeCells[e2.U];
						sameLayer.Z(partnerCell);
						partnerCell.K = e2;
					}
					MS[secondSides[i2] + 2]++;
				}
			}
			return ret;
		}

		private sbyte TransposeAll(int[] positions)
		{
			return TransposeLayers(0, layerLists.Length - 1, positions);
		}

		/// <summary>
		/// Runs at most 19 passes (MaxRounds minus one, because of the pre-decrement) while passes
		/// report progress. It walks from down to to when from is larger. Before each layer is
		/// transposed, that layer's edge lists are re-sorted. Returns the OR of all flags seen.
		/// </summary>
		private sbyte TransposeLayers(int from, int to, int[] positions)
		{
			sbyte ret = 0;
			bool progress = true;
			int remainingRounds = MaxRounds;
			if (from > to)
			{
				while (progress && --remainingRounds > 0)
				{
					progress = false;
					for (int i = from; i >= to; i--)
					{
						MBE l = layerLists[i];
						SortLayerEdges(l, aboveComparer, belowComparer);
						sbyte ml = TransposeLayer(l, true, true, positions);
						progress = (ml & ProgressFlag) != 0;
						ret |= ml;
					}
				}
			}
			else
			{
				while (progress && --remainingRounds > 0)
				{
					progress = false;
					for (int i = from; i <= to; i++)
					{
						MBE l = layerLists[i];
						SortLayerEdges(l, aboveComparer, belowComparer);
						sbyte ml = TransposeLayer(l, true, true, positions);
						progress = (ml & ProgressFlag) != 0;
						ret |= ml;
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Runs a left-to-right and then a right-to-left pass of adjacent swaps, and merges their
		/// flags.
		/// </summary>
		private sbyte TransposeLayer(MBE layer, bool checkAbove, bool checkBelow, int[] positions)
		{
			sbyte upL = TransposeForward(layer, checkAbove, checkBelow, positions);
			sbyte upR = TransposeBackward(layer, checkAbove, checkBelow, positions);
			return (sbyte) (upL | upR);
		}

		/// <summary>
		/// For each adjacent pair k1 (left) and k2 (right), counts crossings in the current order
		/// (n) and in the swapped order (n2). The pair is swapped when n &gt; n2, or on equal
		/// counts when the tie-break favours it. Positions, cell contents and edge order are
		/// updated in place, so later pairs see the new order.
		/// </summary>
		private sbyte TransposeForward(MBE layer, bool checkAbove, bool checkBelow, int[] positions)
		{
			bool progress = false;
			bool solutionChanged = false;
			bool cImproved = false;
			QEE e1 = layer.LE;
			for (int i = 0; i < layer.Count - 1; i++)
			{
				QEE e2 = e1;
				e1 = e2.T();
				KSE k1 = (KSE) e2.K;
				KSE k2 = (KSE) e1.K;
				// A pair the constraint handler rejects is never swapped. Without a handler, nodes
				// in two different PS groups are never swapped either.
				if (constraintHandler != null)
				{
					if (constraintHandler.Q(layoutGraph, k1, k2))
					{
						continue;
					}
				}
				else if (PS != null)
				{
					int p1 = PS[k1.U];
					int p2 = PS[k2.U];
					if (p1 >= 0 && p2 >= 0 && p1 != p2)
					{
						continue;
					}
				}
				// With grouping active, both nodes need infos with the same O, and neither may
				// have SE equal to 12 or 13.
				if (groupingSupport.BC)
				{
					if (nodeInfos[k1.U] == null || nodeInfos[k2.U] == null || nodeInfos[k1.U].O != nodeInfos[k2.U].O)
					{
						continue;
					}
					sbyte o1 = (sbyte) nodeInfos[k1.U].SE;
					sbyte o2 = (sbyte) nodeInfos[k2.U].SE;
					if (o1 == 12 || o1 == 13 || o2 == 12 || o2 == 13)
					{
						continue;
					}
				}
				int n = 0;
				int n2 = 0;
				if (checkAbove)
				{
					n = CountPairCrossingsAbove(k1, k2, positions);
					// When only one direction is checked and the current order has no crossings,
					// the swapped count stays 0. The pair then goes straight to the tie-break.
					if (checkBelow || n > 0)
					{
						n2 = CountPairCrossingsAbove(k2, k1, positions);
					}
				}
				if (checkBelow)
				{
					n += CountPairCrossingsBelow(k1, k2, positions);
					if (checkAbove || n > 0)
					{
						n2 += CountPairCrossingsBelow(k2, k1, positions);
					}
				}
				if (n < n2)
				{
					continue;
				}
				else
				{
					if (n > n2)
					{
						progress = true;
						// The swap exchanges both the stored positions and which node each cell
						// holds, so list order and positions stay in step.
						int rp = positions[k1.U];
						positions[k1.U] = positions[k2.U];
						positions[k2.U] = rp;
						e1.K = k1;
						e2.K = k2;
						solutionChanged |= k1.VE > 0 || k2.VE > 0;
						cImproved |= k1.FE > 0 || k2.FE > 0;
						// k1 moved right and k2 moved left. Their edge lists are re-sorted only
						// for the directions being checked.
						ResortAdjacentEdges(k1, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, true);
						ResortAdjacentEdges(k2, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, false);
					}
					else
					{
						// When the crossings are equal, the pair is swapped if k2's same-layer
						// balance is lower. With both directions checked, an equal balance also
						// causes a swap.
						int o1 = TieBreakScore(k1, k2, true, true, positions);
						int o2 = TieBreakScore(k2, k1, true, true, positions);
						if (o2 < o1 || o2 == o1 && checkAbove && checkBelow)
						{
							int rp = positions[k1.U];
							positions[k1.U] = positions[k2.U];
							positions[k2.U] = rp;
							e1.K = k1;
							e2.K = k2;
							solutionChanged |= k1.VE > 0 || k2.VE > 0;
							cImproved |= k1.FE > 0 || k2.FE > 0;
							ResortAdjacentEdges(k1, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, true);
							ResortAdjacentEdges(k2, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, false);
						}
					}
				}
			}
			return (sbyte) ((progress ? ProgressFlag : 0) | (cImproved ? GroupChangedFlag : 0) | (solutionChanged ? SolutionChangedFlag : 0));
		}

		/// <summary>
		/// Same as TransposeForward but walks from the right end. k1 is still the left node of each
		/// pair.
		/// </summary>
		private sbyte TransposeBackward(MBE layer, bool checkAbove, bool checkBelow, int[] positions)
		{
			bool progress = false;
			bool solutionChanged = false;
			bool cImproved = false;
			QEE e2 = layer.TE;
			for (int i = layer.Count - 2; i >= 0; i--)
			{
				QEE e1 = e2;
				e2 = e2.R();
				KSE k1 = (KSE) e2.K;
				KSE k2 = (KSE) e1.K;
				if (constraintHandler != null)
				{
					if (constraintHandler.Q(layoutGraph, k1, k2))
					{
						continue;
					}
				}
				else if (PS != null)
				{
					int p1 = PS[k1.U];
					int p2 = PS[k2.U];
					if (p1 >= 0 && p2 >= 0 && p1 != p2)
					{
						continue;
					}
				}
				if (groupingSupport.BC)
				{
					if (nodeInfos[k2.U] == null || nodeInfos[k1.U] == null || nodeInfos[k2.U].O != nodeInfos[k1.U].O)
					{
						continue;
					}
					sbyte o1 = (sbyte) nodeInfos[k1.U].SE;
					sbyte o2 = (sbyte) nodeInfos[k2.U].SE;
					if (o1 == 12 || o1 == 13 || o2 == 12 || o2 == 13)
					{
						continue;
					}
				}
				int n = 0;
				int n2 = 0;
				if (checkAbove)
				{
					n = CountPairCrossingsAbove(k1, k2, positions);
					if (checkBelow || n > 0)
					{
						n2 = CountPairCrossingsAbove(k2, k1, positions);
					}
				}
				if (checkBelow)
				{
					n += CountPairCrossingsBelow(k1, k2, positions);
					if (checkAbove || n > 0)
					{
						n2 += CountPairCrossingsBelow(k2, k1, positions);
					}
				}
				if (n < n2)
				{
					continue;
				}
				else
				{
					if (n > n2)
					{
						progress = true;
						int rp = positions[k1.U];
						positions[k1.U] = positions[k2.U];
						positions[k2.U] = rp;
						e1.K = k1;
						e2.K = k2;
						solutionChanged |= k1.VE > 0 || k2.VE > 0;
						cImproved |= k1.FE > 0 || k2.FE > 0;
						ResortAdjacentEdges(k1, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, true);
						ResortAdjacentEdges(k2, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, false);
					}
					else
					{
						int o1 = TieBreakScore(k1, k2, true, true, positions);
						int o2 = TieBreakScore(k2, k1, true, true, positions);
						if (o2 < o1 || o2 == o1 && checkAbove && checkBelow)
						{
							int rp = positions[k1.U];
							positions[k1.U] = positions[k2.U];
							positions[k2.U] = rp;
							e1.K = k1;
							e2.K = k2;
							solutionChanged |= k1.VE > 0 || k2.VE > 0;
							cImproved |= k1.FE > 0 || k2.FE > 0;
							ResortAdjacentEdges(k1, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, true);
							ResortAdjacentEdges(k2, checkAbove ? aboveComparer : null, checkBelow ? belowComparer : null, false);
						}
					}
				}
			}
			return (sbyte) ((progress ? ProgressFlag : 0) | (cImproved ? GroupChangedFlag : 0) | (solutionChanged ? SolutionChangedFlag : 0));
		}

		/// <summary>
		/// For each given comparator, while the comparator ranks the node's first edge after its
		/// last, HE is called on one end edge, which is then re-read from the node. The loop relies
		/// on HE changing that end of the list. moveLast chooses which end is moved: the last edge
		/// for a node that moved right, the first for one that moved left.
		/// </summary>
		private void ResortAdjacentEdges(KSE node, IComparer aboveOrder, IComparer belowOrder, bool moveLast)
		{
			if (moveLast)
			{
				if (aboveOrder != null && node.FE > 1)
				{
					ABE head = node.IE;
					ABE tail = node.QE;
					while (aboveOrder.Compare(head, tail) > 0)
					{
						if (tail.SE == null)
						{
							layoutGraph.HE(tail, tail.NE, head, EEE.P, EEE.S);
						}
						else
						{
							layoutGraph.HE(tail, tail.SE, head, EEE.S, EEE.S);
						}
						tail = node.QE;
					}
				}
				if (belowOrder != null && node.VE > 1)
				{
					ABE head = node.AE;
					ABE tail = node.ZE;
					while (belowOrder.Compare(head, tail) > 0)
					{
						if (tail.CE == null)
						{
							layoutGraph.HE(tail, head, tail.PE, EEE.S, EEE.P);
						}
						else
						{
							layoutGraph.HE(tail, head, tail.CE, EEE.S, EEE.S);
						}
						tail = node.ZE;
					}
				}
			}
			else
			{
				if (aboveOrder != null && node.FE > 1)
				{
					ABE tail = node.QE;
					ABE head = node.IE;
					while (aboveOrder.Compare(head, tail) > 0)
					{
						if (head.SE == null)
						{
							layoutGraph.HE(head, head.NE, tail, EEE.P, EEE.P);
						}
						else
						{
							layoutGraph.HE(head, head.SE, tail, EEE.S, EEE.P);
						}
						head = node.IE;
					}
				}
				if (belowOrder != null && node.VE > 1)
				{
					ABE tail = node.ZE;
					ABE head = node.AE;
					while (belowOrder.Compare(head, tail) > 0)
					{
						if (head.CE == null)
						{
							layoutGraph.HE(head, tail, head.PE, EEE.P, EEE.P);
						}
						else
						{
							layoutGraph.HE(head, tail, head.CE, EEE.P, EEE.S);
						}
						head = node.AE;
					}
				}
			}
		}

		/// <summary>
		/// Sum of the same-layer balances above and below. Example: k1 has one same-layer neighbour
		/// to its right (score +1) and k2 has none (score 0), so 0 &lt; 1 and the pair swaps,
		/// moving k1 toward its neighbour.
		/// </summary>
		private int TieBreakScore(KSE first, KSE second, bool above, bool below, int[] positions)
		{
			int ret = 0;
			if (above)
			{
				ret = BalanceAbove(first, second, positions);
			}
			if (below)
			{
				ret += BalanceBelow(first, second, positions);
			}
			return ret;
		}

		/// <summary>
		/// For each incoming edge from a dummy, takes the node at the far end of the same-layer
		/// edge. Adds +1 if it lies right of node and -1 if left. The pair partner is ignored.
		/// </summary>
		private int BalanceAbove(KSE node, KSE other, int[] positions)
		{
			int ret = 0;
			int m1 = positions[node.U];
			for (ABE e = node.IE; e != null; e = e.CE)
			{
				if (layerIndices[e.O.U] < 0)
				{
					KSE k = e.SE == null ? e.NE.G : e.SE.G;
					if (k != other)
					{
						int m2 = positions[k.U] - m1;
						ret += (m2 > 0 ? 1 : (m2 < 0 ? -1 : 0));
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Mirror of BalanceAbove over outgoing edges to dummies. The far node is the source of the
		/// dummy's sibling edge.
		/// </summary>
		private int BalanceBelow(KSE node, KSE other, int[] positions)
		{
			int ret = 0;
			int m1 = positions[node.U];
			for (ABE e = node.AE; e != null; e = e.SE)
			{
				if (layerIndices[e.G.U] < 0)
				{
					KSE k = e.CE == null ? e.PE.O : e.CE.O;
					if (k != other)
					{
						int m2 = positions[k.U] - m1;
						ret += (m2 > 0 ? 1 : (m2 < 0 ? -1 : 0));
					}
				}
			}
			return ret;
		}

		/// <summary>
		/// Counts crossings between left's and right's outgoing edges, assuming left is placed
		/// before right. The two sorted edge lists are merged; each right edge that comes first
		/// increases passed, and each left edge adds passed. Example: left targets at 3, right
		/// targets at 1 and 5. The edge to 1 is passed, then the edge to 3 adds 1, giving 1.
		/// </summary>
		private int CountPairCrossingsBelow(KSE left, KSE right, int[] positions)
		{
			ABE eS = left.AE;
			ABE eP = right.AE;
			int passed = 0;
			int crossings = 0;
			while (eS != null && eP != null)
			{
				bool up = true;
				if (layerIndices[eS.G.U] >= 0)
				{
					if (layerIndices[eP.G.U] >= 0)
					{
						int i1 = positions[eS.G.U];
						int i2 = positions[eP.G.U];
						// Edges to the same target are ordered by their second side, then by
						// positive second ranks. Any K side leaves left first.
						if (i1 != i2)
						{
							up = i1 < i2;
						}
						else
						{
							sbyte cS = secondSides[eS.U];
							sbyte cP = secondSides[eP.U];
							if (cS != K && cP != K)
							{
								if (cS > cP)
								{
									up = false;
								}
								else if (cS == cP)
								{
									int rS = secondRanks[eS.U];
									int rP = secondRanks[eP.U];
									if (rS != 0 && rP != 0 && rS > rP)
									{
										up = false;
									}
								}
							}
						}
					}
					else
					{
						// A same-layer edge from right that reaches left cannot cross, so it is
						// skipped. Any other such edge comes first exactly when its far node lies
						// left of left.
						KSE k = eP.CE == null ? eP.PE.O : eP.CE.O;
						if (k == left)
						{
							eP = eP.SE;
							continue;
						}
						up = positions[k.U] >= positions[left.U];
					}
				}
				else
				{
					// A same-layer edge of left that reaches right is skipped. Otherwise it is
					// placed by whether its far node lies left of left; between two same-layer
					// edges, the far nodes' positions decide, then their first sides and ranks.
					ABE partnerS = eS.CE == null ? eS.PE : eS.CE;
					KSE kS = partnerS.O;
					if (kS == right)
					{
						eS = eS.SE;
						continue;
					}
					bool beforeS = positions[kS.U] < positions[left.U];
					if (layerIndices[eP.G.U] >= 0)
					{
						up = beforeS;
					}
					else
					{
						ABE partnerP = eP.CE == null ? eP.PE : eP.CE;
						KSE kP = partnerP.O;
						if (kP == left)
						{
							eP = eP.SE;
							continue;
						}
						bool beforeP = positions[kP.U] < positions[right.U];
						if (beforeP != beforeS)
						{
							up = beforeS;
						}
						else
						{
							int difference = positions[kS.U] - positions[kP.U];
							if (difference != 0)
							{
								up = difference > 0;
							}
							else
							{
								sbyte cS = firstSides[partnerS.U];
								sbyte cP = firstSides[partnerP.U];
								if (cS != K && cP != K)
								{
									if (cS < cP)
									{
										up = false;
									}
									else if (cS == cP)
									{
										int rS = firstRanks[partnerS.U];
										int rP = firstRanks[partnerP.U];
										if (rS != 0 && rP != 0 && rS < rP)
										{
											up = false;
										}
									}
								}
							}
						}
					}
				}
				if (up)
				{
					crossings += passed;
					eS = eS.SE;
				}
				else
				{
					passed++;
					eP = eP.SE;
				}
			}
			// Left edges remaining after right's list is used up each cross all passed edges,
			// except same-layer edges that end at right.
			if (passed > 0)
			{
				for (; eS != null; eS = eS.SE)
				{
					if (layerIndices[eS.G.U] >= 0)
					{
						crossings += passed;
					}
					else
					{
						KSE k = eS.CE == null ? eS.PE.O : eS.CE.O;
						if (k != right)
						{
							crossings += passed;
						}
					}
				}
			}
			return crossings;
		}

		/// <summary>
		/// Mirror of CountPairCrossingsBelow over incoming edges. It uses first sides and ranks for
		/// shared sources, and the second arrays for ties between same-layer edges.
		/// </summary>
		private int CountPairCrossingsAbove(KSE left, KSE right, int[] positions)
		{
			ABE eS = left.IE;
			ABE eP = right.IE;
			int passed = 0;
			int crossings = 0;
			while (eS != null && eP != null)
			{
				bool up = true;
				if (layerIndices[eS.O.U] >= 0)
				{
					if (layerIndices[eP.O.U] >= 0)
					{
						int i1 = positions[eS.O.U];
						int i2 = positions[eP.O.U];
						if (i1 != i2)
						{
							up = i1 < i2;
						}
						else
						{
							sbyte cS = firstSides[eS.U];
							sbyte cP = firstSides[eP.U];
							if (cS != K && cP != K)
							{
								if (cS > cP)
								{
									up = false;
								}
								else if (cS == cP)
								{
									int rS = firstRanks[eS.U];
									int rP = firstRanks[eP.U];
									if (rS != 0 && rP != 0 && rS > rP)
									{
										up = false;
									}
								}
							}
						}
					}
					else
					{
						KSE k = eP.SE == null ? eP.NE.G : eP.SE.G;
						if (k == left)
						{
							eP = eP.CE;
							continue;
						}
						up = positions[k.U] >= positions[left.U];
					}
				}
				else
				{
					ABE partnerS = eS.SE == null ? eS.NE : eS.SE;
					KSE kS = partnerS.G;
					if (kS == right)
					{
						eS = eS.CE;
						continue;
					}
					bool beforeS = positions[kS.U] < positions[left.U];
					if (layerIndices[eP.O.U] >= 0)
					{
						up = beforeS;
					}
					else
					{
						ABE partnerP = eP.SE == null ? eP.NE : eP.SE;
						KSE kP = partnerP.G;
						if (kP == left)
						{
							eP = eP.CE;
							continue;
						}
						bool beforeP = positions[kP.U] < positions[right.U];
						if (beforeP != beforeS)
						{
							up = beforeS;
						}
						else
						{
							int difference = positions[kS.U] - positions[kP.U];
							if (difference != 0)
							{
								up = difference > 0;
							}
							else
							{
								sbyte cS = secondSides[partnerS.U];
								sbyte cP = secondSides[partnerP.U];
								if (cS != K && cP != K)
								{
									if (cS < cP)
									{
										up = false;
									}
									else if (cS == cP)
									{
										int rS = secondRanks[partnerS.U];
										int rP = secondRanks[partnerP.U];
										if (rS != 0 && rP != 0 && rS < rP)
										{
											up = false;
										}
									}
								}
							}
						}
					}
				}
				if (up)
				{
					crossings += passed;
					eS = eS.CE;
				}
				else
				{
					passed++;
					eP = eP.CE;
				}
			}
			if (passed > 0)
			{
				for (; eS != null; eS = eS.CE)
				{
					if (layerIndices[eS.O.U] >= 0)
					{
						crossings += passed;
					}
					else
					{
						KSE k = eS.SE == null ? eS.NE.G : eS.SE.G;
						if (k != right)
						{
							crossings += passed;
						}
					}
				}
			}
			return crossings;
		}

		/// <summary>
		/// The order of steps matters. Dummies and layer lists come first, then sides, then the
		/// initial sort (side class, then constraint or group order). Sweeps and rounds follow,
		/// keeping the best positions. The finally block re-sorts and clears fields, and afterwards
		/// the dummies are removed and the layer lists written back to layering.
		/// </summary>
		public virtual void DS(FZE graph, WVE layering, GVE layoutData, YVE itemFactory)
		{
			groupingSupport = (VKE) graph.RE(DVE.M).Q(graph);
			constraintHandler = (SRS) graph.RE(DVE.Q).Q(graph);
			layerLists = new MBE[layering.V()];
			int maxDegree = 0;
			DBE insertedNodes = new IES();
			abortHandler = QX.EE(graph);
			// Half the summed W() counts gives one extra node slot for each dummy created below,
			// where each listed edge is handled only at its source node.
			int sameLayerCount = 0;
			for (REE it = graph.IS(); it.O; it.G())
			{
				HVE info = layoutData.T(it.RE);
				sameLayerCount += info.W();
			}
			layerIndices = new int[graph.XE + sameLayerCount / 2];
			positionsInLayer = new int[graph.XE + sameLayerCount / 2];
			if (groupingSupport.BC)
			{
				nodeInfos = new HVE[graph.XE + sameLayerCount / 2];
				for (REE it = graph.IS(); it.O; it.G())
				{
					HVE info = layoutData.T(it.RE);
					nodeInfos[it.RE.U] = info;
				}
			}
			int widestCount = 0;
			widestLayer = 0;
			for (int layerIndex = 0; layerIndex < layering.V(); layerIndex++)
			{
				layerLists[layerIndex] = new MBE();
				int position = 0;
				for (QEE em = layering.R(layerIndex).Q.LE; em != null; em = em.T())
				{
					KSE node = (KSE) em.K;
					HVE info = layoutData.T(node);
					// For each edge listed in info.G whose source is this node, a dummy is created
					// and the edge is re-routed through it. The order of the two factory calls
					// depends on edgeInfo.SE. maxDegree tracks the node degrees met, with at least
					// 2, so valueBuffer can hold any node's neighbours.
					if (info.W() > 0)
					{
						for (QEE edgeCell = info.G; edgeCell != null; edgeCell = edgeCell.T())
						{
							ABE edge = (ABE) edgeCell.K;
							UVE edgeInfo = layoutData.L(edge);
							if (edge.O == node)
							{
								KSE dummy = graph.IE();
								insertedNodes.M(dummy);
								if (!edgeInfo.SE)
								{
									itemFactory.TS(node, dummy, edge, true, false);
									itemFactory.RS(edge.G, dummy, edge, true, false);
									maxDegree = System.Math.Max(maxDegree, edge.G.VE);
								}
								else
								{
									itemFactory.RS(dummy, node, edge, false, true);
									itemFactory.TS(dummy, edge.G, edge, false, true);
									maxDegree = System.Math.Max(maxDegree, edge.G.FE);
								}
								maxDegree = System.Math.Max(2, maxDegree);
								// Dummies get no position, and a negative layer index that every
								// counter and key method tests for.
								positionsInLayer[dummy.U] = -1;
								layerIndices[dummy.U] = -(layerIndex + 1);
							}
						}
					}
					maxDegree = System.Math.Max(maxDegree, System.Math.Max(node.FE, node.VE));
					layerLists[layerIndex].I(node);
					positionsInLayer[node.U] = position;
					layerIndices[node.U] = layerIndex;
					position++;
				}
				int count = layerLists[layerIndex].Count;
				// The widest layer is the first one with the most nodes, counting from layer 1;
				// layer 0 is never chosen.
				if (count > widestCount && layerIndex != 0)
				{
					widestCount = count;
					widestLayer = layerIndex;
				}
			}
			openedByLower = new MBE();
			openedByUpper = new MBE();
			sameLayerUpper = new MBE();
			sameLayerLower = new MBE();
			nodeBuffer = new KSE[graph.BS];
			sortKeys = new float[graph.BS];
			edgeCells = new QEE[graph.ES];
			MBE cellPool = new MBE();
			// One cell per edge index, drawn from a scratch list. K holds null until counting
			// opens the edge.
			for (int i = graph.ES - 1; i >= 0; i--)
			{
				edgeCells[i] = cellPool.V(null);
				cellPool.BE();
			}
			valueBuffer = new float[maxDegree + 2];
			positionComparer = new QRE.ARE(sortKeys);
			// Sides must exist before SortBySideClassification, because the classes are derived
			// from them.
			ZTS sides = CreateSides(graph, layering, layoutData, positionsInLayer, layerIndices);
			SortBySideClassification(graph, layerLists, positionsInLayer);
			// The constraint handler's J and H calls bracket the whole run. J runs with the
			// layering registered through LC under VRS.agi, and TC follows it. The layers then
			// start in the handler's order.
			if (constraintHandler != null)
			{
				groupRanges = new int[graph.BS];
				groupOffsets = new int[graph.BS];
				graph.LC(VRS.agi, TDC.L(layering));
				constraintHandler.J(graph, layoutData, false);
				graph.TC(VRS.agi);
				constraintHandler.M(graph, groupOffsets, groupRanges);
				IComparer sequenceComparer = constraintHandler.D(graph, layerLists, positionsInLayer);
				for (int i = 0; i < layerLists.Length; i++)
				{
					SortLayer(layerLists[i], positionsInLayer, sequenceComparer);
				}
			}
			else if (GS(graph, layerLists, layoutData))
			{
				TS = new ZTS.BTS(PS);
				for (int i = 0; i < layerLists.Length; i++)
				{
					SortLayer(layerLists[i], positionsInLayer, TS);
				}
			}
			layoutGraph = graph;
			try
			{
				// The data comparers order the graph's edges before crossing counts. The plain
				// ones order each layer's edges during transposition.
				aboveDataComparer = sides.S(false, layoutData);
				belowDataComparer = sides.S(true, layoutData);
				belowComparer = sides.S(true);
				aboveComparer = sides.S(false);
				graphAboveComparer = aboveDataComparer;
				graphBelowComparer = belowDataComparer;
				long startTime = MAC.T();
				startMode = preferredMode;
				// The seed is fixed, so the random choices repeat from run to run.
				JJC random = new JJC(666L);
				WS(graph, layerLists, positionsInLayer, null);
				groupingSupport.RE(layerLists, positionsInLayer, true);
				int[] bestPositions = new int[positionsInLayer.Length];
				// A first sweep from the preferred start gives the baseline to beat. Later rounds
				// run only while crossings remain and time is left.
				int bestCrossings = Sweep(random);
				CopyPositions(positionsInLayer, bestPositions);
				if (MAC.T() - startTime < timeLimit && bestCrossings > 0)
				{
					// strategy = phase / 2, and phaseCount grows each time strategy 0 runs. First
					// cycle: phases 0–1 use a random traversal (phaseCount becomes 6), 2–3 use
					// random keys, 4–5 jitter the widest layer. In the next cycle phaseCount
					// reaches 8, so phases 6–7 fall into the jitter branch as well.
					int phase = 0;
					int phaseCount = 4;
					int rounds = !iterationsSet && timeLimit < FullIterationsTimeLimit ? ReducedIterations : iterations;
					for (int round = 0; round < rounds && bestCrossings > 0 && MAC.T() - startTime < timeLimit; round++)
					{
						// An abort request sets the time limit to 0. The current round still runs,
						// and the loop test then stops.
						if (abortHandler.O())
						{
							timeLimit = 0L;
						}
						int strategy = phase / 2;
						if (strategy == 0)
						{
							WS(graph, layerLists, positionsInLayer, random);
							startMode = preferredMode;
							phaseCount++;
						}
						else if (strategy == 1)
						{
							// Random keys for a fresh order. Grouped nodes get an offset of
							// 2(g+1), so group 0 starts at 2 and group 1 at 4. Ungrouped nodes are
							// scaled by 2(LS+1); constrained nodes are placed inside their band.
							if (PS != null)
							{
								for (int i = 0; i < layerLists.Length; i++)
								{
									for (QEE em = layerLists[i].LE; em != null; em = em.T())
									{
										int id = ((KSE) em.K).U;
										int group = PS[id];
										if (group >= 0)
										{
											sortKeys[id] = random.R() + (group + 1) * 2;
										}
										else
										{
											sortKeys[id] = random.R() * (LS[i] + 1) * 2f;
										}
									}
								}
							}
							else if (constraintHandler != null)
							{
								for (int i = 0; i < sortKeys.Length; i++)
								{
									sortKeys[i] = random.R() * groupRanges[i] + groupOffsets[i];
								}
							}
							else
							{
								for (int i = 0; i < sortKeys.Length; i++)
								{
									sortKeys[i] = random.R();
								}
							}
							for (int i = 0; i < layerLists.Length; i++)
							{
								SortLayer(layerLists[i], positionsInLayer, positionComparer);
							}
							startMode = preferredMode;
						}
						else
						{
							// Restarts from the best order. Only the widest layer's keys are
							// shifted, by position minus 4 plus 9·R(). For example, position 10
							// with R() = 0.5 gives 10.5, floored to 10. All other layers keep
							// their positions, and the sweep starts from the widest layer.
							RestorePositions(bestPositions);
							for (int i = 0; i < layerLists.Length; i++)
							{
								MBE layer = layerLists[i];
								for (QEE em = layer.LE; em != null; em = em.T())
								{
									int id = ((KSE) em.K).U;
									if (i == widestLayer)
									{
										float jitter = positionsInLayer[id] - 4 + 9f * random.R();
										if (PS == null)
										{
											if (constraintHandler == null)
											{
												sortKeys[id] = MAC.S(System.Math.Floor(jitter));
											}
											else
											{
												// The floored key is clamped into the node's
												// constraint band.
												sortKeys[id] = System.Math.Max(groupOffsets[id], System.Math.Min(groupOffsets[id] + groupRanges[id], MAC.S(System.Math.Floor(jitter))));
											}
										}
										else
										{
											int group = PS[id];
											// Group mode divides the jitter by the layer size
											// before adding the group offset, so the jitter cannot
											// carry a node out of its group's band.
											float scaled = jitter / layer.Count;
											if (group >= 0)
											{
												sortKeys[id] = scaled + (group + 1) * 2;
											}
											else
											{
												sortKeys[id] = scaled * (LS[i] + 1) * 2f;
											}
										}
									}
									else
									{
										sortKeys[id] = positionsInLayer[id];
									}
								}
								SortLayer(layer, positionsInLayer, positionComparer);
							}
							startMode = StartWidestLayer;
						}
						groupingSupport.RE(layerLists, positionsInLayer, true);
						int crossings = Sweep(random);
						// Only a strictly lower count replaces the saved best positions.
						if (crossings < bestCrossings)
						{
							CopyPositions(positionsInLayer, bestPositions);
							bestCrossings = crossings;
						}
						phase = (phase + 1) % phaseCount;
					}
					RestorePositions(bestPositions);
				}
				// A final full transposition runs over the best order, whose result is not counted
				// again.
				if (transpositionEnabled && bestCrossings > 0)
				{
					TransposeAll(positionsInLayer);
				}
			}
			finally
			{
				// Runs even if sorting throws. The constraint or group order is enforced once
				// more, H is paired with the earlier J, and every per-call field is released.
				if (constraintHandler != null)
				{
					IComparer finalComparer = constraintHandler.D(graph, layerLists, positionsInLayer);
					for (int i = 0; i < layerLists.Length; i++)
					{
						SortLayer(layerLists[i], positionsInLayer, finalComparer);
					}
					constraintHandler.H(graph, layoutData, false);
				}
				else if (TS != null)
				{
					for (int i = 0; i < layerLists.Length; i++)
					{
						SortLayer(layerLists[i], positionsInLayer, TS);
					}
				}
				layoutGraph = null;
				positionsInLayer = null;
				layerIndices = null;
				sameLayerUpper = null;
				sameLayerLower = null;
				openedByLower = null;
				openedByUpper = null;
				sortKeys = null;
				edgeCells = null;
				valueBuffer = null;
				nodeBuffer = null;
				firstSides = null;
				secondSides = null;
				positionComparer = null;
				firstRanks = null;
				secondRanks = null;
				aboveDataComparer = null;
				belowDataComparer = null;
				belowComparer = null;
				aboveComparer = null;
				graphAboveComparer = null;
				graphBelowComparer = null;
				TS = null;
				PS = null;
			}
			// Dummies are removed only after the finally block, and the layer lists are then
			// written back into layering.
			for (int i = 0; i < insertedNodes.Count; i++)
			{
				graph.QE((KSE) insertedNodes.NS(i));
			}
			if (layerLists != null)
			{
				for (int i = 0; i < layering.V(); i++)
				{
					layering.R(i).D(layerLists[i]);
				}
				groupingSupport.RE(layering);
			}
			layerLists = null;
			groupingSupport = null;
		}

		/// <summary>
		/// Gives each node a class from the sides of its edges: 1 if only side 1 occurs, -1 if only
		/// side -1 occurs, and 0 if neither or both occur. Each layer is then sorted by class in
		/// descending order, so nodes of class 1 come first.
		/// </summary>
		private void SortBySideClassification(FZE graph, MBE[] layers, int[] positions)
		{
			int[] classes = new int[positions.Length];
			for (REE it = graph.IS(); it.O; it.G())
			{
				KSE node = it.RE;
				sbyte state = 0;
				// Meeting both -1 and 1 sets state to -3, which stops the loop early and maps to
				// class 0.
				for (YBE edges = node.ME(); edges.O && state > -3; edges.G())
				{
					ABE edge = edges.PE;
					sbyte side = edge.O != node ? secondSides[edge.U] : firstSides[edge.U];
					if (side == -1)
					{
						state = state == 1 ? (sbyte) -3 : (sbyte) -1;
					}
					else if (side == 1)
					{
						state = state == -1 ? (sbyte) -3 : (sbyte) 1;
					}
				}
				classes[node.U] = state < -1 ? 0 : state;
			}
			IComparer comparer = new QRE.SideClassComparer(classes);
			for (int i = 0; i < layers.Length; i++)
			{
				SortLayer(layers[i], positions, comparer);
			}
		}

		/// <summary>
		/// Reads a depth per node from layoutData; nodes without one get -1. Returns false and
		/// clears PS and LS when no node has a depth or the greatest depth is at most 0. Otherwise
		/// LS gets that greatest depth for every layer, and the grouping support may adjust it.
		/// </summary>
		internal virtual bool GS(Graph graph, MBE[] layers, GVE layoutData)
		{
			int[] depth = new int[graph.XE];
			for (int i = 0; i < depth.Length; i++)
			{
				depth[i] = -1;
			}
			int count = 0;
			int maxDepth = -1;
			for (int i = 0; i < layers.Length; i++)
			{
				MBE l = layers[i];
				for (QEE em = l.LE; em != null; em = em.T())
				{
					KSE k = (KSE) em.K;
					KIE e = layoutData.T(k).V;
					if (e != null)
					{
						count++;
						int d = e.RE;
						depth[k.U] = d;
						maxDepth = Math.Max(maxDepth, d);
					}
				}
			}
			if (count <= 0 || maxDepth <= 0)
			{
				PS = null;
				LS = null;
				return false;
			}
			PS = depth;
			LS = new int[layers.Length];
			for (int counter = 0; counter < LS.Length; counter++)
			{
				LS[counter] = maxDepth;
			}
			if (groupingSupport != null)
			{
				if (groupingSupport.BC)
				{
					groupingSupport.WS(layers, depth, LS);
				}
			}
			return true;
		}

		/// <summary>
		/// Builds a start order by traversal. Each visited layer node is taken out of its layer
		/// list and appended again, so the layers end up in visit order. Positions are then set by
		/// the constraint order, by group order, or by list index.
		/// </summary>
		internal virtual void WS(Graph graph, MBE[] layers, int[] positions, JJC random)
		{
			KSE previousNode = null;
			QEE[] eLists = new QEE[graph.XE];
			int[] indices = new int[graph.XE];
			for (int i = 0; i < layers.Length; i++)
			{
				MBE l = layers[i];
				// Without randomness, the traversal starts at the first layer's W.
				if (previousNode == null)
				{
					previousNode = (KSE) l.W;
				}
				// indices stores layer + 1, so nodes in no list (dummies) keep 0, and the
				// traversal skips them.
				for (QEE em = l.LE; em != null; em = em.T())
				{
					KSE k = (KSE) em.K;
					eLists[k.U] = em;
					indices[k.U] = i + 1;
				}
			}
			// With randomness, the traversal starts at a randomly chosen node, and the edge order
			// is shuffled first.
			if (random != null)
			{
				int remainingCalls = random.L(graph.XE);
				for (REE en = graph.IS(); en.O; en.G())
				{
					if (remainingCalls == 0)
					{
						previousNode = en.RE;
						break;
					}
					remainingCalls--;
				}
				RandomizeEdgeOrder(graph, random);
				JVC.P(positions, 0);
			}
			// Edges are re-sorted by side after any shuffle, so side order takes precedence.
			graph.DS(new ZTS.NTS(secondSides), new ZTS.NTS(firstSides));
			UX tu = new QRE.LayerOrderTraversal(eLists, indices, layers);
			tu.SE = false;
			tu.CE = true;
			tu.NE(graph, previousNode);
			if (constraintHandler != null)
			{
				IComparer loopComp = constraintHandler.D(graph, layers, positions);
				for (int i = 0; i < layers.Length; i++)
				{
					SortLayer(layers[i], positions, loopComp);
				}
			}
			else if (TS != null)
			{
				for (int i = 0; i < layers.Length; i++)
				{
					SortLayer(layers[i], positions, TS);
				}
			}
			else
			{
				for (int i = 0; i < layers.Length; i++)
				{
					AssignPositions(layers[i], positions);
				}
			}
		}

		/// <summary>
		/// Repeats SweepFrom until there are two worse results, six results equal to the best, or
		/// zero crossings. After the first sweep the start mode alternates between 0 and 1. Returns
		/// int.MaxValue without sweeping if an abort is pending.
		/// </summary>
		private int Sweep(JJC random)
		{
			bool progress = false;
			int multiPhaseCrossing = int.MaxValue;
			int c = int.MaxValue;
			int[] bestPositions = new int[positionsInLayer.Length];
			int mode;
			// StartRandom draws the first mode at random, and a negative startMode draws between 0
			// and 1.
			if (startMode == StartRandom)
			{
				mode = random.L(4);
			}
			else if (startMode < 0)
			{
				mode = random.L(2);
			}
			else
			{
				mode = startMode;
			}
			if (abortHandler.O())
			{
				return multiPhaseCrossing;
			}
			int equalCount = 0;
			int worseCount = 0;
			while (worseCount < 2 && equalCount < 6 && multiPhaseCrossing > 0)
			{
				c = SweepFrom(mode, (KIC) random);
				if (c < multiPhaseCrossing)
				{
					multiPhaseCrossing = c;
					progress = true;
					CopyPositions(positionsInLayer, bestPositions);
				}
				else if (c == multiPhaseCrossing)
				{
					equalCount++;
				}
				else
				{
					worseCount++;
				}
				mode = mode > 1 ? random.L(2) : (mode + 1) % 2;
			}
			// The best positions are restored only when the last sweep was worse. An equal last
			// sweep leaves an equally good order.
			if (progress && c > multiPhaseCrossing)
			{
				RestorePositions(bestPositions);
			}
			return multiPhaseCrossing;
		}

		/// <summary>
		/// Calls XE with the above order and BS with the below order on every node of the layer. A
		/// null comparator skips that side.
		/// </summary>
		private void SortLayerEdges(MBE layer, IComparer aboveOrder, IComparer belowOrder)
		{
			if (aboveOrder != null || belowOrder != null)
			{
				for (QEE em = layer.LE; em != null; em = em.T())
				{
					KSE k = (KSE) em.K;
					if (aboveOrder != null)
					{
						k.XE(aboveOrder);
					}
					if (belowOrder != null)
					{
						k.BS(belowOrder);
					}
				}
			}
		}

		private void SortGraphEdges(Graph graph, IComparer aboveOrder, IComparer belowOrder)
		{
			if (aboveOrder != null || belowOrder != null)
			{
				graph.DS(aboveOrder, belowOrder);
			}
		}

		/// <summary>
		/// Picks a start layer: a random one in the lower half, a random one in the upper half, or
		/// the widest layer. Other modes start at layer 0. From there it reorders every lower-index
		/// layer against its higher neighbour, then every higher-index layer against its lower
		/// neighbour, then transposes and counts.
		/// </summary>
		private int SweepFrom(int mode, KIC random)
		{
			int ret = 0;
			if (mode == StartLowerHalf)
			{
				ret = random.L(layerLists.Length) / 2;
			}
			else if (mode == StartUpperHalf)
			{
				ret = (layerLists.Length + random.L(layerLists.Length)) / 2;
			}
			else if (mode == MaxRounds)
			{
				ret = random.L(layerLists.Length);
			}
			else if (mode == StartWidestLayer)
			{
				ret = widestLayer;
			}
			groupingSupport.VE(ret);
			for (int i = ret - 1; i >= 0; i--)
			{
				BC(layerLists, i, positionsInLayer);
			}
			for (int i = ret + 1; i < layerLists.Length; i++)
			{
				XS(layerLists, i, positionsInLayer);
			}
			if (transpositionEnabled && (!groupingSupport.BC || transposeInGroups))
			{
				TransposeAll(positionsInLayer);
			}
			return CountCrossings();
		}

		/// <summary>
		/// Reorders layers[index] against the layer before it (index - 1) by keys built from
		/// incoming edges. Adjacent swaps then run for incoming edges only, and the fixed layer's
		/// outgoing edges are re-sorted to match the new positions.
		/// </summary>
		internal virtual void XS(MBE[] layers, int index, int[] positions)
		{
			MBE l1 = layers[index - 1];
			MBE l2 = layers[index];
			int n1 = l1.Count;
			int n2 = l2.Count;
			float pivotBary = 1.0f;
			for (QEE em = l2.LE; em != null; em = em.T())
			{
				KSE k = (KSE) em.K;
				int i = k.U;
				switch (weightingMode)
				{
					case BarycenterWeighting:
						sortKeys[i] = ComputeBarycenter(k, n2, false, n1, positions);
						break;
					case MedianWeighting:
						sortKeys[i] = ComputeMedian(k, n2, false, n1, positions);
						break;
				}
				// A tie-breaker of the current position divided by 200 times the fixed layer's
				// size, so equal keys keep their order. For a fixed layer of 5 nodes, position 3
				// adds 0.003.
				sortKeys[i] += (float) positions[i] / (float) (n1 * 200);
				// A grouped node is lifted by (g+1)·2(n1+1): with n1 = 5, group 0 adds 12 and
				// group 1 adds 24, keeping groups apart. Ungrouped keys are scaled by 2(LS+1).
				if (PS != null)
				{
					int iPos = PS[i];
					if (iPos >= 0)
					{
						sortKeys[i] += (iPos + 1) * ((n1 + 1) * 2);
					}
					else
					{
						sortKeys[i] = 2f * sortKeys[i] * (LS[index] + 1);
					}
				}
				// pivotBary ends as the largest key, and at least 1, which keeps the scaling below
				// from dividing by anything below 1.
				if (pivotBary < sortKeys[i])
				{
					pivotBary = sortKeys[i];
				}
			}
			// Each key is scaled by the largest key, then fitted into the node's band. Key 3 with
			// pivot 6, range 4 and offset 10 gives 12.
			if (constraintHandler != null)
			{
				for (QEE e = l2.LE; e != null; e = e.T())
				{
					int id = ((KSE) e.K).U;
					sortKeys[id] = sortKeys[id] / pivotBary * groupRanges[id] + groupOffsets[id];
				}
			}
			if (!groupingSupport.BC)
			{
				SortLayer(l2, positions, positionComparer);
			}
			else
			{
				groupingSupport.IE(l2, index, sortKeys, positions, true);
			}
			if (transpositionEnabled && (!groupingSupport.BC || transposeInGroups))
			{
				SortLayerEdges(l2, aboveComparer, null);
				TransposeLayer(l2, true, false, positions);
				SortLayerEdges(l1, null, belowDataComparer);
			}
		}

		/// <summary>
		/// Mirror of XS: reorders layers[index] against the layer after it (index + 1) using
		/// outgoing edges, and checks only the crossings below.
		/// </summary>
		internal virtual void BC(MBE[] layers, int index, int[] positions)
		{
			MBE l1 = layers[index + 1];
			MBE l2 = layers[index];
			int n1 = l1.Count;
			int n2 = l2.Count;
			float pivotBary = 1.0f;
			for (QEE em = l2.LE; em != null; em = em.T())
			{
				KSE k = (KSE) em.K;
				int i = k.U;
				switch (weightingMode)
				{
					case BarycenterWeighting:
						sortKeys[i] = ComputeBarycenter(k, n2, true, n1, positions);
						break;
					case MedianWeighting:
						sortKeys[i] = ComputeMedian(k, n2, true, n1, positions);
						break;
				}
				sortKeys[i] += (float) positions[i] / (float) (n1 * 200);
				if (PS != null)
				{
					int iPos = PS[i];
					if (iPos >= 0)
					{
						sortKeys[i] += (iPos + 1) * ((n1 + 1) * 2);
					}
					else
					{
						sortKeys[i] = 2f * sortKeys[i] * (LS[index] + 1);
					}
				}
				if (pivotBary < sortKeys[i])
				{
					pivotBary = sortKeys[i];
				}
			}
			if (constraintHandler != null)
			{
				for (QEE e = l2.LE; e != null; e = e.T())
				{
					int id = ((KSE) e.K).U;
					sortKeys[id] = sortKeys[id] / pivotBary * groupRanges[id] + groupOffsets[id];
				}
			}
			if (!groupingSupport.BC)
			{
				SortLayer(l2, positions, positionComparer);
			}
			else
			{
				groupingSupport.IE(l2, index, sortKeys, positions, false);
			}
			if (transpositionEnabled && (!groupingSupport.BC || transposeInGroups))
			{
				SortLayerEdges(l2, null, belowComparer);
				TransposeLayer(l2, false, true, positions);
				SortLayerEdges(l1, aboveDataComparer, null);
			}
		}

		/// <summary>
		/// Collects one value per neighbour in the adjacent layer: the position, ±0.3 for side -1
		/// or 1, plus rank·0.01. With one neighbour it returns that value, with two the mean. With
		/// an even count above two it returns a weighted median that leans toward the tighter half.
		/// </summary>
		private float ComputeMedian(KSE node, int ownLayerSize, bool below, int otherLayerSize, int[] positions)
		{
			int i = 0;
			if (below)
			{
				for (ABE e = node.AE; e != null; e = e.SE)
				{
					float bary = positions[e.G.U];
					if (secondSides != null)
					{
						int id = e.U;
						switch (secondSides[id])
						{
							case -1:
								bary -= .3f;
								break;
							case 1:
								bary += .3f;
								break;
						}
						bary += secondRanks[id] * .01f;
					}
					valueBuffer[i] = bary;
					i++;
				}
			}
			else
			{
				for (ABE e = node.IE; e != null; e = e.CE)
				{
					int sourceIndex = e.O.U;
					float bary;
					if (layerIndices[sourceIndex] >= 0)
					{
						bary = positions[sourceIndex];
					}
					else
					{
						// The incoming path maps a dummy source to the far node of its same-layer
						// edge. The outgoing path uses the target's position directly.
						KSE k = e.SE == null ? e.NE.G : e.SE.G;
						bary = positions[k.U];
					}
					if (firstSides != null)
					{
						int id = e.U;
						switch (firstSides[id])
						{
							case -1:
								bary -= .3f;
								break;
							case 1:
								bary += .3f;
								break;
						}
						bary += firstRanks[id] * .01f;
					}
					valueBuffer[i] = bary;
					i++;
				}
			}
			// With no neighbours, the node's own position is scaled to the other layer's size:
			// with sizes 5 and 9, position 2 gives 8·2/4 = 4.
			if (i == 0)
			{
				return ((float) ((otherLayerSize - 1) * positions[node.U])) / ((float) (ownLayerSize - 1));
			}
			JVC.S(valueBuffer, 0, i);
			int middle = i >> 1;
			if (i % 2 == 1)
			{
				return valueBuffer[middle];
			}
			if (i == 2)
			{
				return (valueBuffer[0] + valueBuffer[1]) * .5f;
			}
			// lf and rf are the spreads of the lower and upper halves. For values 0, 1, 4, 10: lf
			// = 1 and rf = 6, giving (1·6 + 4·1)/7 ≈ 1.43. When both spreads are 0, the plain mean
			// of the two middle values is used.
			float lf = valueBuffer[middle - 1] - valueBuffer[0];
			float rf = valueBuffer[i - 1] - valueBuffer[middle];
			if (lf == 0f && rf == 0f)
			{
				return (valueBuffer[middle - 1] + valueBuffer[middle]) * .5f;
			}
			return (valueBuffer[middle - 1] * rf + valueBuffer[middle] * lf) / (lf + rf);
		}

		/// <summary>
		/// Averages the neighbour positions over the in-degree or out-degree, with the same ±0.3
		/// side and 0.01 rank adjustments as the median. A same-layer edge contributes the far
		/// node's position scaled to the other layer's size, with the adjustments reversed. A node
		/// with no edges in that direction falls back to its scaled own position.
		/// </summary>
		private float ComputeBarycenter(KSE node, int ownLayerSize, bool below, int otherLayerSize, int[] positions)
		{
			float ret = 0f;
			int div = below ? node.VE : node.FE;
			if (div == 0)
			{
				return ((float) ((otherLayerSize - 1) * positions[node.U])) / ((float) (ownLayerSize - 1));
			}
			if (!below)
			{
				for (ABE e = node.IE; e != null; e = e.CE)
				{
					int sourceIndex = e.O.U;
					if (layerIndices[sourceIndex] >= 0)
					{
						ret += positions[sourceIndex];
						if (firstSides != null)
						{
							int id = e.U;
							switch (firstSides[id])
							{
								case 1:
									ret += 0.3f;
									break;
								case -1:
									ret -= 0.3f;
									break;
							}
							ret += firstRanks[id] * 0.01f;
						}
					}
					else
					{
						// The dummy's sibling edge ends at the far node of the same-layer edge.
						ABE partner = e.SE == null ? e.NE : e.SE;
						ret += ((float) ((otherLayerSize - 1) * positions[partner.G.U])) / ((float) (ownLayerSize - 1));
						if (secondSides != null)
						{
							int id = partner.U;
							switch (secondSides[id])
							{
								case 1:
									ret -= 0.3f;
									break;
								case -1:
									ret += 0.3f;
									break;
							}
							ret -= secondRanks[id] * 0.01f;
						}
					}
				}
			}
			else
			{
				for (ABE e = node.AE; e != null; e = e.SE)
				{
					int targetIndex = e.G.U;
					if (layerIndices[targetIndex] >= 0)
					{
						ret += positions[targetIndex];
						if (secondSides != null)
						{
							int id = e.U;
							switch (secondSides[id])
							{
								case -1:
									ret -= 0.3f;
									break;
								case 1:
									ret += 0.3f;
									break;
							}
							ret += secondRanks[id] * 0.01f;
						}
					}
					else
					{
						ABE partner = e.CE == null ? e.PE : e.CE;
						ret += ((float) ((otherLayerSize - 1) * positions[partner.O.U])) / ((float) (ownLayerSize - 1));
						if (firstSides != null)
						{
							int id = partner.U;
							switch (firstSides[id])
							{
								case -1:
									ret += 0.3f;
									break;
								case 1:
									ret -= 0.3f;
									break;
							}
							ret -= firstRanks[id] * 0.01f;
						}
					}
				}
			}
			ret /= div;
			return ret;
		}

		/// <summary>
		/// Numbers the layer's nodes 0, 1, 2 … in list order.
		/// </summary>
		private void AssignPositions(MBE layer, int[] positions)
		{
			int i1 = 0;
			for (QEE em = layer.LE; em != null; em = em.T())
			{
				positions[((KSE) em.K).U] = i1++;
			}
		}

		private void CopyPositions(int[] source, int[] target)
		{
			System.Array.Copy(source, 0, target, 0, source.Length);
		}

		/// <summary>
		/// Copies the saved positions back and reorders every layer's cells to match. The saved
		/// array must hold 0..count-1 within each layer.
		/// </summary>
		private void RestorePositions(int[] saved)
		{
			CopyPositions(saved, positionsInLayer);
			for (int i = 0; i < layerLists.Length; i++)
			{
				ApplyPositions(layerLists[i], positionsInLayer);
			}
		}

		/// <summary>
		/// Places each node into nodeBuffer by its position, then rewrites the cells in that order.
		/// Duplicate or out-of-range positions within a layer would break the rebuilt order.
		/// </summary>
		private void ApplyPositions(MBE layer, int[] positions)
		{
			for (QEE em = layer.LE; em != null; em = em.T())
			{
				KSE k = (KSE) em.K;
				nodeBuffer[positions[k.U]] = k;
			}
			int i = 0;
			for (QEE em = layer.LE; em != null; em = em.T())
			{
				em.K = nodeBuffer[i];
				i++;
			}
		}

		/// <summary>
		/// Sorts the layer's nodes with TLE.Z and the given comparer. It writes them back into the
		/// same cells and renumbers positions from 0.
		/// </summary>
		private void SortLayer(MBE layer, int[] positions, IComparer comparer)
		{
			int i1 = 0;
			for (QEE em = layer.LE; em != null; em = em.T())
			{
				nodeBuffer[i1++] = (KSE) em.K;
			}
			TLE.Z(nodeBuffer, 0, layer.Count, comparer);
			i1 = 0;
			for (QEE em = layer.LE; em != null; em = em.T())
			{
				KSE k = nodeBuffer[i1];
				em.K = k;
				positions[k.U] = i1++;
			}
		}

		/// <summary>
		/// Compares edges by the sort keys of their source nodes, as converted by MAC.S.
		/// </summary>
		private sealed class SourcePositionComparer : IComparer
		{
			private readonly QRE owner;

			public SourcePositionComparer(QRE owner)
			{
				this.owner = owner;
			}

			public int Compare(object a, object b)
			{
				return TLE.I(MAC.S(owner.sortKeys[((ABE) a).O.U]), MAC.S(owner.sortKeys[((ABE) b).O.U]));
			}
		}

		/// <summary>
		/// Compares edges by the sort keys of their target nodes.
		/// </summary>
		private sealed class TargetPositionComparer : IComparer
		{
			private readonly QRE owner;

			public TargetPositionComparer(QRE owner)
			{
				this.owner = owner;
			}

			public int Compare(object a, object b)
			{
				return TLE.I(MAC.S(owner.sortKeys[((ABE) a).G.U]), MAC.S(owner.sortKeys[((ABE) b).G.U]));
			}
		}

		/// <summary>
		/// Descending by class, so nodes of class 1 sort before class 0, and class 0 before class
		/// -1.
		/// </summary>
		private sealed class SideClassComparer : IComparer
		{
			private readonly int[] classes;

			public SideClassComparer(int[] classes)
			{
				this.classes = classes;
			}

			public int Compare(object o1, object o2)
			{
				KSE a = (KSE) o1;
				KSE b = (KSE) o2;
				return TLE.I(classes[b.U], classes[a.U]);
			}
		}

		private sealed class LayerOrderTraversal : UX
		{
			private readonly QEE[] cells;
			private readonly int[] layerNumbers;
			private readonly MBE[] layers;

			public LayerOrderTraversal(QEE[] cells, int[] layerNumbers, MBE[] layers)
			{
				this.cells = cells;
				this.layerNumbers = layerNumbers;
				this.layers = layers;
			}

			/// <summary>
			/// Called for each node the traversal visits. A layer node's cell is moved to the end
			/// of its layer; dummies (stored layer number 0) are skipped.
			/// </summary>
			protected override void BE(KSE node, int depth)
			{
				QEE cell = cells[node.U];
				int layerIndex = layerNumbers[node.U] - 1;
				if (layerIndex >= 0)
				{
					MBE layer = layers[layerIndex];
					layer.ME(cell);
					layer.Z(cell);
				}
			}
		}

		/// <summary>
		/// Ascending by the shared key array, which XS, BC and DS overwrite before each sort.
		/// </summary>
		internal sealed class ARE : IComparer
		{
			internal readonly float[] S;

			internal ARE(float[] keys)
			{
				this.S = keys;
			}

			public int Compare(object o1, object o2)
			{
				return TLE.I(S[((KSE) o1).U], S[((KSE) o2).U]);
			}
		}

		/// <summary>
		/// Orders edges by their S side, then by positive L ranks, then by target position, then by
		/// P side and positive T ranks. A positive rank sorts before a non-positive one, for
		/// example 3 against 0 gives -1, and two positive ranks compare as numbers.
		/// </summary>
		internal sealed class IRE : IComparer
		{
			internal readonly sbyte[] S;
			internal readonly sbyte[] P;
			internal readonly int[] L;
			internal readonly int[] T;
			internal readonly int[] R;

			internal IRE(int[] positions, sbyte[] sides, int[] ranks, sbyte[] otherSides, int[] otherRanks)
			{
				this.R = positions;
				this.S = sides;
				this.P = otherSides;
				this.L = ranks;
				this.T = otherRanks;
			}

			public int Compare(object o1, object o2)
			{
				ABE first = (ABE) o1;
				ABE second = (ABE) o2;
				int firstIndex = first.U;
				int secondIndex = second.U;
				int result = TLE.I(S[firstIndex], S[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstRank = L[firstIndex];
				int secondRank = L[secondIndex];
				if (firstRank > 0)
				{
					return secondRank <= 0 ? -1 : TLE.I(firstRank, secondRank);
				}
				if (secondRank > 0)
				{
					return 1;
				}
				result = TLE.I(R[first.G.U], R[second.G.U]);
				if (result != 0)
				{
					return result;
				}
				result = TLE.I(P[firstIndex], P[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstOtherRank = T[firstIndex];
				int secondOtherRank = T[secondIndex];
				if (firstOtherRank > 0)
				{
					return secondOtherRank <= 0 ? -1 : TLE.I(firstOtherRank, secondOtherRank);
				}
				if (secondOtherRank > 0)
				{
					return 1;
				}
				return 0;
			}
		}

		/// <summary>
		/// Mirror of IRE: P side and T ranks first, then source position, then S side and L ranks,
		/// with the same rule for positive ranks.
		/// </summary>
		internal class ZRE : IComparer
		{
			internal readonly sbyte[] S;
			internal readonly sbyte[] P;
			internal readonly int[] L;
			internal readonly int[] T;
			internal readonly int[] R;

			internal ZRE(int[] positions, sbyte[] sides, int[] ranks, sbyte[] otherSides, int[] otherRanks)
			{
				this.R = positions;
				this.S = sides;
				this.P = otherSides;
				this.L = ranks;
				this.T = otherRanks;
			}

			public virtual int Compare(object o1, object o2)
			{
				ABE first = (ABE) o1;
				ABE second = (ABE) o2;
				int firstIndex = first.U;
				int secondIndex = second.U;
				int result = TLE.I(P[firstIndex], P[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstRank = T[firstIndex];
				int secondRank = T[secondIndex];
				if (firstRank > 0)
				{
					return secondRank <= 0 ? -1 : TLE.I(firstRank, secondRank);
				}
				if (secondRank > 0)
				{
					return 1;
				}
				result = TLE.I(R[first.O.U], R[second.O.U]);
				if (result != 0)
				{
					return result;
				}
				result = TLE.I(S[firstIndex], S[secondIndex]);
				if (result != 0)
				{
					return result;
				}
				int firstOtherRank = L[firstIndex];
				int secondOtherRank = L[secondIndex];
				if (firstOtherRank > 0)
				{
					return secondOtherRank <= 0 ? -1 : TLE.I(firstOtherRank, secondOtherRank);
				}
				if (secondOtherRank > 0)
				{
					return 1;
				}
				return 0;
			}
		}
	}
}
