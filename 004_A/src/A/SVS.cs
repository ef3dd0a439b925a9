/*
 * Routes edges whose two end nodes lie in the same layer of a layered drawing, in phases that
 * share state through this object's fields. S() collects these edges, S(int) gives each one a
 * helper node in the layer below and above, and L(MBE) later removes those helpers and empty
 * border layers. P(MBE) picks a port side for each edge end, files the edge into a per-node XFS
 * record in nodeSetData, and creates corner nodes. S(KSE, XFS) sorts those lists with
 * EdgeComparer, S(MBE) assigns slots and track indices, T(MBE) turns the tracks into bend points,
 * and L() releases the data. The sort needs the comparer built by P(MBE), S(MBE) needs the XFS
 * records from P(MBE), and T(MBE) reads the EdgeData that S(MBE) fills.
 */
using System.Collections;
using Tuple = zaldaNia.jalsaTro.Algorithms.Util.Tuple;

namespace A
{
	/// <summary>
	/// Supports edges whose end nodes lie in the same layer. Helper nodes are inserted
	/// into the neighbouring layers, the port sides and the order of the edges at each
	/// node are determined, and the final routes are built from tracks above and below
	/// the layer.
	/// </summary>
	internal class SVS
	{
		/// <summary>
		/// Bend point lists per edge, created on demand by GetBends. T(MBE) empties it before each
		/// layer and once more at the end, so it only holds points for the layer being written.
		/// </summary>
		private IVC bendLists;
		/// <summary>
		/// Stays null until S() runs. T() treats null or empty as "nothing to do", and most phases
		/// return at once in that case.
		/// </summary>
		private UBE sameLayerEdges;
		/// <summary>
		/// Upper and lower helper nodes created by S(int). L(MBE) deletes them from the graph.
		/// </summary>
		private VSE helperNodes;
		private FZE graph;
		private IEE layerIds;
		/// <summary>
		/// Nodes with a non-null entry are left out of the predecessor chains that P(MBE) builds.
		/// </summary>
		private IEE nodeMarks;
		/// <summary>
		/// Marks the corner nodes that P(MBE) creates. L(KSE) reads it, and L() disposes it through
		/// the graph.
		/// </summary>
		private IEE cornerNodeMarks;
		/// <summary>
		/// Per-node XFS record, created lazily in P(MBE) for each end node of a same-layer edge. A
		/// missing entry means the node takes no part in same-layer routing.
		/// </summary>
		private IEE nodeSetData;
		private IEE nodeTypes;
		/// <summary>
		/// EdgeData per edge. S(MBE) recreates it, and AddSideBends and AddCornerBends read it
		/// later without a null check, so T(MBE) must run after S(MBE).
		/// </summary>
		private IVC edgeData;
		private EdgeComparer comparer;
		private MBE layerDescriptors;
		private IEE helperNodeDescriptors;
		private XBE edgeDescriptorMap;
		private OBE edgeDescriptorSource;
		private OBE edgeIds;
		private double edgeDistance;
		private XBE sourcePortCandidates;
		private XBE targetPortCandidates;
		private bool assignUndefinedSides;
		/// <summary>
		/// Spacing between tracks. Track indices are multiplied by it to get y offsets, and it also
		/// sizes the corner nodes and the space reserved above and below a layer.
		/// </summary>
		internal double D = 20d;

		/// <summary>
		/// Only bendLists is created here; the other maps are kept as given. sameLayerEdges stays
		/// null, so T() reports false until S() has run.
		/// </summary>
		internal SVS(FZE layering, IEE nodeTypes, IEE layerIds, MBE layerDescriptors, IEE nodeMarks, XBE portConstraints, XBE sourcePortCandidates, XBE targetPortCandidates)
		{
			bendLists = new VAC();
			this.nodeTypes = nodeTypes;
			graph = layering;
			this.layerDescriptors = layerDescriptors;
			this.layerIds = layerIds;
			this.nodeMarks = nodeMarks;
			this.sourcePortCandidates = sourcePortCandidates;
			this.targetPortCandidates = targetPortCandidates;
		}

		/// <summary>
		/// G and W tag the lower and upper helper nodes. Each tag is paired with the edge id in
		/// helperNodeDescriptors.
		/// </summary>
		internal static readonly string G = "LowerSameLayerEdgeSupport";
		internal static readonly string W = "UpperSameLayerEdgeSupport";

		#region Main interface

		/// <summary>
		/// Specifies whether undefined port sides of same-layer edges get a side assigned.
		/// </summary>
		public virtual void S(bool enabled)
		{
			// Only takes effect in P(MBE) when both port candidate maps are present and the two
			// edge ends are not neighbours in their layer.
			assignUndefinedSides = enabled;
		}

		/// <summary>
		/// S(int) reads edgeIds only when nodeDescriptors is non-null, so a caller that passes
		/// descriptors must also pass edgeIds. L() clears all four references.
		/// </summary>
		public virtual void S(IEE nodeDescriptors, OBE edgeDescriptorSource, XBE edgeDescriptorMap, OBE edgeIds)
		{
			helperNodeDescriptors = nodeDescriptors;
			this.edgeDescriptorMap = edgeDescriptorMap;
			this.edgeDescriptorSource = edgeDescriptorSource;
			this.edgeIds = edgeIds;
		}

		/// <summary>
		/// Specifies the distance between the tracks of the routed edges.
		/// </summary>
		public virtual void P(double distance)
		{
			D = distance;
		}

		public virtual bool T()
		{
			// True only after S() has found at least one same-layer edge.
			return sameLayerEdges != null && sameLayerEdges.Count > 0;
		}

		/// <summary>
		/// Collects and hides all edges that connect nodes of the same layer.
		/// </summary>
		public virtual void S()
		{
			sameLayerEdges = new UBE();
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				// An edge counts as same-layer exactly when both of its end nodes have the same
				// layer id.
				if (layerIds.J(edge.O) == layerIds.J(edge.G))
				{
					sameLayerEdges.EE(edge);
					graph.YE(edge);
				}
				edges.G();
			}
		}

		/// <summary>
		/// Restores the hidden same-layer edges and clears their paths.
		/// </summary>
		public virtual void R()
		{
			if (!T())
			{
				return;
			}
			for (QEE cell = sameLayerEdges.LE; cell != null; cell = cell.T())
			{
				// Each edge goes back into the graph before its path is cleared, so later bend
				// output starts from an empty path.
				graph.OE((ABE)cell.K);
				graph.ZC(cell.K).V();
			}
		}

		public virtual UBE P()
		{
			return sameLayerEdges;
		}

		/// <summary>
		/// Inserts a helper node below and above each same-layer edge and adds layers
		/// where needed. Returns the new number of layers.
		/// </summary>
		public virtual int S(int layerCount)
		{
			if (!T())
			{
				return layerCount;
			}
			helperNodes = new VSE();
			// The range starts at the current layers 0..layerCount-1, so the returned count never
			// drops below layerCount.
			int minLayer = 0;
			int maxLayer = layerCount - 1;
			for (QEE cell = sameLayerEdges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				KSE source = edge.O;
				KSE target = edge.G;
				// The lower helper is a 1 by 1 node one layer below the edge, and both end nodes
				// get an edge into it.
				KSE lower = graph.IE();
				if (helperNodeDescriptors != null)
				{
					helperNodeDescriptors.H(lower, Tuple.S(G, edgeIds.Q(edge)));
				}
				nodeTypes.H(lower, VPE.CE);
				graph.TN(lower, 1d, 1d);
				int layer = layerIds.J(source);
				layerIds.G(lower, layer + 1);
				graph.ZE(source, lower);
				graph.ZE(target, lower);
				helperNodes.M(lower);
				// The upper helper sits one layer above, with edges from it into both end nodes.
				// Each pair of end nodes thus shares one node in each neighbouring layer.
				KSE upper = graph.IE();
				nodeTypes.H(upper, VPE.CE);
				if (helperNodeDescriptors != null)
				{
					helperNodeDescriptors.H(upper, Tuple.S(W, edgeIds.Q(edge)));
				}
				graph.TN(upper, 1d, 1d);
				layerIds.G(upper, layer - 1);
				graph.ZE(upper, source);
				graph.ZE(upper, target);
				helperNodes.M(upper);
				minLayer = System.Math.Min(minLayer, layer - 1);
				maxLayer = System.Math.Max(maxLayer, layer + 1);
			}
			// When an edge lies in layer 0, its upper helper gets layer -1 and minLayer becomes
			// -1. One "UpperSameLayerEdgeLayer" descriptor numbered 1 is added, every node's layer
			// id rises by 1, and maxLayer rises by 1 as well.
			if (minLayer < 0)
			{
				for (int index = -1; index >= minLayer; index--)
				{
					layerDescriptors.V(Tuple.S("UpperSameLayerEdgeLayer", -index));
				}
				REE nodes = graph.IS();
				while (nodes.O)
				{
					int shifted = layerIds.J(nodes.RE) - minLayer;
					layerIds.G(nodes.RE, shifted);
					nodes.G();
				}
				maxLayer -= minLayer;
			}
			// With layerCount 3 and an edge in layer 2, maxLayer becomes 3 and the result is 4.
			// Descriptors tagged "LowerSameLayerEdgeLayer", numbered from 1, are appended until
			// the descriptor count reaches 4.
			layerCount = maxLayer + 1;
			int added = 1;
			while (layerDescriptors.Count < layerCount)
			{
				layerDescriptors.I(Tuple.S("LowerSameLayerEdgeLayer", added++));
			}
			return layerCount;
		}

		#endregion

		#region Port sides and edge order

		/// <summary>
		/// Gives the default value of rightSide in P(MBE). It is true when the source's U flag is
		/// set. When the source has O, G or W set, it follows the target's U flag. Otherwise it is
		/// false.
		/// </summary>
		private bool PrefersOtherSide(RHE source, RHE target)
		{
			if (source.U)
			{
				return true;
			}
			if (source.O || source.G || source.W)
			{
				return target.U;
			}
			return false;
		}

		/// <summary>
		/// Source-end candidate for an edge. A given sourcePortCandidates map wins even when it has
		/// no entry for the edge; otherwise the graph's VHE.S provider is used. A missing entry or
		/// provider yields RHE.PE(default(DME), false), so callers never get null.
		/// </summary>
		internal virtual RHE K(ABE edge)
		{
			if (sourcePortCandidates != null)
			{
				RHE candidate = (RHE)sourcePortCandidates.Q(edge);
				if (candidate == null)
				{
					return RHE.PE(default(DME), false);
				}
				return candidate;
			}
			OBE provider = graph.RE(VHE.S);
			if (provider != null)
			{
				RHE candidate = (RHE)provider.Q(edge);
				if (candidate == null)
				{
					return RHE.PE(default(DME), false);
				}
				return candidate;
			}
			return RHE.PE(default(DME), false);
		}

		/// <summary>
		/// Target-end counterpart of K(ABE). It uses targetPortCandidates or the graph's VHE.P
		/// provider, with the same default when nothing is found.
		/// </summary>
		internal virtual RHE R(ABE edge)
		{
			if (targetPortCandidates != null)
			{
				RHE candidate = (RHE)targetPortCandidates.Q(edge);
				if (candidate == null)
				{
					return RHE.PE(default(DME), false);
				}
				return candidate;
			}
			OBE provider = graph.RE(VHE.P);
			if (provider != null)
			{
				RHE candidate = (RHE)provider.Q(edge);
				if (candidate == null)
				{
					return RHE.PE(default(DME), false);
				}
				return candidate;
			}
			return RHE.PE(default(DME), false);
		}

		/// <summary>
		/// Removes the helper nodes and empty border layers and renumbers the layers.
		/// </summary>
		public virtual void L(MBE layers)
		{
			if (!T() || helperNodes == null || helperNodes.G)
			{
				return;
			}
			// Helper nodes are deleted from the graph first. The layer walk below then drops every
			// node for which graph.PS returns false.
			for (QEE cell = helperNodes.LE; cell != null; cell = cell.T())
			{
				graph.QE((KSE)cell.K);
			}
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				VSE layer = (VSE)layerCell.K;
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					if (!graph.PS((KSE)nodeCell.K))
					{
						layer.ME(nodeCell);
					}
				}
			}
			// When the layer reached through CE is empty, the tail layer and the tail descriptor
			// are removed. Indices of the remaining layers do not change, so no renumbering is
			// needed.
			if (((MBE)layers.CE).G)
			{
				layers.ME(layers.TE);
				layerDescriptors.ME(layerDescriptors.TE);
			}
			// Removing the head layer shifts every later layer down by one, so all node layer ids
			// are rewritten from 0.
			if (((MBE)layers.W).G)
			{
				layers.ME(layers.LE);
				layerDescriptors.ME(layerDescriptors.LE);
				int index = 0;
				QEE layerCell = layers.LE;
				while (layerCell != null)
				{
					VSE layer = (VSE)layerCell.K;
					// The index is boxed once per layer and shared by all of that layer's nodes.
					object boxedIndex = index;
					for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
					{
						layerIds.H(nodeCell.K, boxedIndex);
					}
					layerCell = layerCell.T();
					index++;
				}
			}
		}

		/// <summary>
		/// Assigns the port sides of the same-layer edges and inserts nodes that reserve
		/// space for edges leaving a node towards the lower right corner.
		/// </summary>
		internal virtual void P(MBE layers)
		{
			if (!T())
			{
				return;
			}
			nodeSetData = graph.XS();
			// Both maps are arrays sized by graph.XE. positions holds each node's 0-based index
			// within its own layer, and EdgeComparer later uses it as its ordering.
			IEE predecessors = TJC.S(new KSE[graph.XE]);
			IEE positions = TJC.S(new int[graph.XE]);
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				VSE layer = (VSE)layerCell.K;
				int position = 0;
				QEE nodeCell = layer.LE;
				while (nodeCell != null)
				{
					positions.G(nodeCell.K, position);
					nodeCell = nodeCell.T();
					position++;
				}
			}
			// link each regular node to the regular node before it in its layer
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				VSE layer = (VSE)layerCell.K;
				REE nodes = layer.OS();
				if (nodes.O)
				{
					KSE previous = nodes.RE;
					// Leading marked nodes are skipped, and previous ends at the first unmarked
					// node, which gets no predecessor. Marked nodes in between are passed over, so
					// for a layer [a, m, b] with m marked, b's predecessor is a.
					while (nodes.O)
					{
						previous = nodes.RE;
						if (nodeMarks.Q(previous) == null)
						{
							break;
						}
						nodes.G();
					}
					if (nodes.O)
					{
						nodes.G();
						while (nodes.O)
						{
							KSE next = nodes.RE;
							if (nodeMarks.Q(next) == null)
							{
								predecessors.H(next, previous);
								previous = next;
							}
							nodes.G();
						}
					}
				}
			}
			for (QEE cell = sameLayerEdges.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				RHE sourceCandidate = K(edge);
				RHE targetCandidate = R(edge);
				// rightSide is only the starting guess. The weight comparison below may replace
				// it.
				bool rightSide = PrefersOtherSide(sourceCandidate, targetCandidate);
				// The XFS record for each end node is created on first use from that node's
				// bounds.
				XFS sourceInfo = (XFS)nodeSetData.Q(edge.O);
				if (sourceInfo == null)
				{
					sourceInfo = new XFS(graph.IC(edge.O));
					nodeSetData.H(edge.O, sourceInfo);
				}
				XFS targetInfo = (XFS)nodeSetData.Q(edge.G);
				if (targetInfo == null)
				{
					targetInfo = new XFS(graph.IC(edge.G));
					nodeSetData.H(edge.G, targetInfo);
				}
				// The two ends are adjacent when one directly follows the other in the predecessor
				// chain, so no regular node lies between them.
				bool adjacent = predecessors.Q(edge.O) == (object)edge.G || predecessors.Q(edge.G) == (object)edge.O;
				bool sourceFirst = positions.J(edge.O) < positions.J(edge.G);
				bool direct;
				// direct is true only for adjacent ends. If the source comes first, the source
				// candidate must be default or T and the target candidate default or R. If the
				// target comes first, the roles of T and R swap.
				if (sourceFirst)
				{
					bool facing = false;
					if (adjacent && (sourceCandidate.J == default(DME) || sourceCandidate.J == DME.T))
					{
						if (targetCandidate.J != default(DME))
						{
							facing = targetCandidate.J == DME.R;
						}
						else
						{
							facing = true;
						}
					}
					direct = facing;
				}
				else
				{
					bool facing = false;
					if (adjacent && (sourceCandidate.J == default(DME) || sourceCandidate.J == DME.R))
					{
						if (targetCandidate.J != default(DME))
						{
							facing = targetCandidate.J == DME.T;
						}
						else
						{
							facing = true;
						}
					}
					direct = facing;
				}
				int sourceSide;
				int targetSide;
				// This branch is taken when undefined sides may be assigned (flag on, ends not
				// adjacent, both maps present, at least one side default), or when both candidates
				// are T or R. It walks the nodes between the ends to choose the side whose summed
				// weight is smaller.
				if ((assignUndefinedSides && !adjacent && sourcePortCandidates != null && targetPortCandidates != null && (sourceCandidate.J == default(DME) || targetCandidate.J == default(DME))) || ((sourceCandidate.J == DME.T || sourceCandidate.J == DME.R) && (targetCandidate.J == DME.T || targetCandidate.J == DME.R)))
				{
					int leftWeight = 0;
					int rightWeight = 0;
					KSE first;
					KSE last;
					// The walk goes backwards through predecessors from first, counts first, and
					// stops before last, so last must be reachable from first. Example: for order
					// s, x, t with both sides default, first is x and last is s, so only x's FE
					// and VE are counted.
					if (sourceFirst)
					{
						if (targetCandidate.J == DME.T)
						{
							first = edge.G;
						}
						else
						{
							first = (KSE)predecessors.Q(edge.G);
						}
						if (sourceCandidate.J == DME.R)
						{
							last = (KSE)predecessors.Q(edge.O);
						}
						else
						{
							last = edge.O;
						}
					}
					else
					{
						if (sourceCandidate.J == DME.T)
						{
							first = edge.O;
						}
						else
						{
							first = (KSE)predecessors.Q(edge.O);
						}
						if (targetCandidate.J == DME.R)
						{
							last = (KSE)predecessors.Q(edge.G);
						}
						else
						{
							last = edge.G;
						}
					}
					while (first != last)
					{
						leftWeight += first.FE;
						rightWeight += first.VE;
						first = (KSE)predecessors.Q(first);
					}
					// Ties keep rightSide false, unless the source side is being assigned. In that
					// case a tie picks the right side exactly when the target candidate is L.
					rightSide = rightWeight < leftWeight;
					if (sourceCandidate.J == default(DME))
					{
						if (rightWeight == leftWeight)
						{
							rightSide = targetCandidate.J == DME.L;
						}
						sourceSide = rightSide ? 2 : 0;
						// The chosen side is written back into sourcePortCandidates. Later calls
						// to K(edge), in the comparer and in AddCornerSegments, therefore see the
						// assigned side instead of the default.
						sourcePortCandidates.H(edge, RHE.PE(rightSide ? DME.L : DME.P));
					}
					else
					{
						// The fallback passed to LLS.S is 1 or 3 for a direct edge, depending on
						// which end comes first, and 2 or 0 from rightSide otherwise.
						sourceSide = LLS.S((sbyte)sourceCandidate.J, direct ? (sourceFirst ? 1 : 3) : (rightSide ? 2 : 0));
					}
					if (targetCandidate.J == default(DME))
					{
						// A target side left undefined follows the source's P or L, so both ends
						// of the edge land on matching sides. Otherwise rightSide is used.
						if (sourceCandidate.J == DME.P)
						{
							rightSide = false;
						}
						else if (sourceCandidate.J == DME.L)
						{
							rightSide = true;
						}
						targetSide = rightSide ? 2 : 0;
						targetPortCandidates.H(edge, RHE.PE(rightSide ? DME.L : DME.P));
					}
					else
					{
						targetSide = LLS.S((sbyte)targetCandidate.J, direct ? (sourceFirst ? 3 : 1) : (rightSide ? 2 : 0));
					}
				}
				else
				{
					sourceSide = LLS.S((sbyte)sourceCandidate.J, direct ? (sourceFirst ? 1 : 3) : (rightSide ? 2 : 0));
					targetSide = LLS.S((sbyte)targetCandidate.J, direct ? (sourceFirst ? 3 : 1) : (rightSide ? 2 : 0));
				}
				// The two sides count as opposite only when one is 0 and the other is 2. XOR 2
				// together with OR 2 allows exactly the pairs (0,2) and (2,0).
				bool opposite = ((sourceSide ^ targetSide) == 2) && ((sourceSide | targetSide) == 2);
				if (opposite)
				{
					if (sourceFirst)
					{
						targetInfo.reversedCounts[1]++;
						targetInfo.sideCounts[targetSide == 0 ? 0 : 3]++;
					}
					else
					{
						targetInfo.reversedCounts[0]++;
						targetInfo.sideCounts[targetSide == 0 ? 1 : 2]++;
					}
				}
				// Each end uses the direct list only for odd sides 1 and 3. lower is !sourceFirst
				// at the source end and sourceFirst at the target end.
				AddToSide(sourceInfo, edge, sourceSide, direct && (sourceSide & 1) == 1, rightSide, !sourceFirst);
				AddToSide(targetInfo, edge, targetSide, direct && (targetSide & 1) == 1, rightSide, sourceFirst);
			}
			comparer = new EdgeComparer(this, positions);
			cornerNodeMarks = graph.XS();
			int layerIndex = 0;
			QEE current = layers.LE;
			while (current != null)
			{
				VSE layer = (VSE)current.K;
				// The walk starts at each layer's second cell, so the first node of a layer never
				// gets a corner node.
				for (QEE nodeCell = layer.LE.T(); nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					XFS info = S(node);
					if (info != null)
					{
						UBE cornerEdges = info.K(3).M;
						if (cornerEdges.Count > 0)
						{
							KSE cornerNode = graph.IE();
							info.helperNodes[1] = cornerNode;
							int amount = cornerEdges.Count;
							layerIds.G(cornerNode, layerIndex);
							layer.J(cornerNode, nodeCell);
							// Example with D = 20, two edges and no paths: the width is 40 + 20 +
							// 0 = 60. The height is 0.5, and the node shares the layer index of
							// its owner.
							graph.TN(cornerNode, 2d * D + D * (amount - 1) + MaxPathWidth(cornerEdges), 0.5);
							cornerNodeMarks.U(cornerNode, true);
						}
					}
				}
				current = current.T();
				layerIndex++;
			}
		}

		/// <summary>
		/// Sorts the edges of every side of the given node.
		/// </summary>
		internal virtual void S(KSE node, XFS info)
		{
			// The codes are 3 × side, plus 0 for the L list or plus 2 for the R list. The direct
			// lists are not given to the comparer; only K(3)'s list goes to WE.
			comparer.Init(node, 0);
			info.L(0).M.XE((IComparer)comparer);
			comparer.Init(node, 2);
			info.R(0).M.XE((IComparer)comparer);
			comparer.Init(node, 3);
			info.L(1).M.XE((IComparer)comparer);
			comparer.Init(node, 5);
			info.R(1).M.XE((IComparer)comparer);
			comparer.Init(node, 6);
			info.L(2).M.XE((IComparer)comparer);
			comparer.Init(node, 8);
			info.R(2).M.XE((IComparer)comparer);
			comparer.Init(node, 9);
			info.L(3).M.XE((IComparer)comparer);
			comparer.Init(node, 11);
			info.R(3).M.XE((IComparer)comparer);
			info.K(3).M.WE();
		}

		/// <summary>
		/// Direct edges go to the K(side) list. For sides 0 and 2 the L or R list is picked by
		/// lower, mirrored between the two sides. For sides 1 and 3 it is picked by rightSide, also
		/// mirrored.
		/// </summary>
		private void AddToSide(XFS info, ABE edge, int side, bool direct, bool rightSide, bool lower)
		{
			if (direct)
			{
				info.K(side).M.M(edge);
				return;
			}
			switch (side)
			{
				case 2:
					if (lower)
					{
						info.R(2).M.M(edge);
					}
					else
					{
						info.L(2).M.M(edge);
					}
					break;
				case 1:
					if (rightSide)
					{
						info.R(1).M.M(edge);
					}
					else
					{
						info.L(1).M.M(edge);
					}
					break;
				case 0:
					if (lower)
					{
						info.L(0).M.M(edge);
					}
					else
					{
						info.R(0).M.M(edge);
					}
					break;
				case 3:
					if (rightSide)
					{
						info.L(3).M.M(edge);
					}
					else
					{
						info.R(3).M.M(edge);
					}
					break;
			}
		}

		/// <summary>
		/// Computes the largest width required by the paths of the given edges.
		/// </summary>
		private double MaxPathWidth(UBE edges)
		{
			double max = 0d;
			YBE it = edges.DS();
			while (it.O)
			{
				max = System.Math.Max(max, PathWidth(it.PE));
				it.G();
			}
			return max;
		}

		/// <summary>
		/// Sums the HE of each path element and adds 10 for each gap between them. Two elements of
		/// 30 and 20 give 60. With no provider or an empty path the result is 0.
		/// </summary>
		private double PathWidth(ABE edge)
		{
			ZDE[] path = GetPath(edge);
			if (path != null && path.Length != 0)
			{
				double size = 0d;
				for (int i = 0; i < path.Length; i++)
				{
					size += path[i].L.HE;
				}
				size += 10 * (path.Length - 1);
				return size;
			}
			return 0d;
		}

		private ZDE[] GetPath(ABE edge)
		{
			// The path comes from the graph's JDE.S provider. The result is null when that
			// provider is absent.
			OBE provider = graph.RE(JDE.S);
			if (provider == null)
			{
				return null;
			}
			return (ZDE[])provider.Q(edge);
		}

		/// <summary>
		/// True only for corner nodes created by P(MBE), and only until L() disposes the marks.
		/// </summary>
		internal virtual bool L(KSE node)
		{
			if (cornerNodeMarks == null)
			{
				return false;
			}
			return cornerNodeMarks.M(node);
		}

		internal virtual bool P(KSE node)
		{
			return nodeSetData != null && nodeSetData.Q(node) != null;
		}

		internal virtual XFS S(KSE node)
		{
			if (nodeSetData == null)
			{
				return null;
			}
			return (XFS)nodeSetData.Q(node);
		}

		#endregion

		#region Tracks and bends

		/// <summary>
		/// Creates the EdgeData on first request, so the first pass in S(MBE) guarantees an entry
		/// for every listed edge.
		/// </summary>
		private EdgeData GetEdgeData(ABE edge)
		{
			EdgeData data = (EdgeData)edgeData.M(edge);
			if (data == null)
			{
				data = new EdgeData();
				edgeData.D(edge, data);
			}
			return data;
		}

		/// <summary>
		/// Assigns the tracks above and below each layer and reserves the space they need.
		/// </summary>
		public virtual void S(MBE layers)
		{
			if (!T())
			{
				return;
			}
			edgeData = new VAC();
			// Both track sets are reused for every layer. J resets them to a range 90000 to 100000
			// away from the layer's P and L values.
			UYE upperTracks = new UYE(0d, 0d);
			UYE lowerTracks = new UYE(0d, 0d);
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				LLS.CLS layerInfo = (LLS.CLS)layerCell.K;
				VSE layer = layerInfo.S;
				upperTracks.J(layerInfo.P - 100000d, layerInfo.P - 90000d, COE.P);
				lowerTracks.J(layerInfo.L + 90000d, layerInfo.L + 100000d, COE.P);
				IVC sourcePoints = new VAC();
				// In the first pass, every node of the layer gets slots and stored source points
				// before any segment is added. Segments are added at the target end and need the
				// source point already stored for the other end.
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					XFS info = S(node);
					if (info == null)
					{
						continue;
					}
					info.S(graph.IC(node));
					AssignSlots(node, info.L(1), sourcePoints);
					AssignSlots(node, info.R(1), sourcePoints);
					AssignSlots(node, info.L(3), sourcePoints);
					AssignSlots(node, info.R(3), sourcePoints);
					StoreSourcePoints(node, info.L(0), sourcePoints);
					StoreSourcePoints(node, info.K(0), sourcePoints);
					StoreSourcePoints(node, info.R(0), sourcePoints);
					StoreSourcePoints(node, info.L(2), sourcePoints);
					StoreSourcePoints(node, info.K(2), sourcePoints);
					StoreSourcePoints(node, info.R(2), sourcePoints);
				}
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					XFS info = S(node);
					if (info == null)
					{
						continue;
					}
					FQE bounds = graph.IC(node);
					// L(1) and R(3) edges use the upper tracks, and R(1) and L(3) edges use the
					// lower ones. For the corner lists, the last two arguments give the port type
					// and the corner side.
					AddStraightSegments(node, info.L(1), sourcePoints, upperTracks);
					AddStraightSegments(node, info.R(1), sourcePoints, lowerTracks);
					AddStraightSegments(node, info.L(3), sourcePoints, lowerTracks);
					AddStraightSegments(node, info.R(3), sourcePoints, upperTracks);
					AddCornerSegments(node, info, info.L(0), sourcePoints, upperTracks, lowerTracks, 2, 3, bounds);
					AddCornerSegments(node, info, info.K(0), sourcePoints, upperTracks, lowerTracks, 2, 1, bounds);
					AddCornerSegments(node, info, info.R(0), sourcePoints, upperTracks, lowerTracks, 2, 1, bounds);
					AddCornerSegments(node, info, info.L(2), sourcePoints, lowerTracks, upperTracks, 1, 1, bounds);
					AddCornerSegments(node, info, info.K(2), sourcePoints, lowerTracks, upperTracks, 1, 1, bounds);
					AddCornerSegments(node, info, info.R(2), sourcePoints, lowerTracks, upperTracks, 1, 3, bounds);
				}
				upperTracks.BE();
				lowerTracks.BE();
				// The reserved space is the track count times D, so 3 tracks with D = 20 give 60.
				// It is written only when at least one track exists.
				if (upperTracks.SE > 0)
				{
					layerInfo.T = D * upperTracks.SE;
				}
				if (lowerTracks.SE > 0)
				{
					layerInfo.R = D * lowerTracks.SE;
				}
				HG upperEdges = upperTracks.O();
				while (upperEdges.I)
				{
					ABE edge = (ABE)upperEdges.Z();
					EdgeData data = (EdgeData)edgeData.M(edge);
					// Each edge's track index is stored in slot 0 for upper tracks and slot 1 for
					// lower tracks. T(MBE) reads these slots.
					data.tracks[0] = upperTracks.CE(edge);
				}
				HG lowerEdges = lowerTracks.O();
				while (lowerEdges.I)
				{
					ABE edge = (ABE)lowerEdges.Z();
					EdgeData data = (EdgeData)edgeData.M(edge);
					data.tracks[1] = lowerTracks.CE(edge);
				}
			}
		}

		private void StoreSourcePoints(KSE node, LLS.SLS side, IVC sourcePoints)
		{
			for (QEE cell = side.M.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				GetEdgeData(edge);
				// The source point is stored unchanged, and only at the source end. The target end
				// needs just an EdgeData entry.
				if (node != edge.G)
				{
					sourcePoints.D(edge, graph.YN(edge));
				}
			}
		}

		private void AssignSlots(KSE node, LLS.SLS side, IVC sourcePoints)
		{
			for (QEE cell = side.M.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				EdgeData data = GetEdgeData(edge);
				if (node != edge.G)
				{
					// At the source end, the slot's x replaces the source point's x while its P
					// coordinate is kept. At the target end only the slot is recorded.
					data.sourceSlot = side.L();
					double x = side.F(0d, data.sourceSlot);
					RY sourcePoint = graph.YN(edge);
					sourcePoints.D(edge, new RY(x, sourcePoint.P));
				}
				else
				{
					data.targetSlot = side.L();
				}
			}
		}

		private void AddStraightSegments(KSE node, LLS.SLS side, IVC sourcePoints, UYE tracks)
		{
			for (QEE cell = side.M.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				// Segments are added only when the loop is at the target end, using the source
				// point stored in the first pass.
				if (node == edge.O)
				{
					continue;
				}
				EdgeData data = (EdgeData)edgeData.M(edge);
				graph.ON(edge);
				RY sourcePoint = (RY)sourcePoints.M(edge);
				FQE targetBounds = graph.IC(edge.G);
				// The target point takes its x from the target slot and its y from the target
				// bounds' K.
				RY targetPoint = new RY(side.F(0d, data.targetSlot), targetBounds.K);
				tracks.H(edge, sourcePoint, targetPoint);
			}
		}

		private void AddCornerSegments(KSE node, XFS info, LLS.SLS side, IVC sourcePoints, UYE sameTracks, UYE otherTracks, sbyte portType, int cornerSide, FQE bounds)
		{
			for (QEE cell = side.M.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				if (node == edge.O)
				{
					continue;
				}
				EdgeData data = (EdgeData)edgeData.M(edge);
				RY targetPoint = graph.ON(edge);
				RY sourcePoint = (RY)sourcePoints.M(edge);
				RHE candidate = K(edge);
				// The test uses the source candidate K(edge) even though this runs at the target
				// end. A match sends the edge to a point on the node's cornerSide list, routes it
				// on the other track set, and records its offset from bounds.R.
				if ((sbyte)candidate.J == portType)
				{
					RY cornerPoint = new RY(info.K(cornerSide).F(0d, info.S(cornerSide)), bounds.K);
					data.offset = cornerPoint.S - bounds.R;
					data.targetSlot = side.L();
					otherTracks.H(edge, sourcePoint, cornerPoint);
				}
				else
				{
					sameTracks.H(edge, sourcePoint, targetPoint);
				}
			}
		}

		private MBE GetBends(ABE edge)
		{
			MBE bends = (MBE)bendLists.M(edge);
			if (bends == null)
			{
				bends = new MBE();
				bendLists.D(edge, bends);
			}
			return bends;
		}

		/// <summary>
		/// Writes the bend points of the same-layer edges and removes the corner nodes.
		/// </summary>
		internal virtual void T(MBE layers)
		{
			if (!T())
			{
				return;
			}
			UYE tracks = new UYE(0d, 0d);
			for (QEE layerCell = layers.LE; layerCell != null; layerCell = layerCell.T())
			{
				LLS.CLS layerInfo = (LLS.CLS)layerCell.K;
				VSE layer = layerInfo.S;
				// A track index t gives y = base + t × D. For example, with P = 100, T = 60, D =
				// 20 and t = 1, y = 60.
				double upperY = layerInfo.P - layerInfo.T;
				double lowerY = layerInfo.L + D;
				bendLists.U();
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					XFS info = S(node);
					if (info == null)
					{
						continue;
					}
					info.S(graph.IC(node));
					AddSideBends(node, info.L(1), upperY, 0);
					AddSideBends(node, info.R(1), lowerY, 1);
					AddSideBends(node, info.L(3), lowerY, 1);
					AddSideBends(node, info.R(3), upperY, 0);
					AddCornerBends(node, info.L(0), upperY, 0);
					AddCornerBends(node, info.K(0), upperY, 0);
					AddCornerBends(node, info.R(0), upperY, 0);
					AddCornerBends(node, info.L(2), lowerY, 1);
					AddCornerBends(node, info.K(2), lowerY, 1);
					AddCornerBends(node, info.R(2), lowerY, 1);
				}
				// Each edge's path is cleared and refilled from the bends collected for this
				// layer.
				HG entries = bendLists.W().HE();
				while (entries.I)
				{
					AAC entry = (AAC)entries.Z();
					NQE path = graph.ZC(entry.F);
					path.V();
					for (QEE pointCell = ((MBE)entry.V).LE; pointCell != null; pointCell = pointCell.T())
					{
						RY point = (RY)pointCell.K;
						path.F(point.S, point.P);
					}
				}
				for (QEE nodeCell = layer.LE; nodeCell != null; nodeCell = nodeCell.T())
				{
					KSE node = (KSE)nodeCell.K;
					XFS info = S(node);
					if (info == null || info.helperNodes[1] == null)
					{
						continue;
					}
					// The tracks are reset to the corner node's inner range, which is its width
					// minus D on each side. Only edges whose two endpoints differ in R get a
					// segment.
					double start = graph.XC(info.helperNodes[1]) + D;
					double width = graph.SN(info.helperNodes[1]) - 2d * D;
					tracks.J(start, start + width, COE.S);
					for (QEE edgeCell = info.K(3).M.LE; edgeCell != null; edgeCell = edgeCell.T())
					{
						ABE edge = (ABE)edgeCell.K;
						RY sourcePoint = graph.YN(edge);
						RY targetPoint = graph.ON(edge);
						if (sourcePoint.R != targetPoint.R)
						{
							tracks.H(edge, sourcePoint, targetPoint);
						}
					}
					tracks.BE();
					for (QEE edgeCell = info.K(3).M.LE; edgeCell != null; edgeCell = edgeCell.T())
					{
						ABE edge = (ABE)edgeCell.K;
						RY sourcePoint = graph.YN(edge);
						RY targetPoint = graph.ON(edge);
						if (sourcePoint.R != targetPoint.R)
						{
							// The edge gets two bends at the assigned x, one at the source's R and
							// one at the target's R.
							double x = tracks.EE(edge);
							graph.ZC(edge).F(x, sourcePoint.R);
							graph.ZC(edge).F(x, targetPoint.R);
						}
					}
					// The corner node is then removed from the graph, together with the layer cell
					// reached by nodeCell.R().
					graph.QE(info.helperNodes[1]);
					layer.ME(nodeCell.R());
				}
			}
			bendLists.U();
		}

		private void AddCornerBends(KSE node, LLS.SLS side, double baseY, int trackIndex)
		{
			for (QEE cell = side.M.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				EdgeData data = (EdgeData)edgeData.M(edge);
				MBE bends = GetBends(edge);
				// When a corner offset is set at the target end, the first bend's y is replaced by
				// the slot value from side.K. The bend at the target's x uses that replaced y.
				double y = baseY + data.tracks[trackIndex] * D;
				if (edge.O != node)
				{
					RY targetPoint = graph.ON(edge);
					if (!double.IsNaN(data.offset))
					{
						double x = graph.IC(edge.G).R + data.offset;
						y = side.K(0d, data.targetSlot);
						bends.M(new RY(x, y));
					}
					bends.M(new RY(targetPoint.S, y));
				}
				else
				{
					RY sourcePoint = graph.YN(edge);
					if (!double.IsNaN(data.offset))
					{
						// The source end also measures the offset from the target node's bounds,
						// because edge.G is used here as well.
						double x = graph.IC(edge.G).R + data.offset;
						bends.V(new RY(x, y));
					}
					bends.V(new RY(sourcePoint.S, y));
				}
			}
		}

		private void AddSideBends(KSE node, LLS.SLS side, double baseY, int trackIndex)
		{
			for (QEE cell = side.M.LE; cell != null; cell = cell.T())
			{
				ABE edge = (ABE)cell.K;
				EdgeData data = (EdgeData)edgeData.M(edge);
				MBE bends = GetBends(edge);
				// The edge gets two bends at the slot's x: one at the track's y and one at the
				// port's y. Target-end bends are added with I, and source-end bends with V.
				double y = baseY + data.tracks[trackIndex] * D;
				if (edge.O != node)
				{
					double x = side.F(0d, data.targetSlot);
					RY targetPoint = graph.ON(edge);
					bends.I(new RY(x, y));
					bends.I(new RY(x, targetPoint.P));
				}
				else
				{
					double x = side.F(0d, data.sourceSlot);
					RY sourcePoint = graph.YN(edge);
					bends.V(new RY(x, y));
					bends.V(new RY(x, sourcePoint.P));
				}
			}
		}

		/// <summary>
		/// Releases the data collected for the same-layer edges.
		/// </summary>
		internal virtual void L()
		{
			comparer = null;
			edgeData = null;
			edgeIds = null;
			edgeDescriptorSource = null;
			helperNodeDescriptors = null;
			edgeDescriptorMap = null;
			sourcePortCandidates = null;
			targetPortCandidates = null;
			// Node maps obtained from graph.XS are handed back through graph.EC, not just dropped.
			if (nodeSetData != null)
			{
				graph.EC(nodeSetData);
				nodeSetData = null;
			}
			if (cornerNodeMarks != null)
			{
				graph.EC(cornerNodeMarks);
				cornerNodeMarks = null;
			}
		}

		public virtual void S(double distance)
		{
			edgeDistance = distance;
		}

		#endregion

		/// <summary>
		/// reversedCounts and sideCounts tally, at an edge's target, the edges whose sides are 0
		/// and 2, split by which end comes first. helperNodes[1] holds the corner node created in
		/// P(MBE).
		/// </summary>
		internal class XFS : LLS.ELS
		{
			internal int[] reversedCounts;
			internal int[] sideCounts;
			internal KSE[] helperNodes;

			public XFS(FQE bounds) : base(bounds)
			{
				reversedCounts = new int[2];
				sideCounts = new int[4];
				helperNodes = new KSE[2];
			}
		}

		/// <summary>
		/// Orders the edges of one side list at one node. Init must be called before each sort, and
		/// order is the positions map from P(MBE).
		/// </summary>
		private class EdgeComparer : IComparer, TLE.GPE
		{
			private KSE currentNode;
			private int side;
			private int offset;
			private int currentIndex;
			private bool reversed;
			private bool alternate;
			private OBE order;
			private readonly SVS owner;

			internal EdgeComparer(SVS owner, OBE order)
			{
				this.owner = owner;
				this.order = order;
			}

			internal virtual void Init(KSE node, int sideCode)
			{
				currentNode = node;
				currentIndex = order.J(currentNode);
				// Code 6 gives side 2, alternate true, offset 2 and reversed true. Codes 1, 4, 7
				// and 10 leave reversed unchanged, but S(KSE, XFS) never passes them.
				side = sideCode / 3;
				alternate = sideCode > 3 && sideCode < 11;
				offset = alternate ? 2 : 0;
				switch (sideCode)
				{
					case 2:
					case 6:
					case 9:
					case 11:
						reversed = true;
						break;
					case 0:
					case 3:
					case 5:
					case 8:
						reversed = false;
						return;
					case 1:
					case 4:
					case 7:
					case 10:
						break;
				}
			}

			public virtual int Compare(object o1, object o2)
			{
				if (reversed)
				{
					object swap = o2;
					o2 = o1;
					o1 = swap;
				}
				ABE first = (ABE)o1;
				ABE second = (ABE)o2;
				KSE firstOther;
				int firstDirection;
				RY firstPoint;
				bool firstTurns;
				if (first.O != currentNode)
				{
					firstOther = first.O;
					RHE candidate = owner.K(first);
					// At the target end, direction and point come from the source candidate and
					// DN. There, "turns" means side and direction are 0 and 2 in either order. At
					// the source end the edge never turns.
					firstDirection = LLS.S((sbyte)candidate.J, offset);
					firstPoint = owner.graph.DN(first);
					firstTurns = (side ^ firstDirection) == 2 && (side | firstDirection) == 2;
				}
				else
				{
					firstOther = first.G;
					RHE candidate = owner.R(first);
					firstDirection = LLS.S((sbyte)candidate.J, offset);
					firstPoint = owner.graph.JN(first);
					firstTurns = false;
				}
				KSE secondOther;
				int secondDirection;
				RY secondPoint;
				bool secondTurns;
				if (second.O != currentNode)
				{
					secondOther = second.O;
					RHE candidate = owner.K(second);
					secondDirection = LLS.S((sbyte)candidate.J, offset);
					secondPoint = owner.graph.DN(second);
					secondTurns = (side ^ secondDirection) == 2 && (side | secondDirection) == 2;
				}
				else
				{
					secondOther = second.G;
					RHE candidate = owner.R(second);
					secondPoint = owner.graph.JN(second);
					secondDirection = LLS.S((sbyte)candidate.J, offset);
					secondTurns = false;
				}
				int firstIndex = order.J(firstOther);
				int secondIndex = order.J(secondOther);
				if (TLE.I(secondIndex, firstIndex) != 0)
				{
					if (secondTurns == firstTurns)
					{
						// Other nodes before the current one map to their distance from it, and
						// nodes at or after it map to int.MaxValue minus their index. With current
						// 5, index 3 gives 2, and indices 7 and 8 give MaxValue-7 and MaxValue-8.
						firstIndex = firstIndex >= currentIndex ? int.MaxValue - firstIndex : currentIndex - firstIndex;
						secondIndex = secondIndex >= currentIndex ? int.MaxValue - secondIndex : currentIndex - secondIndex;
						return TLE.I(firstIndex, secondIndex);
					}
					return firstTurns ^ reversed ? -1 : 1;
				}
				if (secondTurns != firstTurns)
				{
					return firstTurns ^ reversed ? -1 : 1;
				}
				int sideCode;
				// Here both other ends share an index. sideCode is 3 when that index is not after
				// the current node, and 1 or 2 otherwise, depending on alternate.
				if (firstIndex > currentIndex)
				{
					sideCode = alternate ? 1 : 2;
				}
				else
				{
					sideCode = 3;
				}
				return CompareDirections(sideCode, firstDirection, secondDirection, alternate, firstPoint, secondPoint);
			}

			/// <summary>
			/// Directions are shifted by 4 so that they count around from sideCode. With sideCode 2
			/// in the ascending case, direction 0 becomes 4 and 3 stays 3. (4 + d) &amp; 3 maps the
			/// shifted range back to 0..3 to choose the coordinate that breaks a tie, so d = -1
			/// gives 3.
			/// </summary>
			private int CompareDirections(int sideCode, int firstDirection, int secondDirection, bool descending, RY firstPoint, RY secondPoint)
			{
				if (descending)
				{
					if (firstDirection > sideCode)
					{
						firstDirection -= 4;
					}
					if (secondDirection > sideCode)
					{
						secondDirection -= 4;
					}
					int result = TLE.I(firstDirection, secondDirection);
					if (result != 0)
					{
						return result;
					}
					int byPoint;
					switch ((4 + firstDirection) & 3)
					{
						case 2:
							byPoint = TLE.I(firstPoint.S, secondPoint.S);
							break;
						case 1:
							byPoint = TLE.I(secondPoint.P, firstPoint.P);
							break;
						case 0:
							byPoint = TLE.I(secondPoint.S, firstPoint.S);
							break;
						default:
							byPoint = TLE.I(firstPoint.P, secondPoint.P);
							break;
					}
					return -byPoint;
				}
				if (firstDirection < sideCode)
				{
					firstDirection += 4;
				}
				if (secondDirection < sideCode)
				{
					secondDirection += 4;
				}
				int cmp = TLE.I(secondDirection, firstDirection);
				if (cmp != 0)
				{
					return cmp;
				}
				switch ((4 + firstDirection) & 3)
				{
					case 0:
						return TLE.I(secondPoint.S, firstPoint.S);
					case 1:
						return TLE.I(secondPoint.P, firstPoint.P);
					case 2:
						return TLE.I(firstPoint.S, secondPoint.S);
					default:
						return TLE.I(firstPoint.P, secondPoint.P);
				}
			}
		}

		/// <summary>
		/// tracks[0] and tracks[1] hold the upper and lower track indices. offset stays NaN unless
		/// AddCornerSegments routes the edge to a corner point.
		/// </summary>
		private sealed class EdgeData
		{
			internal int[] tracks;
			internal double sourceSlot;
			internal double targetSlot;
			internal double offset = double.NaN;

			public EdgeData()
			{
				tracks = new int[2];
			}
		}
	}
}
