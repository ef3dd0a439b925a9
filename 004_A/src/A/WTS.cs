/*
 * Reserves room for edge labels in a layered layout and then positions and commits them. A support
 * object is stored on the graph under InstanceKey. The insertion pass adds layers after labeled
 * layers, assigns each label to a chain node in those layers, stores that node-to-labels map under
 * MapKey and sizes each such node to hold its labels. A later pass moves labels of chain nodes
 * next to group nodes onto group-border infos and resets or resizes those nodes. The final pass
 * shifts the remaining labels by their node's position, commits them through the placer, calls F
 * on the added layers and drops the map; other methods place labels along route segments or
 * estimate the space a label set needs.
 */
namespace A
{
	internal class WTS
	{
		internal const double agd = 10;

		internal const double age = 10;

		internal const int agf = 0;

		internal const int agg = 1;

		internal const sbyte R = 0;

		internal const sbyte K = 1;

		internal const sbyte F = 0;

		internal const sbyte V = 1;

		internal const sbyte I = 2;

		private const double Epsilon = 0.001;

		/// <summary>
		/// When true (the constructor's default), a layer is inserted only after a layer with at
		/// least one outgoing labeled edge; when false, after every layer but the last.
		/// </summary>
		private bool onDemandLayers;

		/// <summary>
		/// Receives K(graph, label, side) before a label is measured or stacked, and F(graph,
		/// label) when its final position is committed.
		/// </summary>
		private GQE labelPlacer;

		/// <summary>
		/// Maps a node to its list of OTS infos for labels moved to group borders. It is built by
		/// the group-border pass and is null before it, which makes S(OTS, KSE) do nothing.
		/// </summary>
		private IEE nodeLabelInfos;

		/// <summary>
		/// Labels already handed to group borders. ArrangeNodeLabels and the final pass skip these
		/// so they are not moved twice; the set is cleared at the start of each group-border pass.
		/// </summary>
		private IAC placedLabels;

		/// <summary>
		/// Data key under which the support instance is stored on the graph.
		/// </summary>
		private static readonly object InstanceKey = "y.layout.hierarchic.incremental.EdgeLabelingSupport.InstanceDPKey";

		/// <summary>
		/// Data key for the node-to-label-list map. The insertion pass sets it and the final pass
		/// removes it.
		/// </summary>
		private static readonly object MapKey = "y.layout.hierarchic.incremental.EdgeLabelingSupport.map";

		/// <summary>
		/// Shared comparer for both Sort overloads, with operands in normal order.
		/// </summary>
		private static readonly System.Collections.IComparer DefaultComparer = new WTS.GTS(false);

		/// <summary>
		/// Starts with on-demand layers and no placed labels; nodeLabelInfos stays null until the
		/// group-border pass.
		/// </summary>
		public WTS(GQE placer)
		{
			this.placedLabels = new IAC();
			this.labelPlacer = placer;
			this.onDemandLayers = true;
		}

		/// <summary>
		/// Wraps the support with TDC.L and stores it under InstanceKey, so S(Graph) can read it
		/// back through the provider's Q.
		/// </summary>
		internal static void S(WTS support, zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			graph.LC(WTS.InstanceKey, TDC.L(support));
		}

		/// <summary>
		/// Removes the InstanceKey entry only when one exists; a null graph is ignored.
		/// </summary>
		internal static void P(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			if (graph != null)
			{
				if (graph.RE(WTS.InstanceKey) != null)
				{
					graph.TC(WTS.InstanceKey);
				}
			}
		}

		/// <summary>
		/// True when the node has an entry in the label map, even if that list is empty.
		/// </summary>
		internal static bool P(KSE node)
		{
			return !(WTS.S(node) == null);
		}

		/// <summary>
		/// Undoes a chain node's label sizing. Its center is read first and restored after the size
		/// drops to zero, so the node shrinks in place. The ports of its first incoming and
		/// outgoing edges go back to RY.L and its map entry is cleared. Nothing happens when no
		/// support or no map entry exists.
		/// </summary>
		internal static void P(KSE node, FZE graph)
		{
			WTS support = WTS.S((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			if (support != null)
			{
				IEE map = (IEE)graph.RE(WTS.MapKey);
				if (map != null && map.Q(node) != null)
				{
					RY center = graph.WC(node);
					graph.TN(node, 0, 0);
					graph.LN(node, center);
					graph.UN(node.IE, RY.L);
					graph.HN(node.AE, RY.L);
					map.H(node, null);
				}
			}
		}

		/// <summary>
		/// Returns the registered support's label placer, or null when no support is registered.
		/// </summary>
		internal static GQE P(FZE graph)
		{
			WTS support = WTS.S((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			if (support != null)
			{
				return support.labelPlacer;
			}
			return null;
		}

		/// <summary>
		/// Goes from the node to its owner graph and then to the map under MapKey. Returns null if
		/// the node has no graph, no support is registered or the map is absent.
		/// </summary>
		internal static IES S(KSE node)
		{
			if (node != null && node.H != null)
			{
				zaldaNia.jalsaTro.Algorithms.Graph graph = node.H;
				WTS support = WTS.S(graph);
				if (support != null)
				{
					OBE map = graph.RE(WTS.MapKey);
					if (map != null)
					{
						return (IES)map.Q(node);
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null when nothing is stored under InstanceKey; otherwise asks the provider with
		/// the graph itself as key.
		/// </summary>
		internal static WTS S(zaldaNia.jalsaTro.Algorithms.Graph graph)
		{
			OBE provider = graph.RE(WTS.InstanceKey);
			if (provider == null)
			{
				return null;
			}
			return (WTS)provider.Q(graph);
		}

		/// <summary>
		/// Keeps labels whose model U value shares a bit with the mask: U 3 passes both mask 1 and
		/// mask 2, while U 4 passes neither. A null input gives an empty list.
		/// </summary>
		private static IES FilterByPlacement(IES labels, sbyte mask)
		{
			IES result = new IES();
			if (labels != null)
			{
				HG cursor = labels.HE();
				while (cursor.I)
				{
					ZDE label = (ZDE)cursor.Z();
					sbyte placement = (sbyte)label.Q.U;
					if ((placement & mask) != 0)
					{
						result.M(label);
					}
				}
			}
			return result;
		}

		/// <summary>
		/// Group nodes are those whose layer data type is GRE.S.
		/// </summary>
		private static bool IsGroupNode(KSE node, GVE layerData)
		{
			return layerData.T(node).SE == GRE.S;
		}

		/// <summary>
		/// Group-border pass. It reads the map from the insertion pass, so it must run after it.
		/// Per-group infos are cached in a local map, so each group's OTS.S is built once per call.
		/// </summary>
		public virtual void S(FZE graph, GVE layerData)
		{
			this.placedLabels.Clear();
			OBE labelMap = this.T(graph);
			if (labelMap == null)
			{
				return;
			}
			this.nodeLabelInfos = TJC.L();
			IEE cache = TJC.L();
			REE cursor = graph.IS();
			while (cursor.O)
			{
				KSE node = cursor.RE;
				// Only nodes that hold assigned labels and have both SN and CN nonzero qualify.
				if (WTS.P(node) && graph.SN(node) != 0 && graph.CN(node) != 0)
				{
					// A node may touch groups on both sides; each side is then handled in turn and
					// their placed counts add up.
					bool atSource = node.FE > 0 && WTS.IsGroupNode(node.UE().RE, layerData);
					bool atTarget = node.VE > 0 && WTS.IsGroupNode(node.YE().RE, layerData);
					if (atSource || atTarget)
					{
						ABE edge = atSource ? node.IE : node.AE;
						UVE edgeData = layerData.L(edge);
						// Prefers the original edge recorded in the edge data, if any, as the
						// source of the reversed flag and the descriptor.
						ABE realEdge = edgeData.Q == null ? edge : edgeData.Q;
						IES labels = WTS.S(node);
						if (labels != null && labels.get_Count() != 0)
						{
							int placed = 0;
							UVE realData = layerData.L(realEdge);
							bool reversed = realData.EE;
							JRE descriptor = realData.Z;
							// -1 marks a missing descriptor.
							double distance = descriptor == null ? -1 : descriptor.D;
							if (atSource)
							{
								KSE sourceGroup = node.UE().RE;
								OTS.YTS sourceInfo = WTS.GetGroupInfo(sourceGroup, cache, layerData, graph);
								OTS.UTS sourceSide = sourceInfo.S(node.IE);
								if (sourceSide != null)
								{
									// The masks for the source and target groups swap when the
									// real edge is reversed.
									IES filtered = WTS.FilterByPlacement(labels, reversed ? (sbyte)2 : (sbyte)1);
									HG labelCursor = filtered.HE();
									while (labelCursor.I)
									{
										ZDE label = (ZDE)labelCursor.Z();
										OTS info = new OTS(label, reversed, sourceSide, distance, graph);
										// A label counts as placed only when the group info's S
										// returns false for it.
										if (!sourceInfo.S(info))
										{
											this.S(info, sourceGroup);
											placed++;
										}
									}
								}
							}
							if (atTarget)
							{
								KSE targetGroup = node.YE().RE;
								OTS.YTS targetInfo = WTS.GetGroupInfo(targetGroup, cache, layerData, graph);
								OTS.UTS targetSide = targetInfo.S(node.AE);
								if (targetSide != null)
								{
									IES filtered = WTS.FilterByPlacement(labels, reversed ? (sbyte)1 : (sbyte)2);
									HG labelCursor = filtered.HE();
									while (labelCursor.I)
									{
										ZDE label = (ZDE)labelCursor.Z();
										OTS info = new OTS(label, reversed, targetSide, distance, graph);
										if (!targetInfo.S(info))
										{
											this.S(info, targetGroup);
											placed++;
										}
									}
								}
							}
							// If every label moved, the node is reset to zero size. If some moved,
							// the rest are restacked without them. If none moved, the node keeps
							// the size set by ArrangeAssignedLabels.
							if (placed == labels.get_Count())
							{
								WTS.P(node, graph);
							}
							else if (placed > 0)
							{
								this.ArrangeNodeLabels(node, graph, labels, reversed);
							}
						}
					}
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Memoizes OTS.S per group node in the given cache.
		/// </summary>
		private static OTS.YTS GetGroupInfo(KSE groupNode, IEE cache, GVE layerData, FZE graph)
		{
			OTS.YTS info = (OTS.YTS)cache.Q(groupNode);
			if (info == null)
			{
				info = OTS.S(groupNode, layerData, graph);
				cache.H(groupNode, info);
			}
			return info;
		}

		/// <summary>
		/// Records the info under its node and marks its label as placed. Ignored until the group
		/// pass has created nodeLabelInfos.
		/// </summary>
		internal virtual void S(OTS info, KSE node)
		{
			if (this.nodeLabelInfos != null)
			{
				IES infos = (IES)this.nodeLabelInfos.Q(node);
				if (infos == null)
				{
					infos = new IES();
					this.nodeLabelInfos.H(node, infos);
				}
				infos.M(info);
				this.placedLabels.M(info.R());
			}
		}

		/// <summary>
		/// Returns null before the group pass or for a node without infos.
		/// </summary>
		internal virtual IES L(KSE node)
		{
			if (this.nodeLabelInfos == null)
			{
				return null;
			}
			return (IES)this.nodeLabelInfos.Q(node);
		}

		/// <summary>
		/// Expects a support registered on the graph; the support is dereferenced without a check.
		/// </summary>
		internal static IES S(KSE node, FZE graph)
		{
			WTS support = WTS.S((zaldaNia.jalsaTro.Algorithms.Graph)graph);
			return support.L(node);
		}

		/// <summary>
		/// Insertion pass. Returns null when the graph has no label map; otherwise returns the
		/// layers it inserted, which the final pass needs.
		/// </summary>
		public virtual DBE S(FZE graph, WVE layers, GVE layerData, YVE layerer)
		{
			if (!this.HasLabels(graph))
			{
				return null;
			}
			DBE addedLayers = new IES(60);
			OBE labelMap = this.T(graph);
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				// With on-demand off, every layer counts as labeled and the node scan below is
				// skipped.
				bool layerHasLabels = !this.onDemandLayers;
				QEE cell = layer.Q.LE;
				while (cell != null && !layerHasLabels)
				{
					KSE node = (KSE)cell.K;
					HVE nodeData = layerData.T(node);
					// Nodes of type GRE.P are not used as sources. When an outgoing edge ends at
					// such a node, the labels come from the real edge kept in that node's data
					// (Z).
					if (nodeData.SE != GRE.P)
					{
						for (ABE edge = node.AE; edge != null && !layerHasLabels; edge = edge.SE)
						{
							HVE targetData = layerData.T(edge.G);
							ZDE[] labels;
							if (targetData.SE != GRE.P)
							{
								labels = (ZDE[])labelMap.Q(edge);
							}
							else
							{
								labels = (ZDE[])labelMap.Q(targetData.Z);
							}
							if (labels != null && labels.Length > 0)
							{
								layerHasLabels = true;
							}
						}
					}
					cell = cell.T();
				}
				// Inserting at i+1 and then advancing i puts the new layer right after layer i and
				// keeps the loop from scanning it. Example: with four layers and labels leaving
				// layer 0, a new layer goes in at index 1 and the loop resumes at index 2, the old
				// layer 1.
				if (!this.onDemandLayers || layerHasLabels)
				{
					if (i < layers.V() - 1)
					{
						i++;
						addedLayers.M(layerer.HE(true, i));
					}
				}
			}
			// Scratch buffer reused for every chain; a chain walk meets at most one node per
			// layer.
			KSE[] positions = new KSE[layers.V()];
			IEE assignment = graph.XS();
			graph.LC(WTS.MapKey, assignment);
			YBE edges = graph.ZS();
			while (edges.O)
			{
				ABE edge = edges.PE;
				HVE sourceData = layerData.T(edge.O);
				HVE targetData = layerData.T(edge.G);
				// Starts only at the first edge of a chain, where the source is not GRE.P and the
				// target is.
				if (sourceData.SE != GRE.P && targetData.SE == GRE.P)
				{
					ABE realEdge = targetData.Z;
					UVE realData = layerData.L(realEdge);
					ZDE[] labels = this.S(graph, realEdge);
					if (labels != null && labels.Length > 0)
					{
						int count = 0;
						ABE current = edge;
						HVE currentData = layerData.T(current.G);
						// Follows each dummy's first outgoing edge until a node that is not GRE.P.
						// It keeps dummies whose layer (indexed by the data's M) has an M value of
						// 0 or 1.
						while (currentData.SE == GRE.P)
						{
							KSE dummy = current.G;
							sbyte layerType = (sbyte)layers.R(currentData.M).M;
							if (layerType == 0 || layerType == 1)
							{
								positions[count++] = dummy;
							}
							current = dummy.AE;
							currentData = layerData.T(current.G);
						}
						// A labeled chain with no node in a layer of type 0 or 1 is treated as an
						// error.
						if (count < 1)
						{
							throw new System.InvalidOperationException("Did not find edge label position");
						}
						bool reversed = realData.EE;
						// positions[0] is at the chain's source end, and a reversed real edge
						// swaps which end the NE and LE labels go to. PE labels and labels with
						// GetPlacement 0 take index count/2; count 3 or count 2 both give index 1.
						// Any other placement goes to positions[0].
						for (int j = 0; j < labels.Length; j++)
						{
							AHE model = labels[j].Q;
							KSE target;
							if (model.NE)
							{
								target = reversed ? positions[count - 1] : positions[0];
							}
							else if (model.PE)
							{
								target = positions[count / 2];
							}
							else if (model.LE)
							{
								target = reversed ? positions[0] : positions[count - 1];
							}
							else if (WTS.GetPlacement(model) != 0)
							{
								target = positions[0];
							}
							else
							{
								target = positions[count / 2];
							}
							this.AddLabel(target, labels[j], assignment);
						}
					}
				}
				edges.G();
			}
			// Sizes each assigned node to fit its labels before coordinates are assigned.
			this.ArrangeAssignedLabels(graph, layerData, assignment);
			return addedLayers;
		}

		/// <summary>
		/// Label map lookup used by every method here; subclasses can override it to read labels
		/// from elsewhere.
		/// </summary>
		protected virtual OBE T(FZE graph)
		{
			return graph.RE(JDE.S);
		}

		/// <summary>
		/// True for nodes with KE above zero whose type is neither GRE.P nor GRE.M.
		/// </summary>
		private bool IsLabelCandidate(KSE node, HVE nodeData)
		{
			if (node.KE > 0)
			{
				if (nodeData.SE != GRE.P)
				{
					return !(nodeData.SE == GRE.M);
				}
			}
			return false;
		}

		/// <summary>
		/// Creates the per-node list on first use, with initial capacity 6.
		/// </summary>
		private void AddLabel(KSE node, ZDE label, IEE assignment)
		{
			DBE list = (DBE)assignment.Q(node);
			if (list == null)
			{
				list = new IES(6);
				assignment.H(node, list);
			}
			list.M(label);
		}

		/// <summary>
		/// Returns the widest label by R, or 0 for an empty list.
		/// </summary>
		internal virtual double P(DBE labels)
		{
			double maxWidth = 0;
			for (int i = 0; i < labels.Count; i++)
			{
				maxWidth = System.Math.Max(((ZDE)labels.NS(i)).R, maxWidth);
			}
			return maxWidth;
		}

		/// <summary>
		/// Restacks the node's labels that are not in placedLabels, using the same column layout as
		/// ArrangeAssignedLabels.
		/// </summary>
		private void ArrangeNodeLabels(KSE node, FZE graph, IES labels, bool reversed)
		{
			if (labels != null)
			{
				DBE rightLabels = new IES(10);
				DBE leftLabels = new IES(10);
				DBE centerLabels = new IES(10);
				double rightWidth = 0;
				double leftWidth = 0;
				double centerWidth = 0;
				HG cursor = labels.HE();
				while (cursor.I)
				{
					ZDE label = (ZDE)cursor.Z();
					if (this.placedLabels.Contains(label))
					{
						continue;
					}
					// Each label is first handed to the placer, with side S for a reversed edge
					// and L otherwise, so that it can be measured.
					AQE side = reversed ? AQE.S : AQE.L;
					this.labelPlacer.K(graph, label, side);
					AHE model = label.Q;
					// Centered labels (RE) span both columns. Other labels go right when TE
					// differs from reversed and left otherwise, and their widths include the
					// S(label) gap.
					if (model.RE)
					{
						centerWidth = System.Math.Max(centerWidth, label.R);
					}
					else if (model.TE ^ reversed)
					{
						rightWidth = System.Math.Max(rightWidth, label.R + WTS.S(label));
					}
					else
					{
						leftWidth = System.Math.Max(leftWidth, label.R + WTS.S(label));
					}
				}
				// A centered label wider than both columns widens each to half its width, so it
				// stays centered on the edge line at x = leftWidth. Example: center 50, left 10
				// and right 30 give left 25 and right 30.
				if (centerWidth > rightWidth * 2)
				{
					rightWidth = centerWidth / 2;
				}
				if (centerWidth > leftWidth * 2)
				{
					leftWidth = centerWidth / 2;
				}
				// Groups are stacked downward in placement order 1, 4, 0, 2, where 7 counts as 0.
				// Labels whose placement is none of these get no offset here.
				sbyte[] placementOrder = new sbyte[] { 1, 4, 0, 2 };
				double height = 0;
				for (int i = 0; i < placementOrder.Length; i++)
				{
					rightLabels.Clear();
					leftLabels.Clear();
					centerLabels.Clear();
					HG labelCursor = labels.HE();
					while (labelCursor.I)
					{
						ZDE label = (ZDE)labelCursor.Z();
						if (this.placedLabels.Contains(label))
						{
							continue;
						}
						AHE model = label.Q;
						if (WTS.GetPlacement(model) != placementOrder[i])
						{
							continue;
						}
						if (model.RE)
						{
							centerLabels.M(label);
						}
						else if (model.TE ^ reversed)
						{
							rightLabels.M(label);
						}
						else
						{
							leftLabels.M(label);
						}
					}
					// Both columns start at the running height. A gap of 10 precedes each label
					// except one at height 0.
					double rightY = height;
					double leftY = height;
					for (int j = 0; j < rightLabels.Count; j++)
					{
						if (rightY > 0)
						{
							rightY += 10;
						}
						ZDE label = (ZDE)rightLabels.NS(j);
						// Right labels start S(label) to the right of the edge line; left labels
						// end the same distance to its left.
						label.F(leftWidth + WTS.S(label), rightY);
						rightY += label.K;
					}
					for (int j = 0; j < leftLabels.Count; j++)
					{
						if (leftY > 0)
						{
							leftY += 10;
						}
						ZDE label = (ZDE)leftLabels.NS(j);
						label.F(leftWidth - label.R - WTS.S(label), leftY);
						leftY += label.K;
					}
					// The group's centered labels go below the taller column.
					height = System.Math.Max(rightY, leftY);
					for (int j = 0; j < centerLabels.Count; j++)
					{
						if (height > 0)
						{
							height += 10;
						}
						ZDE label = (ZDE)centerLabels.NS(j);
						label.F(leftWidth - label.R * 0.5, height);
						height += label.K;
					}
				}
				// The node is as wide as the two columns and as tall as the stack. The edge line
				// sits leftWidth from the node's left side, so its x relative to the center is
				// leftWidth - total/2; left 20 and right 40 give -10. The incoming port goes at
				// -height/2 and the outgoing port at +height/2.
				graph.TN(node, rightWidth + leftWidth, height);
				RY sourceOffset = new RY(leftWidth - (rightWidth + leftWidth) * 0.5, -height * 0.5);
				graph.UN(node.IE, sourceOffset);
				RY targetOffset = new RY(leftWidth - (rightWidth + leftWidth) * 0.5, height * 0.5);
				graph.HN(node.AE, targetOffset);
				// For a reversed edge the stack is mirrored vertically: y becomes height - K - y.
				// Example: with height 50, a label at y 0 with K 20 moves to y 30.
				if (reversed)
				{
					HG labelCursor = labels.HE();
					while (labelCursor.I)
					{
						ZDE label = (ZDE)labelCursor.Z();
						if (!this.placedLabels.Contains(label))
						{
							label.F(label.V, height - label.K - label.I);
						}
					}
				}
			}
		}

		/// <summary>
		/// For each node in the assignment map, measures its labels, stacks them in columns around
		/// the edge line and sizes the node and its ports to match. Label coordinates stay relative
		/// to the node until the final pass adds the layout's R and K.
		/// </summary>
		private void ArrangeAssignedLabels(FZE graph, GVE layerData, IEE assignment)
		{
			DBE rightLabels = new IES(10);
			DBE leftLabels = new IES(10);
			DBE centerLabels = new IES(10);
			REE cursor = graph.IS();
			while (cursor.O)
			{
				KSE node = cursor.RE;
				DBE labelList = (DBE)assignment.Q(node);
				if (labelList != null)
				{
					ZDE[] labels = (ZDE[])((DES)labelList).GE(new ZDE[labelList.Count]);
					ABE realEdge = layerData.T(node).Z;
					if (realEdge == null)
					{
						// Assigned nodes are chain nodes whose layer data keeps the real edge in
						// Z; a missing one is treated as an error.
						throw new System.InvalidOperationException("realEdge == null: Cannot be!!!");
					}
					UVE realData = layerData.L(realEdge);
					bool reversed = realData.EE;
					double rightWidth = 0;
					double leftWidth = 0;
					double centerWidth = 0;
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						AQE side = reversed ? AQE.S : AQE.L;
						this.labelPlacer.K(graph, label, side);
						AHE model = label.Q;
						if (model.RE)
						{
							centerWidth = System.Math.Max(centerWidth, label.R);
						}
						else if (model.TE ^ reversed)
						{
							rightWidth = System.Math.Max(rightWidth, label.R + WTS.S(label));
						}
						else
						{
							leftWidth = System.Math.Max(leftWidth, label.R + WTS.S(label));
						}
					}
					if (centerWidth > rightWidth * 2)
					{
						rightWidth = centerWidth / 2;
					}
					if (centerWidth > leftWidth * 2)
					{
						leftWidth = centerWidth / 2;
					}
					// Uses the same group stacking as ArrangeNodeLabels, but over every assigned
					// label without the placedLabels filter.
					sbyte[] placementOrder = new sbyte[] { 1, 4, 0, 2 };
					double height = 0;
					for (int i = 0; i < placementOrder.Length; i++)
					{
						rightLabels.Clear();
						leftLabels.Clear();
						centerLabels.Clear();
						for (int j = 0; j < labels.Length; j++)
						{
							ZDE label = labels[j];
							AHE model = label.Q;
							if (WTS.GetPlacement(model) != placementOrder[i])
							{
								continue;
							}
							if (model.RE)
							{
								centerLabels.M(label);
							}
							else if (model.TE ^ reversed)
							{
								rightLabels.M(label);
							}
							else
							{
								leftLabels.M(label);
							}
						}
						double rightY = height;
						double leftY = height;
						for (int j = 0; j < rightLabels.Count; j++)
						{
							if (rightY > 0)
							{
								rightY += 10;
							}
							ZDE label = (ZDE)rightLabels.NS(j);
							label.F(leftWidth + WTS.S(label), rightY);
							rightY += label.K;
						}
						for (int j = 0; j < leftLabels.Count; j++)
						{
							if (leftY > 0)
							{
								leftY += 10;
							}
							ZDE label = (ZDE)leftLabels.NS(j);
							label.F(leftWidth - label.R - WTS.S(label), leftY);
							leftY += label.K;
						}
						height = System.Math.Max(rightY, leftY);
						for (int j = 0; j < centerLabels.Count; j++)
						{
							if (height > 0)
							{
								height += 10;
							}
							ZDE label = (ZDE)centerLabels.NS(j);
							label.F(leftWidth - label.R * 0.5, height);
							height += label.K;
						}
					}
					graph.TN(node, rightWidth + leftWidth, height);
					RY sourceOffset = new RY(leftWidth - (rightWidth + leftWidth) * 0.5, -height * 0.5);
					graph.UN(node.IE, sourceOffset);
					RY targetOffset = new RY(leftWidth - (rightWidth + leftWidth) * 0.5, height * 0.5);
					graph.HN(node.AE, targetOffset);
					if (reversed)
					{
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							label.F(label.V, height - label.K - label.I);
						}
					}
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Returns one edge's labels from the label map, or null when the map or the entry is
		/// missing.
		/// </summary>
		public virtual ZDE[] S(FZE graph, ABE edge)
		{
			OBE labelMap = this.T(graph);
			if (labelMap == null)
			{
				return null;
			}
			return (ZDE[])labelMap.Q(edge);
		}

		/// <summary>
		/// Copies the node's list into an array; returns null when the node has no assignment.
		/// </summary>
		private ZDE[] GetAssignedLabels(KSE node, IEE assignment)
		{
			DBE list = (DBE)assignment.Q(node);
			if (list != null)
			{
				ZDE[] labels = (ZDE[])((DES)list).GE(new ZDE[list.Count]);
				return labels;
			}
			return null;
		}

		/// <summary>
		/// True whenever a label map exists, even if it holds no labels.
		/// </summary>
		private bool HasLabels(FZE graph)
		{
			OBE labelMap = this.T(graph);
			if (labelMap == null)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Commits every label moved to a group border: the OTS info's S runs first, then its label
		/// goes to the placer's F.
		/// </summary>
		internal virtual void L(FZE graph)
		{
			REE cursor = graph.IS();
			while (cursor.O)
			{
				IES infos = WTS.S(cursor.RE, graph);
				if (infos != null && !infos.get_G())
				{
					HG infoCursor = infos.HE();
					while (infoCursor.I)
					{
						OTS info = (OTS)infoCursor.Z();
						info.S();
						this.labelPlacer.F(graph, info.R());
					}
				}
				cursor.G();
			}
		}

		/// <summary>
		/// Final pass; does nothing without a label map. For each assigned node it shifts the
		/// labels not yet placed by the node layout's R and K and commits them.
		/// </summary>
		public virtual void S(FZE graph, WVE layers, GVE layerData, YVE layerer, DBE addedLayers)
		{
			if (!this.HasLabels(graph))
			{
				return;
			}
			IEE assignment = (IEE)graph.RE(WTS.MapKey);
			// The key is removed at once, so S(KSE) and P(KSE) report no labels from here on. The
			// local reference keeps the map until EC disposes of it.
			graph.TC(WTS.MapKey);
			REE cursor = graph.IS();
			while (cursor.O)
			{
				KSE node = cursor.RE;
				ZDE[] labels = this.GetAssignedLabels(node, assignment);
				if (labels != null && labels.Length > 0)
				{
					ABE realEdge = layerData.T(node).Z;
					if (realEdge == null)
					{
						throw new System.InvalidOperationException("realEdge == null: Cannot be!!!");
					}
					FQE layout = graph.JC(node);
					double offsetX = layout.R;
					double offsetY = layout.K;
					for (int i = 0; i < labels.Length; i++)
					{
						ZDE label = labels[i];
						if (!this.placedLabels.Contains(label))
						{
							label.F(label.V + offsetX, label.I + offsetY);
							this.labelPlacer.F(graph, label);
						}
					}
					// Width comes from ON of the incoming edge and height from OC, both read
					// before the ports are reset. The layout is then moved to the origin and given
					// that size.
					double width = graph.ON(node.IE).S;
					double height = graph.OC(node);
					layout.Z(0, 0);
					graph.HN(node.AE, RY.L);
					graph.UN(node.IE, RY.L);
					layout.I(width, height);
				}
				cursor.G();
			}
			// Every layer added by the insertion pass gets F called on it.
			for (int i = 0; i < addedLayers.Count; i++)
			{
				XVE layer = (XVE)addedLayers.NS(i);
				layer.F();
			}
			graph.EC(assignment);
		}

		/// <summary>
		/// Returns false only for an edge with BE set whose first segment is horizontal and whose
		/// path has exactly 3 segments, or exactly 5 when HasSpecialPlacement holds. The caller
		/// then uses vertical inner segments instead of horizontal ones.
		/// </summary>
		internal virtual bool S(ABE edge, VY path, GVE layerData)
		{
			CY firstSegment = path.J(0);
			int count = path.M;
			bool specialPlacement = WTS.HasSpecialPlacement(edge, layerData);
			if (edge.BE && firstSegment.G)
			{
				if (specialPlacement)
				{
					return !(count == 5);
				}
				return count != 3;
			}
			return true;
		}

		/// <summary>
		/// A descriptor placement G.Z of 1 or 2 counts as special; an edge without a descriptor
		/// gives false.
		/// </summary>
		private static bool HasSpecialPlacement(ABE edge, GVE layerData)
		{
			JRE descriptor = layerData.L(edge).Z;
			if (descriptor != null)
			{
				sbyte placement = (sbyte)descriptor.G.Z;
				return placement == 1 || placement == 2;
			}
			return false;
		}

		/// <summary>
		/// Places labels of BE edges on inner segments: one scan from the start takes the first
		/// fitting segment and one from the end takes the last, then every label is committed.
		/// Example: an H-V-H route of 3 segments gets false from S(edge, path, layerData), so both
		/// scans pick the vertical middle segment.
		/// </summary>
		public virtual void S(FZE graph, WVE layers, GVE layerData)
		{
			YBE cursor = graph.ZS();
			while (cursor.O)
			{
				ABE edge = cursor.PE;
				if (edge.BE)
				{
					ZDE[] labels = this.S(graph, edge);
					if (labels != null && labels.Length > 0)
					{
						VY path = graph.AN(edge);
						int count = path.M;
						bool special = this.S(edge, path, layerData);
						// Routes with fewer than 3 segments have no inner segment, so their labels
						// are committed without being moved.
						if (count >= 3)
						{
							for (int i = 1; i < count - 1; i++)
							{
								CY segment = path.J(i);
								if (segment.G && special)
								{
									this.PlaceAtHorizontalSegment(segment, labels, true, true, graph);
									break;
								}
								if (segment.O && !special)
								{
									this.PlaceAtVerticalSegment(segment, labels, true, graph);
									break;
								}
							}
							for (int i = count - 2; i > 0; i--)
							{
								CY segment = path.J(i);
								if (segment.G && special)
								{
									this.PlaceAtHorizontalSegment(segment, labels, false, false, graph);
									break;
								}
								if (segment.O && !special)
								{
									this.PlaceAtVerticalSegment(segment, labels, false, graph);
									break;
								}
							}
						}
						for (int i = 0; i < labels.Length; i++)
						{
							ZDE label = labels[i];
							this.labelPlacer.F(graph, label);
						}
					}
				}
				cursor.G();
			}
		}

		/// <summary>
		/// A route is simple when Q() - 1 is 3, or 5 when extended, and its first and last segments
		/// are horizontal.
		/// </summary>
		private bool IsSimpleRoute(VY path, bool extended)
		{
			int count = path.Q() - 1;
			if (count == 3 || (extended && count == 5))
			{
				CY first = path.J(0);
				CY last = path.J(count - 1);
				if (!first.G)
				{
					return false;
				}
				return last.G;
			}
			return false;
		}

		/// <summary>
		/// True unless segments with PE() above zero include both horizontal and vertical ones; a
		/// path of at most one segment is uniform.
		/// </summary>
		private bool IsUniformRoute(VY path)
		{
			if (path.M <= 1)
			{
				return true;
			}
			bool hasVertical = false;
			bool hasHorizontal = false;
			for (int i = 0; i < path.M; i++)
			{
				CY segment = path.J(i);
				if (segment.PE() > 0)
				{
					if (!segment.G)
					{
						hasVertical = true;
					}
					else
					{
						hasHorizontal = true;
					}
				}
			}
			if (hasVertical)
			{
				return !hasHorizontal;
			}
			return true;
		}

		/// <summary>
		/// Places labels of the edges in each layer's J list. A descriptor placement G.I other than
		/// 0 lets a 5-segment route count as simple. A simple route takes start labels on its first
		/// segment and end labels on its last; other routes use the first horizontal segment from
		/// index 1 and the last one scanning down from M-2.
		/// </summary>
		public virtual void P(FZE graph, WVE layers, GVE layerData)
		{
			for (int i = 0; i < layers.V(); i++)
			{
				XVE layer = layers.R(i);
				QEE cell = layer.J.LE;
				while (cell != null)
				{
					ABE edge = (ABE)cell.K;
					ZDE[] labels = this.S(graph, edge);
					if (labels != null && labels.Length > 0)
					{
						VY path = graph.AN(edge);
						JRE descriptor = layerData.L(edge).Z;
						sbyte placement = (sbyte)descriptor.G.I;
						bool notCentered = !(placement == 0);
						bool simple = this.IsSimpleRoute(path, notCentered);
						if (simple)
						{
							this.PlaceAtHorizontalSegment(path.J(0), labels, true, false, graph);
						}
						else
						{
							for (int j = 1; j < path.M; j++)
							{
								CY segment = path.J(j);
								if (segment.G)
								{
									this.PlaceAtHorizontalSegment(segment, labels, true, true, graph);
									break;
								}
							}
						}
						if (simple)
						{
							this.PlaceAtHorizontalSegment(path.J(path.M - 1), labels, false, true, graph);
						}
						else
						{
							for (int j = path.M - 2; j >= 0; j--)
							{
								CY segment = path.J(j);
								if (segment.G)
								{
									this.PlaceAtHorizontalSegment(segment, labels, false, false, graph);
									break;
								}
							}
						}
						for (int j = 0; j < labels.Length; j++)
						{
							ZDE label = labels[j];
							this.labelPlacer.F(graph, label);
						}
					}
					cell = cell.T();
				}
			}
		}

		/// <summary>
		/// Stacks labels along a vertical segment at its x. Two cursors track the preferred column,
		/// left of the line, and the other column, right of it. When the U placement changes, both
		/// cursors jump to the further one so groups never overlap. Stacking starts 10 inside the
		/// segment's end, and each side label moves its cursor by its height plus 10. Example:
		/// going up from y 100 to 200, a preferred label of height 20 lands at y 110 and its cursor
		/// moves to 140.
		/// </summary>
		private void PlaceAtVerticalSegment(CY segment, ZDE[] labels, bool fromStart, FZE graph)
		{
			RY startPoint = segment.W;
			RY endPoint = segment.BE;
			ZDE[] sorted = new ZDE[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				sorted[i] = labels[i];
			}
			this.Sort(sorted);
			// VE above zero means side L, otherwise S; together with fromStart this decides
			// whether stacking runs toward larger or smaller y.
			AQE side = segment.VE > 0 ? AQE.L : AQE.S;
			bool ascending = (side == AQE.L && fromStart) || (side == AQE.S && !fromStart);
			double x = startPoint.T;
			double startY = ascending ? (System.Math.Min(startPoint.R, endPoint.R) + 10.0) : (System.Math.Max(startPoint.R, endPoint.R) - 10.0);
			double firstY = startY;
			double secondY = startY;
			double currentPlacement = -1.0;
			int index = fromStart ? 0 : (sorted.Length - 1);
			while (fromStart ? (index < sorted.Length) : (index >= 0))
			{
				ZDE label = sorted[index];
				AHE model = label.Q;
				if ((sbyte)model.U != currentPlacement)
				{
					double y = ascending ? System.Math.Max(firstY, secondY) : System.Math.Min(firstY, secondY);
					secondY = y;
					firstY = y;
					currentPlacement = (sbyte)model.U;
				}
				// The start pass handles labels without LE and the end pass handles labels with
				// LE, so each label is placed by exactly one of the two calls.
				if ((!fromStart || !model.LE) && (fromStart || model.LE))
				{
					double width = label.R;
					double height = label.K;
					if (model.TE || model.KE)
					{
						if (this.IsOnPreferredSide(model, side))
						{
							double y = ascending ? firstY : (firstY - height);
							label.F(x - width - WTS.S(label), y);
							firstY += (height + 10.0) * (ascending ? 1 : (-1));
						}
						else
						{
							double y = ascending ? secondY : (secondY - height);
							label.F(x + WTS.S(label), y);
							secondY += (height + 10.0) * (ascending ? 1 : (-1));
						}
					}
					else
					{
						// Centered labels straddle the line and move both cursors. When stacking
						// toward smaller y, the cursor ends 10 beyond the label's top.
						double y = ascending ? System.Math.Max(firstY, secondY) : (System.Math.Min(firstY, secondY) - height);
						label.F(x - width * 0.5, y);
						y += ascending ? height + 10.0 : -10.0;
						firstY = (secondY = y);
					}
				}
				index += fromStart ? 1 : (-1);
			}
		}

		/// <summary>
		/// Sorts in place with DefaultComparer; the copies made by the callers leave the label
		/// map's arrays in their original order.
		/// </summary>
		private void Sort(ZDE[] labels)
		{
			TLE.Z(labels, WTS.DefaultComparer);
		}

		private void Sort(DBE labels)
		{
			TLE.Z(labels, WTS.DefaultComparer);
		}

		/// <summary>
		/// Horizontal counterpart of PlaceAtVerticalSegment. FE above zero means side P, otherwise
		/// T. Preferred labels sit above the line at y - height - gap and others below it, and
		/// widths take the place of heights. The sorted copy is walked forward when fromStart
		/// equals forward.
		/// </summary>
		private void PlaceAtHorizontalSegment(CY segment, ZDE[] labels, bool fromStart, bool forward, FZE graph)
		{
			RY startPoint = segment.W;
			RY endPoint = segment.BE;
			ZDE[] sorted = new ZDE[labels.Length];
			for (int i = 0; i < labels.Length; i++)
			{
				sorted[i] = labels[i];
			}
			this.Sort(sorted);
			AQE side = segment.FE > 0 ? AQE.P : AQE.T;
			bool ascending = (side == AQE.P && forward) || (side == AQE.T && !forward);
			double y = startPoint.R;
			double startX = ascending ? (System.Math.Min(startPoint.T, endPoint.T) + 10.0) : (System.Math.Max(startPoint.T, endPoint.T) - 10.0);
			double firstX = startX;
			double secondX = startX;
			bool increasing = (fromStart && forward) || (!fromStart && !forward);
			double currentPlacement = -1.0;
			int index = increasing ? 0 : (sorted.Length - 1);
			while (increasing ? (index < sorted.Length) : (index >= 0))
			{
				ZDE label = sorted[index];
				AHE model = label.Q;
				if ((sbyte)model.U != currentPlacement)
				{
					double x = ascending ? System.Math.Max(firstX, secondX) : System.Math.Min(firstX, secondX);
					secondX = x;
					firstX = x;
					currentPlacement = (sbyte)model.U;
				}
				if ((!fromStart || !model.LE) && (fromStart || model.LE))
				{
					double width = label.R;
					double height = label.K;
					if (model.TE || model.KE)
					{
						if (this.IsOnPreferredSide(model, side))
						{
							double x = ascending ? firstX : (firstX - width);
							label.F(x, y - height - WTS.S(label));
							firstX += (width + 10.0) * (ascending ? 1 : (-1));
						}
						else
						{
							double x = ascending ? secondX : (secondX - width);
							label.F(x, y + WTS.S(label));
							secondX += (width + 10.0) * (ascending ? 1 : (-1));
						}
					}
					else
					{
						double x = ascending ? System.Math.Max(firstX, secondX) : (System.Math.Min(firstX, secondX) - width);
						label.F(x, y - height * 0.5);
						x += ascending ? width + 10.0 : -10.0;
						firstX = (secondX = x);
					}
				}
				index += increasing ? 1 : (-1);
			}
		}

		/// <summary>
		/// TE labels prefer sides S and P, and KE labels prefer L and T. Example: a label with TE
		/// only, on side L, gets false.
		/// </summary>
		private bool IsOnPreferredSide(AHE model, AQE side)
		{
			if (model.TE && (side == AQE.S || side == AQE.P))
			{
				return true;
			}
			if (!model.KE)
			{
				return false;
			}
			return side == AQE.L || side == AQE.T;
		}

		public virtual bool S()
		{
			return this.onDemandLayers;
		}

		public virtual void S(bool value)
		{
			this.onDemandLayers = value;
		}

		/// <summary>
		/// Horizontal segments use FE for direction and vertical ones use VE.
		/// </summary>
		private bool PointsForward(CY segment)
		{
			if (segment.G)
			{
				return segment.FE > 0;
			}
			return segment.VE > 0;
		}

		/// <summary>
		/// Derives orientation and direction from the segment and measures all labels (filter 0).
		/// </summary>
		public virtual LY S(FZE graph, ABE edge, sbyte mode, double[] extents, CY segment)
		{
			bool horizontal = segment.G;
			bool forward = this.PointsForward(segment);
			return this.S(graph, edge, mode, extents, horizontal, forward);
		}

		public virtual LY S(FZE graph, ABE edge, sbyte mode, double[] extents, bool horizontal, bool forward)
		{
			return this.S(graph, edge, mode, extents, horizontal, forward, (sbyte)0);
		}

		/// <summary>
		/// Estimates the box an edge's labels need beside one segment, without placing them. Index
		/// 0 is the preferred column and 1 the other. Mode 0 stacks labels along the segment and
		/// any other mode stacks them across it. Filter 0 keeps all labels, 2 keeps NE or PE
		/// labels, and 1 keeps the rest. extents receives the per-side depths: heights for a
		/// horizontal segment, widths for a vertical one.
		/// </summary>
		public virtual LY S(FZE graph, ABE edge, sbyte mode, double[] extents, bool horizontal, bool forward, sbyte filter)
		{
			int first = 0;
			int second = 1;
			AQE side = horizontal ? (forward ? AQE.P : AQE.T) : (forward ? AQE.L : AQE.S);
			double[] widths = new double[2];
			double[] heights = new double[2];
			ZDE[] edgeLabels = this.S(graph, edge);
			if (edgeLabels != null && edgeLabels.Length > 0)
			{
				DBE selected = new IES();
				for (int i = 0; i < edgeLabels.Length; i++)
				{
					ZDE label = edgeLabels[i];
					AHE model = label.Q;
					if (filter == 0 || (filter == 2 && (model.NE || model.PE)) || (filter == 1 && !model.NE && !model.PE))
					{
						selected.M(label);
						this.labelPlacer.K(graph, label, side);
					}
				}
				this.Sort(selected);
				int currentPlacement = -1;
				HG cursor = selected.HE();
				while (cursor.I)
				{
					ZDE label = (ZDE)cursor.Z();
					AHE model = label.Q;
					// When the placement group changes, both columns' stacking lengths are
					// equalized: widths for a horizontal segment and heights for a vertical one,
					// whatever the mode.
					if ((sbyte)model.U != currentPlacement)
					{
						if (horizontal)
						{
							widths[first] = (widths[second] = System.Math.Max(widths[first], widths[second]));
						}
						else
						{
							heights[first] = (heights[second] = System.Math.Max(heights[first], heights[second]));
						}
						currentPlacement = (sbyte)model.U;
					}
					// Centered labels count in both columns. In mode 0 they add their full width
					// on a horizontal segment, or half their width plus 5 after the first on a
					// vertical one.
					bool centered = !model.TE && !model.KE;
					if (!centered)
					{
						bool preferred = this.IsOnPreferredSide(model, side);
						int widthIndex = preferred ? first : second;
						int heightIndex = preferred ? first : second;
						// Mode 0 adds a gap of 10 before each label after the first. The first
						// label on a vertical segment adds the S(label) offset instead.
						if (mode == 0)
						{
							if (widths[widthIndex] > 0.0)
							{
								widths[widthIndex] += 10.0;
							}
							else if (!horizontal)
							{
								widths[widthIndex] += WTS.S(label);
							}
							widths[widthIndex] += label.R;
							double height = label.K;
							if (horizontal)
							{
								height += WTS.S(label);
							}
							heights[heightIndex] = System.Math.Max(heights[heightIndex], height);
						}
						else
						{
							if (heights[heightIndex] > 0.0)
							{
								heights[heightIndex] += 10.0;
							}
							else if (horizontal)
							{
								heights[heightIndex] += WTS.S(label);
							}
							heights[heightIndex] += label.K;
							double width = label.R;
							if (!horizontal)
							{
								width += WTS.S(label);
							}
							widths[widthIndex] = System.Math.Max(widths[widthIndex], width);
						}
					}
					else if (mode == 0)
					{
						if (horizontal)
						{
							if (widths[first] > 0.0)
							{
								widths[first] += 10.0;
							}
							if (widths[second] > 0.0)
							{
								widths[second] += 10.0;
							}
							widths[first] += label.R;
							widths[second] += label.R;
							heights[first] = System.Math.Max(heights[first], label.K * 0.5);
							heights[second] = System.Math.Max(heights[second], label.K * 0.5);
						}
						else
						{
							double halfWidth = label.R * 0.5;
							if (widths[first] > 0.0 || widths[second] > 0.0)
							{
								halfWidth += 5.0;
							}
							widths[first] += halfWidth;
							widths[second] += halfWidth;
							heights[first] = System.Math.Max(heights[first], label.K);
							heights[second] = System.Math.Max(heights[second], label.K);
						}
					}
					else if (horizontal)
					{
						widths[first] = System.Math.Max(widths[first], label.R);
						widths[second] = System.Math.Max(widths[second], label.R);
						double halfHeight = label.K * 0.5;
						if (heights[first] > 0.0 || heights[second] > 0.0)
						{
							halfHeight += 5.0;
						}
						heights[first] += halfHeight;
						heights[second] += halfHeight;
					}
					else
					{
						widths[first] = System.Math.Max(widths[first], label.R * 0.5);
						widths[second] = System.Math.Max(widths[second], label.R * 0.5);
						if (heights[first] > 0.0)
						{
							heights[first] += 10.0;
						}
						if (heights[second] > 0.0)
						{
							heights[second] += 10.0;
						}
						heights[first] += label.K;
						heights[second] += label.K;
					}
				}
				// Each nonzero dimension gets 10 of padding.
				widths[first] += ((widths[first] != 0.0) ? 10.0 : 0.0);
				widths[second] += ((widths[second] != 0.0) ? 10.0 : 0.0);
				heights[first] += ((heights[first] != 0.0) ? 10.0 : 0.0);
				heights[second] += ((heights[second] != 0.0) ? 10.0 : 0.0);
			}
			double totalWidth;
			double totalHeight;
			// Example: on a horizontal segment in mode 0, one preferred label with R 30, K 12 and
			// gap 2 gives widths {30, 0} and heights {14, 0}. Padding makes them {40, 0} and {24,
			// 0}, the result is 50 by 24, and extents is {24, 0}.
			if (horizontal)
			{
				extents[0] = heights[first];
				extents[1] = heights[second];
				totalWidth = System.Math.Max(widths[first], widths[second]);
				totalWidth += ((totalWidth != 0.0) ? 10.0 : 0.0);
				totalHeight = heights[first] + heights[second];
			}
			else
			{
				extents[0] = widths[first];
				extents[1] = widths[second];
				totalWidth = widths[first] + widths[second];
				totalHeight = System.Math.Max(heights[first], heights[second]);
				totalHeight += ((totalHeight != 0.0) ? 10.0 : 0.0);
			}
			return new LY(totalWidth, totalHeight);
		}

		/// <summary>
		/// Measures against a horizontal unit segment from (0,0) to (1,0) and discards the extents.
		/// </summary>
		public virtual LY S(FZE graph, ABE edge, sbyte mode)
		{
			CY segment = new CY(new RY(0.0, 0.0), new RY(1.0, 0.0));
			return this.S(graph, edge, mode, new double[2], segment);
		}

		/// <summary>
		/// Returns the largest label extent among edges in the group's G list that end or start at
		/// node; 0 when either node is null. If the group's type is GRE.T with a higher J than its
		/// Q node's, the Q node's data is used instead. A node of type GRE.T whose Z is the edge
		/// and whose J is below its Q node's also matches edges at that Q node.
		/// </summary>
		public virtual double S(FZE graph, GVE layerData, KSE groupNode, KSE node)
		{
			double result = 0.0;
			if (groupNode != null && node != null)
			{
				HVE groupData = layerData.T(groupNode);
				if (groupData.SE == GRE.T && groupData.J > layerData.T(groupData.Q).J)
				{
					groupData = layerData.T(groupData.Q);
				}
				QEE cell = groupData.G;
				while (cell != null)
				{
					ABE edge = (ABE)cell.K;
					HVE nodeData = layerData.T(node);
					bool redirected = nodeData.SE == GRE.T && nodeData.Z == edge && nodeData.J < layerData.T(nodeData.Q).J;
					if (edge.G == node || (redirected && edge.G == nodeData.Q))
					{
						double offset = this.GetDescriptorOffset(layerData, edge);
						LY size = this.S(graph, edge, (sbyte)0, new double[2], true, true);
						double extent = size.HE + 2.0 * offset;
						result = System.Math.Max(result, extent);
					}
					else if (edge.O == node || (redirected && edge.O == nodeData.Q))
					{
						double offset = this.GetDescriptorOffset(layerData, edge);
						LY size = this.S(graph, edge, (sbyte)0, new double[2], true, false);
						double extent = size.HE + 2.0 * offset;
						result = System.Math.Max(result, extent);
					}
					cell = cell.T();
				}
			}
			return result;
		}

		/// <summary>
		/// Corner offset: the descriptor's W divided by sqrt 2 when placement G.I is 1, else 0.
		/// Example: W 10 gives about 7.07, which adds about 14.14 to the extent.
		/// </summary>
		private double GetDescriptorOffset(GVE layerData, ABE edge)
		{
			JRE descriptor = layerData.L(edge).Z;
			sbyte placement = (sbyte)descriptor.G.I;
			bool atCorner = placement == 1;
			if (!atCorner)
			{
				return 0.0;
			}
			return descriptor.W / System.Math.Sqrt(2.0);
		}

		/// <summary>
		/// Gap between a side label and the edge line: the model's CE, clamped to at least 0 (CE -3
		/// gives 0). Centered labels, with neither TE nor KE, get 0.
		/// </summary>
		internal static double S(ZDE label)
		{
			AHE model = label.Q;
			if (!(model.TE || model.KE))
			{
				return 0.0;
			}
			return System.Math.Max(0.0, model.CE);
		}

		/// <summary>
		/// Placement 7 is grouped with 0.
		/// </summary>
		private static sbyte GetPlacement(AHE model)
		{
			sbyte placement = (sbyte)model.U;
			if (placement == 7)
			{
				return 0;
			}
			return placement;
		}

		/// <summary>
		/// Orders labels by model placement U: 1 first, 2 last, others tied. Within one placement,
		/// position O 16 comes first, then 32, and others are tied. S swaps the operands, which
		/// reverses the order.
		/// </summary>
		internal sealed class GTS : System.Collections.IComparer
		{
			internal bool S;

			internal GTS(bool reversed)
			{
				this.S = reversed;
			}

			public int Compare(object o1, object o2)
			{
				AHE first;
				AHE second;
				if (!this.S)
				{
					first = ((ZDE)o1).Q;
					second = ((ZDE)o2).Q;
				}
				else
				{
					second = ((ZDE)o1).Q;
					first = ((ZDE)o2).Q;
				}
				int positionA = (sbyte)first.O;
				int positionB = (sbyte)second.O;
				int placementA = (sbyte)first.U;
				int placementB = (sbyte)second.U;
				// Example: equal placements with positions 32 and 16 compare as 1, so 16 sorts
				// first.
				if (placementA == placementB)
				{
					if (positionA == positionB)
					{
						return 0;
					}
					if (positionA == 16)
					{
						return -1;
					}
					if (positionB == 16)
					{
						return 1;
					}
					if (positionA == 32)
					{
						return -1;
					}
					if (positionB == 32)
					{
						return 1;
					}
					return 0;
				}
				// With different placements, an A of 1 sorts first and an A of 2 last; B then
				// decides the same way, and any other pair ties.
				if (placementA == 1)
				{
					return -1;
				}
				if (placementA == 2)
				{
					return 1;
				}
				if (placementB == 1)
				{
					return 1;
				}
				if (placementB == 2)
				{
					return -1;
				}
				return 0;
			}
		}
	}
}
